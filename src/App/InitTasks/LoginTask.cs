/*
 * Startup task that logs in through the DB mediator with the social model's login data and the app
 * version, then stores the returned auth data on the client app user before completing.
 */
using App.DB;
using Framework.Common.Tasks;
using Framework.Photon.Data.Users;
using UnityEngine;
using ClientFramework;
using ClientFramework.App;


namespace App.InitTasks
{
    public class LoginTask : TaskBase
    {
        public override void Start()
        {
            base.Start();
            
            var loginData = TdpApplication.instance.socialModel.GetUserLoginData();
            var dbMediator = TdpApplication.instance.dbMediator;
            dbMediator.Login(loginData, AppSettings.appVersion, OnLoginResult);
        }

        private void OnLoginResult(bool success, UserAuthData authData)
        {
            // A result arriving after disposal is ignored; a failed login logs an error, shows an
            // error window and fails the task.
            if(isDisposed) { return; }
            if(!success)
            {
                Debug.LogError("Login failed");
                ClientApplication.instance.ShowWaitWindow("Error", "Login failed");
                Fail();
                return;
            }

            Debug.Log("Login complete "+authData);

            ClientApplication.instance.appUser.InitAuthData(authData);
            
            Complete();
        }
    }
}
