namespace ClientFramework.UI.Windows.Default
{
    using System;
    using TMPro;
    using UnityEngine.UI;

    /// <summary>
    /// A caption and a description while something runs; the caller closes it with Dispose. Only
    /// with onCancel is there a Cancel button, and then Cancel or back closes it and calls
    /// onCancel; otherwise back does nothing.
    /// </summary>
    public class WaitWindow : ModalWindow
    {
        private Action _onCancel;

        public static WaitWindow Create(string caption, string description, Action onCancel = null)
        {
            var window = ModalWindow.Create<WaitWindow>("UI/Windows/WaitWindow");
            window.rectTransform.Find("Caption").GetComponent<TextMeshProUGUI>().text = caption;
            window.rectTransform.Find("Description").GetComponent<TextMeshProUGUI>().text = description;
            window.rectTransform.Find("CancelButton").gameObject.SetActive(onCancel != null);
            window._onCancel = onCancel;
            return window;
        }

        protected override bool Initialize()
        {
            if (!base.Initialize()) return false;

            this.rectTransform.Find("CancelButton").GetComponent<Button>().onClick.AddListener(this.OnCancelButtonClick);

            return true;
        }

        public override void OnNativeBackButton()
        {
            if (_onCancel != null)
                this.OnCancelButtonClick();
        }

        private void OnCancelButtonClick()
        {
            this.Dispose();
            _onCancel();
        }
    }
}
