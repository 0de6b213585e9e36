/*
 * Extends the unit HUD with a faction marker and its own placement for allied heroes; enemy heroes
 * keep the base positioning.
 */
using ClientFramework.UI;
using TMPro;
using Games.Tdp.Data.Events;
using UnityEngine;
using UnityEngine.UI;
using ClientFramework.App;

namespace GameVis.Tdp.UI
{
    public class HeroHud: UnitHud
    {
        /// <summary>
        /// Parent of one child per faction, each named by its faction string.
        /// </summary>
        private Transform _fractionsTr;
        private string _fraction;

        protected override bool Initialize()
        {
            if (!base.Initialize())
            {
                return false;
            }
            
            _fractionsTr = rectTransform.Find("Fraction");

            return true;
        }

        public void SetFraction(string fraction)
        {
            // Only the previously shown child is hidden, and the first call has none to hide. The
            // new name must match a child under "Fraction", or Find returns null and the
            // activation throws.
            if (!string.IsNullOrEmpty(_fraction))
            {
                _fractionsTr.Find(_fraction).gameObject.SetActive(false);
            }

            _fraction = fraction;
            _fractionsTr.Find(_fraction).gameObject.SetActive(true);
        }

        protected override void UpdateLevelPosition()
        {
            // With the health bar visible, the marker and level badge shift left by 20 + 20 ×
            // size; for example, size 2 gives -60. With the bar hidden, both sit at the origin.
            var pos = _healthBack.enabled ? new Vector3(-20 + -20 * _size, 0, 0) : Vector3.zero;
            _fractionsTr.localPosition = pos;
            _levelBack.rectTransform.localPosition = pos;
        }

        public override void UpdatePosition()
        {
            if (target == null)
            {
                return;
            }

            // Enemies use the base placement. Allies sit at the target's screen point moved down
            // by height × 20 × the canvas scale factor; for example, height 1 at scale 1.5 gives
            // 30 pixels.
            if (_isEnemy)
            {
                base.UpdatePosition();
                return;
            }

            // Отображение для союзных героев
            rectTransform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, target.position)
                + new Vector2(0, _height * -20 * ClientApplication.instance.canvasController.canvasScaler.scaleFactor);
        }

        public override void Dispose()
        {
            if (isDisposed)
            {
                return;
            }
            
            _fractionsTr = null;

            base.Dispose();
        }
    }
}
