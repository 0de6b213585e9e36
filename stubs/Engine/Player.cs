// Stands in for the Unity player loop and its event system: frames, Unity messages, destruction, input and pointer dispatch, driven by a host or tests.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	/// <summary>
	/// The frame loop. Each frame: Start for behaviours not yet started, Update, coroutines,
	/// LateUpdate, then the objects destroyed during the frame go. Messages are found by name on
	/// any visibility, the most derived declaration first, and their exceptions are logged.
	/// </summary>
	public static class Player
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
		private static readonly HashSet<KeyCode> _pendingKeys = new HashSet<KeyCode>();
		private static readonly Stopwatch _clock = Stopwatch.StartNew();
		private static double _lastFrame;
		private static GameObject _pressed;

		/// <summary>Frames per second that Run aims at.</summary>
		public const int FrameRate = 60;

		/// <summary>Exceptions thrown by messages and coroutines (logged and kept, as the player goes on).</summary>
		public static readonly List<Exception> errors = new List<Exception>();

		public static bool hasQuit { get; private set; }

		/// <summary>Runs one frame.</summary>
		public static void RunFrame()
		{
			if (hasQuit)
				return;
			double now = _clock.Elapsed.TotalSeconds;
			Time.deltaTime = (float)(now - _lastFrame);
			Time.time = (float)now;
			_lastFrame = now;
			Input.keysUp.UnionWith(_pendingKeys);
			_pendingKeys.Clear();

			var list = behaviours.ToArray();
			var running = coroutines.ToArray();
			foreach (var b in list)
				if (!b._started && b.isActiveAndEnabled)
				{
					b._started = true;
					Send(b, "Start");
				}
			foreach (var b in list)
				if (b._started && b.isActiveAndEnabled)
					Send(b, "Update");
			foreach (var co in running)
				if (coroutines.Contains(co) && !co.Step())
					coroutines.Remove(co);
			foreach (var b in list)
				if (b._started && b.isActiveAndEnabled)
					Send(b, "LateUpdate");
			DestroyQueued();
			Input.keysUp.Clear();
		}

		/// <summary>Runs frames for the given seconds of real time, at about FrameRate frames a second.</summary>
		public static void Run(double seconds)
		{
			double end = _clock.Elapsed.TotalSeconds + seconds;
			do
			{
				double start = _clock.Elapsed.TotalSeconds;
				RunFrame();
				double rest = Math.Min(1.0 / FrameRate - (_clock.Elapsed.TotalSeconds - start), end - _clock.Elapsed.TotalSeconds);
				if (rest > 0)
					Thread.Sleep(TimeSpan.FromSeconds(rest));
			}
			while (!hasQuit && _clock.Elapsed.TotalSeconds < end);
		}

		/// <summary>Sends OnApplicationQuit to every behaviour, then destroys every object; later frames do nothing.</summary>
		public static void Quit()
		{
			if (hasQuit)
				return;
			hasQuit = true;
			Broadcast("OnApplicationQuit");
			foreach (var root in roots.ToArray())
				DestroyNow(root);
			behaviours.Clear();
		}

		/// <summary>The application goes to the background (true) or comes back (false): OnApplicationFocus and OnApplicationPause.</summary>
		public static void Pause(bool paused)
		{
			if (paused)
				Broadcast("OnApplicationFocus", false);
			Broadcast("OnApplicationPause", paused);
			if (!paused)
				Broadcast("OnApplicationFocus", true);
		}

		/// <summary>Clears the whole scene and the engine's state (for tests); registered prefab components stay.</summary>
		public static void Reset()
		{
			foreach (var root in roots.ToArray())
				DestroyNow(root);
			roots.Clear();
			behaviours.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			errors.Clear();
			_pendingKeys.Clear();
			Input.keysUp.Clear();
			Input.mousePosition = Vector3.zero;
			PlayerPrefs.values.Clear();
			Resources.cache.Clear();
			_pressed = null;
			hasQuit = false;
			_lastFrame = _clock.Elapsed.TotalSeconds;
		}

		/// <summary>The key counts as released (Input.GetKeyUp) during the next frame.</summary>
		public static void KeyUp(KeyCode key)
		{
			_pendingKeys.Add(key);
		}

		/// <summary>Puts the pointer (Input.mousePosition) at screen pixels.</summary>
		public static void SetPointer(float x, float y)
		{
			Input.mousePosition = new Vector3(x, y, 0);
		}

		/// <summary>Taps the object: pointer enter, down, up, click (a Button's onClick), exit. False if it is inactive or nothing takes the click.</summary>
		public static bool Click(GameObject target)
		{
			if (target == null || !target.activeInHierarchy)
				return false;
			var data = new PointerEventData();
			Execute<IPointerEnterHandler>(target, h => h.OnPointerEnter(data));
			Execute<IPointerDownHandler>(target, h => h.OnPointerDown(data));
			Execute<IPointerUpHandler>(target, h => h.OnPointerUp(data));
			// "is not null": a click that quits leaves the object destroyed, which "!= null" reads as null.
			bool clicked = Execute<IPointerClickHandler>(target, h => h.OnPointerClick(data)) is not null;
			Execute<IPointerExitHandler>(target, h => h.OnPointerExit(data));
			return clicked;
		}

		/// <summary>Presses a finger on the object (or on the board when null): pointer enter and down, then EasyTouch's On_TouchDown.</summary>
		public static void PointerDown(GameObject target)
		{
			var data = new PointerEventData();
			_pressed = target != null && target.activeInHierarchy ? target : null;
			if (_pressed != null)
			{
				Execute<IPointerEnterHandler>(_pressed, h => h.OnPointerEnter(data));
				Execute<IPointerDownHandler>(_pressed, h => h.OnPointerDown(data));
			}
			EasyTouch.Raise(EasyTouch.TouchKind.Down);
		}

		/// <summary>Lifts the finger: pointer up and exit on the pressed object, then EasyTouch's On_UIElementTouchUp when released over a UI object, else On_TouchUp.</summary>
		public static void PointerUp(GameObject over = null)
		{
			var data = new PointerEventData();
			if (_pressed != null && !_pressed._destroyed)
			{
				Execute<IPointerUpHandler>(_pressed, h => h.OnPointerUp(data));
				Execute<IPointerExitHandler>(_pressed, h => h.OnPointerExit(data));
			}
			_pressed = null;
			EasyTouch.Raise(over != null ? EasyTouch.TouchKind.UIElementUp : EasyTouch.TouchKind.Up);
		}

		/// <summary>Drags from one object to another: begin-drag and drag on the source, drop on the target, end-drag. False if nothing on the source can be dragged.</summary>
		public static bool Drag(GameObject from, GameObject to)
		{
			if (from == null || !from.activeInHierarchy)
				return false;
			var data = new PointerEventData();
			data.pointerDrag = Execute<IBeginDragHandler>(from, h => h.OnBeginDrag(data));
			if (data.pointerDrag == null)
				return false;
			Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
			if (to != null && to.activeInHierarchy)
				Execute<IDropHandler>(to, h => h.OnDrop(data));
			Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
			return true;
		}

		/// <summary>Runs the handler on every enabled component of the nearest object, from the target up, that has one; returns that object.</summary>
		private static GameObject Execute<T>(GameObject target, Action<T> handler) where T : class
		{
			for (var t = target.transform; t != null; t = t._parent)
			{
				var found = t.gameObject._components.OfType<T>().Where(c => !(c is Behaviour b) || b.isActiveAndEnabled).ToArray();
				if (found.Length == 0)
					continue;
				foreach (var h in found)
				{
					try
					{
						handler(h);
					}
					catch (Exception e)
					{
						Report(e);
					}
				}
				return t.gameObject;
			}
			return null;
		}

		internal static void Report(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null)
				e = e.InnerException;
			errors.Add(e);
			Debug.LogError(e);
		}

		/// <summary>Calls the named message (with no argument or one) on the behaviour, if it declares one.</summary>
		internal static void Send(MonoBehaviour b, string message, object arg = null)
		{
			var type = b.GetType();
			var key = (type, message + "(" + arg?.GetType().Name);
			if (!_messages.TryGetValue(key, out var method))
			{
				var args = arg == null ? Type.EmptyTypes : new[] { arg.GetType() };
				for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
				_messages[key] = method;
			}
			if (method == null)
				return;
			try
			{
				method.Invoke(b, arg == null ? null : new[] { arg });
			}
			catch (Exception e)
			{
				Report(e);
			}
		}

		/// <summary>Calls the named method on every behaviour of the object (Unity's SendMessage).</summary>
		internal static void SendMessage(GameObject go, string message, object arg)
		{
			foreach (var c in go._components.ToArray())
				if (c is MonoBehaviour b)
					Send(b, message, arg);
		}

		private static void Broadcast(string message, object arg = null)
		{
			foreach (var b in behaviours.ToArray())
				if (!b._destroyed && b.gameObject.activeInHierarchy)
					Send(b, message, arg);
		}

		/// <summary>Awake (once) and OnEnable for a behaviour whose object is active.</summary>
		internal static void Enable(MonoBehaviour b)
		{
			if (!b._awoken)
			{
				b._awoken = true;
				Send(b, "Awake");
			}
			if (b._enabled && !b._onEnabled && !b._destroyed && b.gameObject.activeInHierarchy)
				SetEnabled(b, true);
		}

		internal static void SetEnabled(MonoBehaviour b, bool on)
		{
			if (b._onEnabled == on)
				return;
			b._onEnabled = on;
			Send(b, on ? "OnEnable" : "OnDisable");
		}

		/// <summary>The object's active state in the hierarchy changed: wakes or disables the behaviours below it.</summary>
		internal static void Activate(GameObject go, bool active, bool changed = true)
		{
			if (!changed && !go._active)
				return;
			foreach (var c in go._components.ToArray())
			{
				if (!(c is MonoBehaviour b) || b._destroyed)
					continue;
				if (active)
					Enable(b);
				else
				{
					coroutines.RemoveAll(co => co.owner == b);
					SetEnabled(b, false);
				}
			}
			foreach (var child in go.transform._children.ToArray())
				Activate(child.gameObject, active, false);
		}

		private static void DestroyQueued()
		{
			while (destroyQueue.Count > 0)
			{
				var batch = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (var obj in batch)
					DestroyNow(obj);
			}
			behaviours.RemoveAll(b => b._destroyed);
		}

		private static void DestroyNow(Object obj)
		{
			if (obj._destroyed)
				return;
			if (obj is GameObject go)
			{
				foreach (var c in go._components.ToArray())
					if (!(c is Transform))
						DestroyNow(c);
				foreach (var child in go.transform._children.ToArray())
					DestroyNow(child.gameObject);
				go._destroyed = true;
				go.transform._destroyed = true;
				go.transform.SetParent(null, false);
				roots.Remove(go);
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour b)
				{
					coroutines.RemoveAll(co => co.owner == b);
					SetEnabled(b, false);
					if (b._awoken)
						Send(b, "OnDestroy");
				}
				c.gameObject._components.Remove(c);
				c._destroyed = true;
			}
			else
				obj._destroyed = true;
		}
	}
}
