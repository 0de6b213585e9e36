// Stands in for Unity's services and built-in components: Resources, assets, PlayerPrefs, Debug, Input, Screen, Application, Time, Camera, Canvas, renderers, Physics, Gizmos, GUI, Social.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	/// <summary>
	/// Loads from the output folder's Resources: a TextAsset from &lt;path&gt;.bytes or .txt (null if
	/// missing); a GameObject as a blank placeholder prefab; any other asset as a blank one named by
	/// its path.
	/// </summary>
	public static class Resources
	{
		internal static readonly Dictionary<(Type, string), Object> cache = new Dictionary<(Type, string), Object>();
		private static readonly Dictionary<string, List<Type>> _prefabComponents = new Dictionary<string, List<Type>>();

		/// <summary>The folder read for TextAssets; by default Resources beside the running assembly.</summary>
		public static string folder { get; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Every instance of the prefab at the path gets the component on its root (e.g. "App/App" carries the application).</summary>
		public static void RegisterPrefabComponent(string path, Type component)
		{
			if (!_prefabComponents.TryGetValue(path, out var list))
				_prefabComponents[path] = list = new List<Type>();
			if (!list.Contains(component))
				list.Add(component);
		}

		public static T Load<T>(string path) where T : Object
		{
			if (path == null)
				return null;
			if (cache.TryGetValue((typeof(T), path), out var cached))
				return (T)cached;
			Object asset;
			if (typeof(T) == typeof(TextAsset))
			{
				var file = Path.Combine(folder, path);
				file = File.Exists(file + ".bytes") ? file + ".bytes" : file + ".txt";
				if (!File.Exists(file))
					return null;
				asset = new TextAsset { _name = path, bytes = File.ReadAllBytes(file) };
			}
			else if (typeof(T) == typeof(GameObject))
			{
				var name = path.Substring(path.LastIndexOf('/') + 1);
				_prefabComponents.TryGetValue(path, out var types);
				asset = new GameObject(name, true) { prefabComponents = types };
			}
			else
			{
				asset = (Object)Activator.CreateInstance(typeof(T), true);
				asset._name = path;
			}
			cache[(typeof(T), path)] = asset;
			return (T)asset;
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }

		public string text
		{
			get { return System.Text.Encoding.UTF8.GetString(bytes); }
		}
	}

	public class Sprite : Object
	{
	}

	public class Material : Object
	{
	}

	public class Texture : Object
	{
	}

	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
		}

		public TextureWrapMode wrapMode { get; set; }

		public void SetPixel(int x, int y, Color color)
		{
		}

		public void Apply()
		{
		}
	}

	/// <summary>Preferences kept in memory for the run.</summary>
	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public static string GetString(string key, string defaultValue)
		{
			return values.TryGetValue(key, out var v) ? v : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			values[key] = value;
		}

		public static void Save()
		{
		}
	}

	/// <summary>Writes the log to standard output.</summary>
	public static class Debug
	{
		public static void Log(object message)
		{
			System.Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			System.Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			System.Console.WriteLine("Error: " + message);
		}
	}

	public enum KeyCode { Escape, Space }

	/// <summary>Input as the host sets it through Player.KeyUp and Player.SetPointer.</summary>
	public static class Input
	{
		internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; internal set; }

		public static bool GetKeyUp(KeyCode key)
		{
			return keysUp.Contains(key);
		}
	}

	/// <summary>The screen is the canvas's design size.</summary>
	public static class Screen
	{
		public static int width { get { return 1536; } }
		public static int height { get { return 2048; } }
	}

	public static class Application
	{
		public static bool runInBackground { get; set; }

		public static bool isEditor { get { return false; } }

		public static void Quit()
		{
			Player.Quit();
		}
	}

	/// <summary>Frame times in seconds of real time, set by Player.RunFrame.</summary>
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	/// <summary>A perspective camera looking along its transform's forward (+z) axis.</summary>
	public class Camera : Behaviour
	{
		private static readonly List<Camera> _all = new List<Camera>();

		public Camera()
		{
			_all.Add(this);
		}

		public float fieldOfView { get; set; } = 60;

		/// <summary>The first enabled camera on an active object.</summary>
		public static Camera main
		{
			get
			{
				_all.RemoveAll(c => c._destroyed);
				return _all.Find(c => c.isActiveAndEnabled);
			}
		}

		private float tanHalf
		{
			get { return (float)Math.Tan(fieldOfView * Math.PI / 360); }
		}

		public Ray ScreenPointToRay(Vector3 pos)
		{
			float aspect = (float)Screen.width / Screen.height;
			var local = new Vector3((pos.x / Screen.width * 2 - 1) * tanHalf * aspect, (pos.y / Screen.height * 2 - 1) * tanHalf, 1);
			return new Ray(transform.position, transform.rotation * local);
		}

		/// <summary>Screen pixels of a world point; z is its depth in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float aspect = (float)Screen.width / Screen.height;
			if (Math.Abs(local.z) < 1e-6f)
				local.z = 1e-6f;
			return new Vector3(
				(local.x / (local.z * tanHalf * aspect) + 1) / 2 * Screen.width,
				(local.y / (local.z * tanHalf) + 1) / 2 * Screen.height,
				local.z);
		}
	}

	public class Canvas : Behaviour
	{
	}

	public class CanvasGroup : Behaviour
	{
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}

	public class Renderer : Component
	{
		public Material material { get; set; }
	}

	public class MeshRenderer : Renderer
	{
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
	}

	/// <summary>The only collider is the board: the plane y = 0.</summary>
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = default(RaycastHit);
			if (Math.Abs(ray.direction.y) < 1e-6f)
				return false;
			float t = -ray.origin.y / ray.direction.y;
			if (t < 0 || t > maxDistance)
				return false;
			hit.point = ray.origin + ray.direction * t;
			hit.point.y = 0;
			hit.distance = t;
			return true;
		}
	}

	public static class RectTransformUtility
	{
		/// <summary>Rectangles have no size here, so no point is inside one.</summary>
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			return false;
		}

		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			return cam == null ? worldPoint : cam.WorldToScreenPoint(worldPoint);
		}
	}

	public static class Gizmos
	{
		public static Matrix4x4 matrix { get; set; }
		public static Color color { get; set; }

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}

	public static class GUI
	{
		public static void DrawTexture(Rect position, Texture image)
		{
		}
	}

	public static class GUIUtility
	{
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
		}
	}

	public sealed class ExecuteInEditMode : Attribute
	{
	}

	/// <summary>The platform's social sign-in: the one stand-in user (Sdk.StandInUser) signs in.</summary>
	public static class Social
	{
		public static ILocalUser localUser { get; } = new LocalUser();

		private class LocalUser : ILocalUser
		{
			public string id { get { return Sdk.StandInUser.id; } }
			public string userName { get { return Sdk.StandInUser.name; } }
			public bool authenticated { get; private set; }

			public void Authenticate(Action<bool> callback)
			{
				authenticated = true;
				callback(true);
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	using System;

	public interface IUserProfile
	{
		string id { get; }
		string userName { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }

		void Authenticate(Action<bool> callback);
	}
}
