namespace ClientFramework.UI.Windows
{
    /// <summary>
    /// A window on the ModalWindows layer, registered with ModalWindowsManager while it is open;
    /// Dispose closes it.
    /// </summary>
    public class ModalWindow : UIElement
    {
        /// <summary>
        /// Creates the window active and initialized, on top of the windows already open.
        /// </summary>
        public static T Create<T>(string prefabPath) where T : ModalWindow
        {
            var window = UIElement.Create<T>(prefabPath, AppUI.instance.GetLayer((int)UILayer.ModalWindows), true, true);
            ModalWindowsManager.instance.Add(window);
            return window;
        }

        /// <summary>
        /// The back button while this is the top window; does nothing unless overridden.
        /// </summary>
        public virtual void OnNativeBackButton()
        {
        }

        public override void Dispose()
        {
            if (this.isDisposed)
                return;

            ModalWindowsManager.instance.Remove(this);
            base.Dispose();
        }
    }
}
