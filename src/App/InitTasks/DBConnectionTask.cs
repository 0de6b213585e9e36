/*
 * Startup task that connects the DB mediator with the configured URL and DB app id, with no
 * serverOn shortcut; success completes the task, failure shows a fatal window and fails it.
 */
using App.DB;
using Framework.Common;
using Framework.Common.Tasks;
using ClientFramework;
using ClientFramework.App;


namespace App.InitTasks
{
    public class DBConnectionTask : TaskBase
    {
        public override void Start()
        {
            base.Start();
            TdpDBMediator dbMediator = TdpApplication.instance.dbMediator;
            dbMediator.Connect(TdpApplication.instance.settings.serverUrl, TdpApplication.instance.settings.dbServerAppId, OnConnectionResult);
        }

        /// <summary>
        /// Called by the DB mediator with the connection outcome.
        /// </summary>
        private void OnConnectionResult(bool success)
        {
            if(success)
            {
                DebugUtils.Log("DB server connected");
                Complete();
            }
            else
            {
                ClientApplication.instance.ShowWaitWindow("Fatal error", "DB server connection failed");
                DebugUtils.LogWarning("DB server connection failed");
                Fail();
            }
        }
    }
}
