namespace ClientFramework.UI.Screens
{
    /// <summary>
    /// A full screen on the Screens layer; ScreenManager shows one at a time.
    /// </summary>
    public class ScreenUIElement : UIElement
    {
        /// <summary>
        /// Creates the screen inactive, initializes it and then applies active, so the screen
        /// builds its content in OnEnable once it is initialized.
        /// </summary>
        public static T Create<T>(string prefabPath, bool active = false) where T : ScreenUIElement
        {
            var screen = UIElement.Create<T>(prefabPath, AppUI.instance.GetLayer((int)UILayer.Screens), false, false);
            screen.Initialize();
            screen.gameObject.SetActive(active);
            return screen;
        }

        /// <summary>
        /// The back button, when no modal window is open; does nothing unless overridden.
        /// </summary>
        public virtual void OnNativeBackButton()
        {
        }

        public override void Dispose()
        {
            if (this.isDisposed)
                return;

            ScreenManager.instance.OnScreenDisposed(this);
            base.Dispose();
        }
    }
}
