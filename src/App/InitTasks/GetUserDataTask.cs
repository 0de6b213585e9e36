/*
 * Startup task that fetches the user's data from the DB mediator and stores it on the app user
 * before completing, so later steps can read it; a failed fetch fails the task.
 */
using Framework.Common.Tasks;
using Framework.Photon.Data.Users;
using ClientFramework;


namespace App.InitTasks
{
    public class GetUserDataTask : TaskBase
    {
        public override void Start()
        {
            base.Start();
            TdpApplication.instance.dbMediator.GetUserData(OnGetUserData);
        }

        private void OnGetUserData(bool success, AppUserData userData)
        {
            if(isDisposed) { return; }
            
            if(!success)
            {
                Fail();
                return;
            }

            TdpApplication.instance.appUser.InitUserData(userData);
            Complete();
        }
    }
}
