/*
 * Asks a two-way question. Create opens the window through ModalWindow.Create, which already runs
 * Initialize to hook up both buttons, and then fills in the caption, the description, the optional
 * labels and the two callbacks. Each handler disposes the window first, taking it off
 * ModalWindowsManager, and then calls its callback if there is one. Back goes through the No
 * handler, so it behaves exactly as No does.
 */
namespace ClientFramework.UI.Windows.Default
{
    using System;
    using TMPro;
    using UnityEngine.UI;

    /// <summary>
    /// A question with Yes and No buttons. Yes closes it and calls onYes; No or back closes it and
    /// calls onNo. yesText and noText, when given, replace the button labels.
    /// </summary>
    public class YesNoWindow : ModalWindow
    {
        private Action _onYes;
        private Action _onNo;

        public static YesNoWindow Create(string caption, string description, Action onYes = null, Action onNo = null, string yesText = null, string noText = null)
        {
            var window = ModalWindow.Create<YesNoWindow>("UI/Windows/YesNoWindow");
            window.rectTransform.Find("Caption").GetComponent<TextMeshProUGUI>().text = caption;
            window.rectTransform.Find("Description").GetComponent<TextMeshProUGUI>().text = description;
            // A null label keeps the prefab's own text. The label is the Text child under each
            // button.
            if (yesText != null)
                window.rectTransform.Find("YesButton/Text").GetComponent<TextMeshProUGUI>().text = yesText;
            if (noText != null)
                window.rectTransform.Find("NoButton/Text").GetComponent<TextMeshProUGUI>().text = noText;
            window._onYes = onYes;
            window._onNo = onNo;
            return window;
        }

        protected override bool Initialize()
        {
            if (!base.Initialize()) return false;

            this.rectTransform.Find("YesButton").GetComponent<Button>().onClick.AddListener(this.OnYesButtonClick);
            this.rectTransform.Find("NoButton").GetComponent<Button>().onClick.AddListener(this.OnNoButtonClick);

            return true;
        }

        public override void OnNativeBackButton()
        {
            this.OnNoButtonClick();
        }

        private void OnYesButtonClick()
        {
            this.Dispose();
            if (_onYes != null)
                _onYes();
        }

        private void OnNoButtonClick()
        {
            // Closing before onNo puts any window the callback opens on top, and a null onNo only
            // closes the window.
            this.Dispose();
            if (_onNo != null)
                _onNo();
        }
    }
}
