namespace ClientFramework.UI.Screens
{
    using Framework.Common;

    /// <summary>
    /// Shows one screen at a time, raising ScreenEventType.ScreenChanging before and
    /// ScreenChanged after the change.
    /// </summary>
    public class ScreenManager
    {
        private static ScreenManager _instance;

        public static ScreenManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ScreenManager();
                }
                return _instance;
            }
        }

        public EventMessenger eventMessenger { get; private set; }

        public ScreenUIElement currentScreen { get; private set; }

        private ScreenManager()
        {
            this.eventMessenger = new EventMessenger();
        }

        /// <summary>
        /// Hides the current screen (its OnDisable runs) unless it is gone already, then shows the
        /// new one (its OnEnable runs).
        /// </summary>
        public void GotoScreen(ScreenUIElement screen)
        {
            this.eventMessenger.Raise(new SimpleEvent((int)ScreenEventType.ScreenChanging));

            if (this.currentScreen != null && this.currentScreen != screen)
            {
                this.currentScreen.gameObject.SetActive(false);
            }

            this.currentScreen = screen;
            screen.gameObject.SetActive(true);

            this.eventMessenger.Raise(new SimpleEvent((int)ScreenEventType.ScreenChanged));
        }

        internal void OnScreenDisposed(ScreenUIElement screen)
        {
            if (this.currentScreen == screen)
            {
                this.currentScreen = null;
            }
        }
    }
}
