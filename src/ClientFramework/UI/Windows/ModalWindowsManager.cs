namespace ClientFramework.UI.Windows
{
    using System.Collections.Generic;

    /// <summary>
    /// The open modal windows, the last opened on top.
    /// </summary>
    public class ModalWindowsManager
    {
        private static ModalWindowsManager _instance;

        private readonly List<ModalWindow> _windows = new List<ModalWindow>();

        public static ModalWindowsManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ModalWindowsManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The top open window, or null; windows destroyed with the UI are skipped.
        /// </summary>
        public ModalWindow currentWindow
        {
            get
            {
                this._windows.RemoveAll(w => w == null);
                return this._windows.Count > 0 ? this._windows[this._windows.Count - 1] : null;
            }
        }

        private ModalWindowsManager()
        {
        }

        internal void Add(ModalWindow window)
        {
            this._windows.Add(window);
        }

        internal void Remove(ModalWindow window)
        {
            this._windows.Remove(window);
        }
    }
}
