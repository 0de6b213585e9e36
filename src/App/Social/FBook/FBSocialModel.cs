/*
 * Connects through the Facebook Unity SDK, then reads the logged-in user's profile and access
 * token. If the SDK is already initialized and logged in, Connect reports success at once;
 * otherwise it requests a login. It also calls FB.Init, whose callback repeats the same logged-in
 * check and login request. RequestAppUserData and GetUserLoginData read
 * AccessToken.CurrentAccessToken, so they expect a successful Connect first.
 */
using Framework.Common;
using Framework.Photon.Data.Users;
using System;
using ClientFramework.Social;
using fastJSON;
using Facebook.Unity;
using UnityEngine;

namespace App.Social.FBook
{
	public class FBSocialModel : SocialModelBase
	{
		public override void Connect(Action onConnectionComplete = null, Action onFail = null)
		{
			// сначала проверяем уже прогруженные библиотеки
			if (FB.IsInitialized)
			{
				if (FB.IsLoggedIn)
				{
					if (onConnectionComplete != null)
					{
						onConnectionComplete();
					}
				}
				else
				{
					FB.LogInWithReadPermissions
						(
						null,
						res => 
						{
							// Success is judged by FB.IsLoggedIn after the login dialog rather
							// than by the result object, so a cancelled or failed login ends in
							// onFail.
							if (FB.IsLoggedIn)
							{
								if (onConnectionComplete != null)
								{
									onConnectionComplete();
								}
							}
							else
							{
								if (onFail != null)
								{
									onFail();
								}
							}
						}
					);
				
				}
			}

			// затем догружаем следующие
			FB.Init(() =>
				{
				if (!FB.IsInitialized)
				{
					if (onFail != null)
					{
						onFail();
					}
				}

				// действия, выполняемые после загрузки библиотек
				if (FB.IsLoggedIn)
				{
					if (onConnectionComplete != null)
					{
						onConnectionComplete();
					}
				}
				else
				{
					FB.LogInWithReadPermissions
						(
						null,
						res =>
						{
							if (FB.IsLoggedIn)
							{
								if (onConnectionComplete != null)
								{
									onConnectionComplete();
								}
							}
							else
							{
								if (onFail != null)
								{
									onFail();
								}
							}
						}
					);				
				}
			});
		}

		public override void RequestAppUserData(Action<UserSocialData> onComplete, Action onFail = null)
		{
			// Graph API query for only the id, names and picture; the picture URL comes back
			// nested under picture/data/url.
			FB.API("/me?fields=id,first_name,last_name,picture",
				HttpMethod.GET,
				fbResult =>
				{
					// Any non-empty Error string counts as failure: it is logged as a warning,
					// onFail runs if given, and nothing is parsed.
					if (!string.IsNullOrEmpty(fbResult.Error))
					{
						Debug.LogWarning("FB request fail: " + fbResult.Error);
						if (onFail != null)
						{
							onFail();
						}
						return;
					}

					Debug.Log("FB response: " + fbResult.RawResult);
					var parsedResult = JSON.Instance.Parse(fbResult.RawResult);
					var profileInfo = new JsonNode(parsedResult);
					// userId comes from the current access token, not from the response; a missing
					// name or picture becomes an empty string through the GetString defaults.
					var socialData = new UserSocialData
					{
						userId = AccessToken.CurrentAccessToken.UserId,
						firstName = profileInfo.GetString("first_name", string.Empty),
						lastName = profileInfo.GetString("last_name", string.Empty),
						photoUrl = profileInfo.GetString("picture/data/url", string.Empty),
					};

					Debug.Log("FB user data: " + socialData);

					if (onComplete != null)
					{
						onComplete(socialData);
					}
				}
			);
		}

		public override UserLoginData GetUserLoginData()
		{
			// Both values come from the token the SDK holds after login.
			return new FBUserLoginData
			{
				userId = AccessToken.CurrentAccessToken.UserId,
				accessToken = AccessToken.CurrentAccessToken.TokenString
			};
		}

		public void Logout()
		{
			FB.LogOut();
		}


	}
}
