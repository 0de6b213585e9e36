// Stands in for the account a sign-in SDK signs in: one user whose id and name are set for a run.
namespace Sdk
{
	using System;

	/// <summary>
	/// The one stand-in user of the sign-in stand-ins; TDP_USER_ID and TDP_USER_NAME set its id and
	/// name for a run.
	/// </summary>
	public static class StandInUser
	{
		public static string id
		{
			get { return Environment.GetEnvironmentVariable("TDP_USER_ID") ?? "user1"; }
		}

		public static string name
		{
			get { return Environment.GetEnvironmentVariable("TDP_USER_NAME") ?? "Stand-in User"; }
		}
	}
}
