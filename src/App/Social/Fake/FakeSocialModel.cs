/*
 * Stands in for a social platform without any network. Connect always succeeds at once,
 * RequestAppUserData hands back a fixed offline profile, and GetUserLoginData returns user id "0"
 * with no token; onFail is never called.
 */
using ClientFramework.Social;
using Framework.Common;
using Framework.Photon.Data.Users;
using System;
using UnityEngine;

namespace App.Social.Fake
{
	public class FakeSocialModel : SocialModelBase
	{
		public override void Connect(Action onComplete = null, Action onFail = null)
		{
			if (onComplete != null)
			{
				onComplete();
			}
		}

		public override void RequestAppUserData(Action<UserSocialData> onComplete, Action onFail = null)
		{
			var socialData = new UserSocialData
			{
				userId = "0",
				nickName = "Offline user",
				photoUrl = "https://profiles.example/images/offline-user.jpg",
			};

			if (onComplete != null)
			{
				onComplete(socialData);
			}
		}

		public override UserLoginData GetUserLoginData()
		{
			return new UserLoginData { userId = "0" };
		}
	}
}
