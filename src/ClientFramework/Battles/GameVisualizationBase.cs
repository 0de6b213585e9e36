/*
 * Base for battle visualizations: each gets its own event messenger in Awake, on which Battle
 * listens for BattleFinished, and subclasses expose the screen they display. Dispose runs the base
 * disposal first and then disposes the messenger.
 */
namespace ClientFramework.Battles
{
    using ClientFramework.UI.Screens;
    using Framework.Common;

    public abstract class GameVisualizationBase : PumpBehaviour
    {
        public EventMessenger eventMessenger { get; private set; }

        public abstract ScreenUIElement screen { get; }

        protected override void Awake()
        {
            base.Awake();

            this.eventMessenger = new EventMessenger();
        }

        public override void Dispose()
        {
            if (this.isDisposed)
                return;

            base.Dispose();

            if (this.eventMessenger != null)
            {
                this.eventMessenger.Dispose();
                this.eventMessenger = null;
            }
        }
    }
}
