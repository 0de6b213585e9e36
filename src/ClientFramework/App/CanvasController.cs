/*
 * Keeps the UI canvas scaled to the screen: each frame it compares the screen size with the last
 * seen size and, when it differs, sets the CanvasScaler factor from screen height against the
 * design height. It also tests whether the mouse lies over a given RectTransform.
 */
namespace ClientFramework.App
{
    using UnityEngine;
    using UnityEngine.UI;

    public class CanvasController : PumpBehaviour
    {
        private CanvasScaler _canvasScaler;

        public Canvas canvas { get; private set; }

        public CanvasScaler canvasScaler
        {
            get { return _canvasScaler; }
        }

        public int designWidth = 1536;
        public int designHeight = 2048;

        private int _lastScreenWidth;
        private int _lastScreenHeight;

        protected override void Awake()
        {
            base.Awake();

            _dontDestroyOnDispose = true;
            this.canvas = this.GetComponent<Canvas>();
            _canvasScaler = this.GetComponent<CanvasScaler>();
            // A CanvasScaler is required; without one Awake throws.
            if (_canvasScaler == null)
                throw new System.Exception();
        }

        protected override void Update()
        {
            if (_lastScreenWidth != Screen.width || _lastScreenHeight != Screen.height)
            {
                _lastScreenWidth = Screen.width;
                _lastScreenHeight = Screen.height;
                // Only height drives the factor: a 1024-pixel-tall screen with designHeight 2048
                // gives 0.5. The cached sizes start at 0, so the first Update always applies it.
                _canvasScaler.scaleFactor = (float)_lastScreenHeight / designHeight;
            }
        }

        public bool IsRectTransformUnderMouse(RectTransform rectTransform)
        {
            // A null camera is what RectTransformUtility expects for a Screen Space Overlay
            // canvas.
            return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, Input.mousePosition, null);
        }

        public override void Dispose()
        {
            if (this.isDisposed)
                return;

            this.canvas = null;
            base.Dispose();
        }
    }
}
