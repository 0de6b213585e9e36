/*
 * Wraps the application's camera: it caches the Camera on its own GameObject, places it on request
 * and shakes it through iTween. Releasing the Space key triggers a default shake.
 */
namespace ClientFramework.App
{
    using UnityEngine;

    public class CameraController : PumpBehaviour
    {
        public Camera camera { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            _dontDestroyOnDispose = true;
            this.camera = this.GetComponent<Camera>();
        }

        public void Setup(Vector3 pos, Quaternion rotation, float fov)
        {
            // Setup does nothing when the GameObject has no Camera component.
            if (this.camera == null)
                return;

            this.camera.transform.position = pos;
            this.camera.transform.rotation = rotation;
            this.camera.fieldOfView = fov;
        }

        public void Shake(float shakePower = 0.5f, float shakeTime = 0.5f)
        {
            // shakePower is applied equally on every axis; the defaults shake by 0.5 for 0.5
            // seconds.
            iTween.ShakePosition(this.gameObject, Vector3.one * shakePower, shakeTime);
        }

        protected override void Update()
        {
            if (Input.GetKeyUp(KeyCode.Space))
            {
                this.Shake();
            }

            base.Update();
        }

        public override void Dispose()
        {
            if (this.isDisposed)
                return;

            this.camera = null;
            base.Dispose();
        }
    }
}
