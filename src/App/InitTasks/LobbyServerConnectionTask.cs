/*
 * Startup task that connects the lobby mediator with the configured URL and lobby app id, or
 * completes at once when settings switch the server off.
 */
using Framework.Common;
using Framework.Common.Tasks;
using ClientFramework.App;
using ClientFramework.Lobby;


namespace App.InitTasks
{
    public class LobbyServerConnectionTask : TaskBase
    {
        public override void Start()
        {
            base.Start();

            if(!TdpApplication.instance.settings.serverOn)
            {
                Complete();
                return;
            }

            LobbyMediator lobbyMediator = TdpApplication.instance.lobbyMediator;
            lobbyMediator.Connect(TdpApplication.instance.settings.serverUrl, TdpApplication.instance.settings.lobbyServerAppId, OnConnectionResult);
        }

        /// <summary>
        /// Success logs and completes the task; failure shows a fatal window and logs a warning
        /// before failing it.
        /// </summary>
        private void OnConnectionResult(bool success)
        {
            if(success)
            {
                DebugUtils.Log("Lobby server connected");
                Complete();
            }
            else
            {
                ClientApplication.instance.ShowWaitWindow("Fatal error", "Lobby server connection failed");
                DebugUtils.LogWarning("Lobby server connection failed");
                Fail();
            }
        }
    }
}
