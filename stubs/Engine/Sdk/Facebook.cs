// Stands in for the Facebook SDK (Facebook.Unity): init, login of the stand-in user, the "/me" graph call and logout.
namespace Facebook.Unity
{
	using System;
	using System.Collections.Generic;
	using System.Text.Json;
	using Sdk;

	public delegate void InitDelegate();

	public interface IResult
	{
		string Error { get; }

		string RawResult { get; }
	}

	public interface IGraphResult : IResult
	{
	}

	public interface ILoginResult : IResult
	{
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string UserId { get; internal set; }

		public string TokenString { get; internal set; }
	}

	/// <summary>
	/// Signs in the stand-in user at once and answers "/me" graph calls with JSON built from it.
	/// </summary>
	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		/// <summary>
		/// Permissions are ignored and no login dialog is shown, unlike the real SDK.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			AccessToken.CurrentAccessToken = new AccessToken { UserId = StandInUser.id, TokenString = "token-" + StandInUser.id };
			if (callback != null)
			{
				callback(new Result(null, "{}"));
			}
		}

		/// <summary>Answers the "/me" query with the signed-in stand-in user.</summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			// Query, method and form data are ignored, so every call gets this answer.
			var name = StandInUser.name;
			var space = name.IndexOf(' ');
			var me = new Dictionary<string, object>
			{
				{ "id", AccessToken.CurrentAccessToken.UserId },
				{ "first_name", space < 0 ? name : name.Substring(0, space) },
				{ "last_name", space < 0 ? string.Empty : name.Substring(space + 1) },
				{ "picture", new { data = new { url = "https://profiles.example/" + AccessToken.CurrentAccessToken.UserId + ".jpg" } } },
			};
			if (callback != null)
			{
				callback(new Result(null, JsonSerializer.Serialize(me)));
			}
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		private class Result : IGraphResult, ILoginResult
		{
			public Result(string error, string rawResult)
			{
				Error = error;
				RawResult = rawResult;
			}

			public string Error { get; private set; }

			public string RawResult { get; private set; }
		}
	}
}
