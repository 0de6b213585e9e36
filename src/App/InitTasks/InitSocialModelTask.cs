/*
 * Startup task that connects the social model, then requests the user's social data and stores a
 * clone of it on the app user before completing. A failure at either step shows an error window
 * and fails the task.
 */
using Framework.Common.Tasks;
using Framework.Photon.Data.Users;
using ClientFramework;
using ClientFramework.App;
using ClientFramework.Network;


namespace App.InitTasks
{
	// Client
	public class InitSocialModelTask : TaskBase
	{
		public override void Start()
		{
			base.Start();
			
            // OnConnectionFailed is the failure callback for both the connect and the data
            // request.
            TdpApplication.instance.socialModel.Connect(OnConnect, OnConnectionFailed);
		}

        private void OnConnect()
        {
			TdpApplication.instance.socialModel.RequestAppUserData(OnGetUserSocialData, OnConnectionFailed);
		}		

		private void OnGetUserSocialData(UserSocialData userSocialData)
		{
			TdpApplication.instance.appUser.InitSocialData(userSocialData.MakeClone());
			Complete();
		}

		private void OnConnectionFailed()
		{
			ClientApplication.instance.ShowWaitWindow("Social platform connection error", "Please restart app");
			Fail();
		}
	}
}
