/*
 * Signs in through Google Play Games by activating it as Unity's Social platform and
 * authenticating the local user. The other two methods read that local user afterwards, so they
 * give real data only once Connect has reported success.
 */
using Framework.Common;
using Framework.Photon.Data.Users;
using GooglePlayGames;
using System;
using ClientFramework.Social;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace App.Social.GPG
{
	class GPGSocialModel : SocialModelBase
	{
		public override void Connect(Action onConnectionComplete = null, Action onFail = null)
		{
			PlayGamesPlatform.DebugLogEnabled = true;
			PlayGamesPlatform.Activate();

			UnityEngine.Social.localUser.Authenticate(
				authenticated =>
				{
					// Both the callback flag and the local user's own authenticated state must be
					// true; if either is false, the attempt counts as a failure.
					if (!authenticated || !UnityEngine.Social.localUser.authenticated)
					{
						if (onFail != null)
						{
							onFail();
						}

						return;
					}

					if (onConnectionComplete != null)
					{
						onConnectionComplete();
					}
				}
			);
		}

		public override void RequestAppUserData(Action<UserSocialData> onComplete, Action onFail = null)
		{
			if (!UnityEngine.Social.localUser.authenticated)
			{
				if (onFail != null)
				{
					onFail();
				}

				return;
			}

			var socialData = new UserSocialData
			{
				userId = UnityEngine.Social.localUser.id,
				firstName = UnityEngine.Social.localUser.userName,
			};

			onComplete(socialData);
		}

		public override UserLoginData GetUserLoginData()
		{
			// Carries only the local user id and the authType tag "gpg", with no token.
			return new UserLoginData
			{
				userId = UnityEngine.Social.localUser.id,
				authType = "gpg"
			};
		}
	}
}
