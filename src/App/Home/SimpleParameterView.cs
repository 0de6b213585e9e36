/*
 * Shows one name and value pair in two text children found at Initialize; Set overwrites both
 * texts and Dispose drops the references.
 */
using TMPro;
using UnityEngine;
using ClientFramework.UI;


namespace App.Home
{
    public class SimpleParameterView : UIElement
    {
        private TextMeshProUGUI _nameText;
        private TextMeshProUGUI _valueText;

        protected override bool Initialize()
        {
            if(!base.Initialize()){ return false; }

            // Expects children named Name and Value, each carrying a text component.
            _nameText = rectTransform.Find("Name").GetComponent<TextMeshProUGUI>();
            _valueText = rectTransform.Find("Value").GetComponent<TextMeshProUGUI>();

            return true;
        }

        public void Set(string paramName, string paramValue)
        {
            _nameText.text = paramName;
            _valueText.text = paramValue;
        }

        public override void Dispose()
        {
            if(isDisposed){ return; }
            _nameText = null;
            _valueText = null;
            base.Dispose();
        }
    }
}
