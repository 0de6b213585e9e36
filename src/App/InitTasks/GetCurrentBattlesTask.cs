/*
 * Startup task that asks the lobby for the current battles, or completes at once when settings
 * switch the server off.
 */
using Framework.Common;
using Framework.Common.Tasks;
using ClientFramework;
using ClientFramework.Lobby;


namespace App.InitTasks
{
    public class GetCurrentBattlesTask : TaskBase
    {
        public override void Start()
        {
            base.Start();
            
            if(!TdpApplication.instance.settings.serverOn)
            {
                Complete();
                return;
            }

            TdpApplication.instance.lobbyMediator.GetCurrentBattles(OnGetCurrentBattles);
        }

        private void OnGetCurrentBattles(bool success)
        {
            // A result that arrives after the task was disposed is ignored.
            if(isDisposed) { return; }
            
            if(!success)
            {
                Fail();
                return;
            }

            DebugUtils.Log("GetCurrentBattles complete");
            Complete();
        }
    }
}
