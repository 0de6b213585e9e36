namespace ClientFramework
{
    using System;
    using Framework.Common;
    using UnityEngine;

    /// <summary>
    /// Base of the project's behaviours: the Unity messages as overridable methods, an explicit
    /// Initialize that runs once, and a Dispose that runs once, switches the messages off and
    /// destroys the GameObject unless it is kept on dispose.
    /// </summary>
    public class PumpBehaviour : MonoBehaviour, IDisposable
    {
        /// <summary>
        /// Set by behaviours whose GameObject belongs to someone else (a scene object or another
        /// view), so Dispose leaves it alive.
        /// </summary>
        protected bool _dontDestroyOnDispose;

        /// <summary>
        /// Objects disposed together with this behaviour; made here, not in Awake, because some
        /// subclasses skip base.Awake.
        /// </summary>
        protected MassDisposer _massDisposer = new MassDisposer();

        public bool isInitialized { get; private set; }

        public bool isDisposed { get; protected set; }

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void Update()
        {
        }

        protected virtual void LateUpdate()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        /// <summary>
        /// Never called by the base itself. Returns false once initialized or disposed; otherwise
        /// marks the behaviour initialized and returns true, so overrides go on with their setup.
        /// </summary>
        protected virtual bool Initialize()
        {
            if (this.isInitialized || this.isDisposed)
                return false;

            this.isInitialized = true;
            return true;
        }

        public virtual void Dispose()
        {
            if (this.isDisposed)
                return;

            this.isDisposed = true;
            // Switched off at once, so no Update reaches it in the frame before its object goes.
            this.enabled = false;
            _massDisposer.Dispose();

            if (!_dontDestroyOnDispose)
                Destroy(this.gameObject);
        }
    }
}
