/*
 * Shows a one-button message. Create opens the window through ModalWindow.Create, which has
 * already run Initialize and hooked up OK, and only then fills in the texts and the callback. The
 * OK handler closes the window before it calls back.
 */
namespace ClientFramework.UI.Windows.Default
{
    using System;
    using TMPro;
    using UnityEngine.UI;

    /// <summary>
    /// A caption, a description and an OK button; OK or back closes it and calls onOk.
    /// </summary>
    public class MessageWindow : ModalWindow
    {
        private Action _onOk;

        public static MessageWindow Create(string caption, string description, Action onOk = null)
        {
            var window = ModalWindow.Create<MessageWindow>("UI/Windows/MessageWindow");
            window.rectTransform.Find("Caption").GetComponent<TextMeshProUGUI>().text = caption;
            window.rectTransform.Find("Description").GetComponent<TextMeshProUGUI>().text = description;
            // This is set after Initialize has run, which is harmless because the handler reads it
            // only on a click. A null onOk makes OK only close the window.
            window._onOk = onOk;
            return window;
        }

        protected override bool Initialize()
        {
            if (!base.Initialize()) return false;

            this.rectTransform.Find("OkButton").GetComponent<Button>().onClick.AddListener(this.OnOkButtonClick);

            return true;
        }

        public override void OnNativeBackButton()
        {
            this.OnOkButtonClick();
        }

        private void OnOkButtonClick()
        {
            // Disposing first takes the window off ModalWindowsManager, so a window that onOk
            // opens becomes the top one instead of this closed one.
            this.Dispose();
            if (_onOk != null)
                _onOk();
        }
    }
}
