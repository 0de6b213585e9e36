// Stands in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, RectTransform and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>Base of every engine object; a destroyed object compares equal to null, as in Unity.</summary>
	public class Object
	{
		internal string _name;
		internal bool _destroyed;

		public string name
		{
			get { return this is Component c ? c.gameObject._name : _name; }
			set { if (this is Component c) c.gameObject._name = value; else _name = value; }
		}

		public static Object Instantiate(Object original)
		{
			return Clone(original, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var copy = Clone(original, null);
			if (copy is GameObject go)
			{
				go.transform.position = position;
				go.transform.rotation = rotation;
			}
			return copy;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, null);
		}

		private static Object Clone(Object original, Transform parent)
		{
			if (original is Component comp)
				return ((GameObject)Clone(comp.gameObject, null)).GetComponent(comp.GetType());
			// Any other Object, such as a Material or TextAsset, comes back as the same instance
			// in this stub, whereas Unity's Instantiate makes a copy.
			if (!(original is GameObject src))
				return original;
			var go = new GameObject(parent == null ? src._name + "(Clone)" : src._name);
			go.placeholder = src.placeholder || src.isPrefab;
			go._active = src._active;
			go.transform._localPosition = src.transform._localPosition;
			go.transform._localRotation = src.transform._localRotation;
			go.transform._localScale = src.transform._localScale;
			if (parent != null)
				go.transform.SetParent(parent, false);
			foreach (var child in src.transform._children.ToArray())
				Clone(child.gameObject, go.transform);
			if (src.prefabComponents != null)
				foreach (var t in src.prefabComponents)
					go.AddComponent(t);
			// Each clone gets fresh components of the same types, built by their parameterless
			// constructors, so field values are not copied as they are in Unity.
			foreach (var c in src._components.ToArray())
				if (!(c is Transform))
					go.AddComponent(c.GetType());
			return go;
		}

		/// <summary>Destroys the object at the end of the current frame.</summary>
		public static void Destroy(Object obj)
		{
			if (!ReferenceEquals(obj, null))
				Player.destroyQueue.Add(obj);
		}

		/// <summary>
		/// This stub's empty body keeps nothing; Unity marks the target to survive scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aIsNull = ReferenceEquals(a, null) || a._destroyed, bIsNull = ReferenceEquals(b, null) || b._destroyed;
			return aIsNull || bIsNull ? aIsNull && bIsNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : other == null && _destroyed;
		}

		public override int GetHashCode()
		{
			return RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return name;
		}
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube }

	/// <summary>An object in the hierarchy; its transform is always a RectTransform.</summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _active = true;
		/// <summary>Instance of a placeholder prefab: Find makes missing children and GetComponent adds missing components.</summary>
		internal bool placeholder;
		internal bool isPrefab;
		internal List<Type> prefabComponents;

		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		internal GameObject(string name, bool prefab)
		{
			_name = name;
			isPrefab = prefab;
			transform = (Transform)Component.Create(typeof(RectTransform), this);
			_components.Add(transform);
			if (!prefab)
				Player.roots.Add(this);
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return _active; }
		}

		public bool activeInHierarchy
		{
			get { return _active && !isPrefab && !_destroyed && (transform._parent == null || transform._parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (_active == value)
				return;
			bool wasActive = activeInHierarchy;
			_active = value;
			if (wasActive != activeInHierarchy)
				Player.Activate(this, !wasActive);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			var c = Component.Create(type, this);
			_components.Add(c);
			if (c is MonoBehaviour mb)
			{
				Player.behaviours.Add(mb);
				if (activeInHierarchy)
					Player.Enable(mb);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in _components)
				if (type.IsInstanceOfType(c) && !c._destroyed)
					return c;
			if (placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
				return AddComponent(type);
			return null;
		}

		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t._parent)
				foreach (var c in t.gameObject._components)
					if (c is T found && !c._destroyed)
						return found;
			return default(T);
		}

		/// <summary>Finds an active object by name.</summary>
		public static GameObject Find(string name)
		{
			// Only a plain object name is matched here; Unity's GameObject.Find also accepts a
			// slash path through the hierarchy.
			foreach (var root in Player.roots.ToArray())
			{
				var found = FindActive(root.transform, t => t.gameObject._name == name);
				if (found != null)
					return found.gameObject;
			}
			return null;
		}

		/// <summary>The first object, depth first through active objects only, that matches.</summary>
		internal static Transform FindActive(Transform t, Func<Transform, bool> match)
		{
			if (!t.gameObject._active)
				return null;
			if (match(t))
				return t;
			foreach (var child in t._children)
			{
				var found = FindActive(child, match);
				if (found != null)
					return found;
			}
			return null;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			// The primitive gets only a MeshRenderer here, while Unity also gives it a MeshFilter
			// and a collider.
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshRenderer>();
			return go;
		}
	}

	/// <summary>A part attached to a GameObject.</summary>
	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject
		{
			get { return _gameObject; }
		}

		public Transform transform
		{
			get { return _gameObject.transform; }
		}

		public T GetComponent<T>()
		{
			return _gameObject.GetComponent<T>();
		}

		public T GetComponentInParent<T>()
		{
			return _gameObject.GetComponentInParent<T>();
		}

		/// <summary>Makes the component with its GameObject already set, then runs its constructor.</summary>
		internal static Component Create(Type type, GameObject owner)
		{
			var c = (Component)RuntimeHelpers.GetUninitializedObject(type);
			c._gameObject = owner;
			var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor == null)
				throw new MissingMethodException(type.FullName + " has no parameterless constructor");
			ctor.Invoke(c, null);
			return c;
		}
	}

	/// <summary>A component that can be enabled or disabled.</summary>
	public class Behaviour : Component
	{
		internal bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
					return;
				_enabled = value;
				if (this is MonoBehaviour mb && gameObject.activeInHierarchy && mb._awoken)
					Player.SetEnabled(mb, value);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return _enabled && !_destroyed && gameObject.activeInHierarchy; }
		}
	}

	/// <summary>A script component; its Unity messages are found by name and called by the frame loop (Player).</summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken;
		internal bool _onEnabled;
		internal bool _started;

		/// <summary>
		/// Unity logs an error and starts nothing when the object is inactive; this stub starts and
		/// steps the coroutine anyway.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine(this, routine);
			if (co.Step())
				Player.coroutines.Add(co);
			return co;
		}
	}

	/// <summary>Position, rotation, scale and place in the hierarchy.</summary>
	public class Transform : Component
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		internal Vector3 _localPosition;
		internal Quaternion _localRotation = Quaternion.identity;
		internal Vector3 _localScale = Vector3.one;

		public Vector3 localPosition
		{
			get { return _localPosition; }
			set { _localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return _localRotation; }
			set { _localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return _localScale; }
			set { _localScale = value; }
		}

		internal Vector3 lossyScale
		{
			get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
		}

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, _localPosition); }
			set
			{
				if (_parent == null)
				{
					_localPosition = value;
					return;
				}
				var local = Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
				var s = _parent.lossyScale;
				_localPosition = new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
			}
		}

		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value, true); }
		}

		public int childCount
		{
			get { return _children.Count; }
		}

		public Transform GetChild(int index)
		{
			return _children[index];
		}

		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			if (ReferenceEquals(newParent, _parent))
				return;
			var go = gameObject;
			bool wasActive = go.activeInHierarchy;
			Vector3 pos = position;
			Quaternion rot = rotation;
			if (_parent != null)
				_parent._children.Remove(this);
			else
				Player.roots.Remove(go);
			_parent = newParent;
			if (newParent != null)
				newParent._children.Add(this);
			else if (!go.isPrefab && !go._destroyed)
				Player.roots.Add(go);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
			}
			if (wasActive != go.activeInHierarchy)
				Player.Activate(go, !wasActive);
		}

		/// <summary>Finds a child by a slash path; under a placeholder prefab instance a missing child is made blank.</summary>
		public Transform Find(string path)
		{
			var cur = this;
			foreach (var part in path.Split('/'))
			{
				Transform next = null;
				foreach (var child in cur._children)
					if (child.gameObject._name == part)
					{
						next = child;
						break;
					}
				if (next == null)
				{
					if (!cur.gameObject.placeholder)
						return null;
					var go = new GameObject(part) { placeholder = true };
					go.transform.SetParent(cur, false);
					next = go.transform;
				}
				cur = next;
			}
			return cur;
		}
	}

	public class RectTransform : Transform
	{
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	/// <summary>A running coroutine: steps after Update each frame; yields null or WaitForSeconds.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		private readonly IEnumerator _routine;
		private float _waitUntil;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			_routine = routine;
		}

		/// <summary>Runs until the next yield; false once finished.</summary>
		internal bool Step()
		{
			if (Time.time < _waitUntil)
				return true;
			try
			{
				if (_routine.MoveNext())
				{
					// Any yielded value other than WaitForSeconds, including a Coroutine, waits
					// just one frame here, whereas Unity waits for a yielded Coroutine to finish.
					if (_routine.Current is WaitForSeconds wait)
						_waitUntil = Time.time + wait.seconds;
					return true;
				}
			}
			catch (Exception e)
			{
				Player.Report(e);
			}
			return false;
		}
	}
}
