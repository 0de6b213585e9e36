/*
 * Root application component: Awake runs Initialize, which publishes the static instance, keeps
 * the object across scene loads, builds the state machine and the initialization task queue,
 * attaches controllers to the child objects named "Camera" and "Canvas", creates the UI blocker
 * and then the app user. Start runs the queue, and each task event it raises calls the overridable
 * OnInitializationComplete. Other code registers callbacks by action type to run in Update or
 * LateUpdate, and on quit Dispose tears everything down in a fixed order.
 */
namespace ClientFramework.App
{
    using System;
    using System.Collections.Generic;
    using ClientFramework.UI;
    using ClientFramework.UI.Screens;
    using ClientFramework.UI.Windows;
    using Framework.Common;
    using Framework.Common.Collections;
    using Framework.Common.Tasks;
    using Framework.Photon.Data.Users;
    using UnityEngine;

    public class ClientApplication : PumpBehaviour
    {
        public static ClientApplication instance { get; private set; }

        public CameraController cameraController { get; protected set; }
        public CanvasController canvasController { get; protected set; }

        public StateMachine<byte> stateMachine { get; protected set; }

        public AppUser appUser { get; protected set; }

        public bool isApplicationQuit { get; protected set; }

        protected TaskQueue _initializationTaskQueue;

        public MassDisposer massDisposer { get { return _massDisposer; } }

        private Dictionary<ActionType, List<Action>> _actions = new Dictionary<ActionType, List<Action>>();

        protected override void Awake()
        {
            base.Awake();

            Initialize();
        }

        protected override bool Initialize()
        {
            // When the base initialization returns false, nothing below is set up and false is
            // passed on.
            if (!base.Initialize()) return false;

            instance = this;
            // Keeps the app updating while it is not focused.
            Application.runInBackground = true;
            DontDestroyOnLoad(this.gameObject);

            this.stateMachine = new StateMachine<byte>();

            _initializationTaskQueue = new TaskQueue(TaskQueue.TaskQueueMode.FailOnAnyTask, false);
            _initializationTaskQueue.eventMessenger.AddListener((int)EventType.TaskEvent, OnInitializationTaskComplete);

            var cameraTransform = this.transform.Find("Camera");
            if (cameraTransform != null)
            {
                // The controller is added to the camera's own GameObject, where its Awake looks up
                // the Camera component again.
                this.cameraController = cameraTransform.GetComponent<Camera>().gameObject.AddComponent<CameraController>();
            }
            else
            {
                Debug.LogWarning("No camera found");
            }

            var canvasTransform = this.transform.Find("Canvas");
            if (canvasTransform != null)
            {
                this.canvasController = canvasTransform.GetComponent<Canvas>().gameObject.AddComponent<CanvasController>();
            }
            else
            {
                Debug.LogWarning("No canvas found");
            }

            UIBlocker.Create();

            // The app user is created after the controllers and state machine exist, so overrides
            // of InitAppUser can rely on them.
            InitAppUser();

            return true;
        }

        protected override void Start()
        {
            _initializationTaskQueue.Start();
        }

        private void OnInitializationTaskComplete(IEvent e)
        {
            this.OnInitializationComplete();
        }

        protected virtual void OnInitializationComplete()
        {
        }

        protected virtual void InitAppUser()
        {
            // Overrides can assign their own user before calling this; the base AppUser is created
            // only when none exists yet.
            if (this.appUser == null)
                this.appUser = new AppUser();
        }

        public virtual ModalWindow ShowMessageWindow(string caption, string description, Action onOk = null)
        {
            return ClientFramework.UI.Windows.Default.MessageWindow.Create(caption, description, onOk);
        }

        public virtual ModalWindow ShowYesNoWindow(string caption, string description, Action onYes = null, Action onNo = null, string yesText = null, string noText = null)
        {
            return ClientFramework.UI.Windows.Default.YesNoWindow.Create(caption, description, onYes, onNo, yesText, noText);
        }

        public virtual ModalWindow ShowWaitWindow(string caption, string description, Action onCancel = null)
        {
            return ClientFramework.UI.Windows.Default.WaitWindow.Create(caption, description, onCancel);
        }

        /// <summary>
        /// The same action may be registered more than once and then runs once per registration;
        /// RemoveAction takes away a single registration.
        /// </summary>
        public void AddAction(Action action, ActionType actionType = ActionType.Update)
        {
            if (!this._actions.ContainsKey(actionType))
            {
                this._actions.Add(actionType, new List<Action>());
            }

            this._actions[actionType].Add(action);
        }

        public void RemoveAction(Action action, ActionType actionType = ActionType.Update)
        {
            if (this._actions.ContainsKey(actionType))
            {
                this._actions[actionType].Remove(action);
            }
        }

        protected override void Update()
        {
            if (this._actions.ContainsKey(ActionType.Update))
            {
                // The list is copied first, so an action may add or remove actions while the loop
                // is running.
                var actions = new List<Action>(this._actions[ActionType.Update]);
                foreach (var action in actions)
                {
                    action();
                }
            }

            // Native back button //------------------------------------
            if (Input.GetKeyUp(KeyCode.Escape))
                OnNativeBackButton();
        }

        /// <summary>
        /// An open modal window gets the back press first; the current screen gets it only when no
        /// window is open, and with neither nothing happens.
        /// </summary>
        private void OnNativeBackButton()
        {
            if (ModalWindowsManager.instance.currentWindow != null)
            {
                ModalWindowsManager.instance.currentWindow.OnNativeBackButton();
                return;
            }

            if (ScreenManager.instance.currentScreen != null)
            {
                ScreenManager.instance.currentScreen.OnNativeBackButton();
            }
        }

        protected override void LateUpdate()
        {
            if (!this._actions.ContainsKey(ActionType.LateUpdate))
                return;

            var actions = new List<Action>(this._actions[ActionType.LateUpdate]);
            foreach (var action in actions)
            {
                action();
            }
        }

        protected virtual void OnApplicationQuit()
        {
            Debug.Log("OnApplicationQuit");
            // Set before Dispose, so disposal code can tell an application quit from other
            // teardown.
            this.isApplicationQuit = true;
            this.Dispose();
        }

        public override void Dispose()
        {
            if (this.isDisposed)
                return;

            // Teardown order: task queue, state machine, UI blocker, controllers, user, then
            // registered actions; the static instance is cleared only after base.Dispose.
            if (_initializationTaskQueue != null)
            {
                _initializationTaskQueue.Dispose();
                _initializationTaskQueue = null;
            }

            if (this.stateMachine != null)
            {
                this.stateMachine.Clear(false);
                this.stateMachine = null;
            }

            UIBlocker.Destroy();

            if (this.cameraController != null)
            {
                this.cameraController.Dispose();
                this.cameraController = null;
            }

            if (this.canvasController != null)
            {
                this.canvasController.Dispose();
                this.canvasController = null;
            }

            if (this.appUser != null)
            {
                this.appUser.Dispose();
                this.appUser = null;
            }

            this._actions.Clear();
            base.Dispose();
            instance = null;
        }
    }
}
