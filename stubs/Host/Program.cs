// Stands in for the Unity player: creates the start object, runs frames in real time and carries out typed commands.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Runs frames at the player's rate and, between frames, one command a line from standard input
	/// (see the README). The end of the input quits.
	/// </summary>
	public static class Program
	{
		private static readonly BlockingCollection<string> _lines = new BlockingCollection<string>();

		public static int Main(string[] args)
		{
			Start();
			var reader = new Thread(() =>
			{
				string line;
				while ((line = System.Console.ReadLine()) != null)
					_lines.Add(line);
				_lines.Add("quit");
			});
			reader.IsBackground = true;
			reader.Start();

			// The start-up frames run before the first command.
			UnityEngine.Player.Run(1);
			while (!UnityEngine.Player.hasQuit)
			{
				if (!_lines.TryTake(out var command))
				{
					UnityEngine.Player.RunFrame();
					Thread.Sleep(1000 / UnityEngine.Player.FrameRate);
					continue;
				}
				command = command.Trim();
				if (command.Length == 0 || command.StartsWith("#"))
					continue;
				System.Console.WriteLine("> " + command);
				try
				{
					Execute(command.Split(' ', StringSplitOptions.RemoveEmptyEntries));
				}
				catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
				{
					System.Console.WriteLine("bad command: " + command);
				}
				UnityEngine.Player.RunFrame();
			}
			return 0;
		}

		/// <summary>What the player does with the start scene: the launcher object, which instantiates App/App.</summary>
		public static void Start()
		{
			Resources.RegisterPrefabComponent("App/App", typeof(App.TdpApplication));
			new GameObject("App Launcher").AddComponent<App.TdpAppLauncher>();
		}

		/// <summary>Carries out one command.</summary>
		public static void Execute(string[] parts)
		{
			switch (parts[0])
			{
				case "frames":
					for (int i = int.Parse(parts[1]); i > 0; i--)
						UnityEngine.Player.Run(1.0 / UnityEngine.Player.FrameRate);
					break;
				case "wait":
					UnityEngine.Player.Run(double.Parse(parts[1], CultureInfo.InvariantCulture));
					break;
				case "screen":
					var canvas = FindCanvas();
					System.Console.Write(canvas == null ? "no canvas\n" : Describe(canvas.transform, false));
					break;
				case "tree":
					if (parts.Length > 1)
					{
						var root = Resolve(parts[1], false);
						if (root != null)
							System.Console.Write(Describe(root.transform, true));
					}
					else
						foreach (var root in UnityEngine.Player.roots.ToArray())
							System.Console.Write(Describe(root.transform, true));
					break;
				case "click":
					var target = Resolve(parts[1], true);
					if (target != null && !UnityEngine.Player.Click(target))
						System.Console.WriteLine(parts[1] + " takes no click");
					break;
				case "press":
					var pressed = Resolve(parts[1], true);
					if (pressed != null)
						UnityEngine.Player.PointerDown(pressed);
					break;
				case "release":
					UnityEngine.Player.PointerUp(parts.Length > 1 ? Resolve(parts[1], true) : null);
					break;
				case "pointer":
					UnityEngine.Player.SetPointer(Number(parts[1]), Number(parts[2]));
					break;
				case "point":
					if (Camera.main == null)
					{
						System.Console.WriteLine("no camera");
						break;
					}
					var screen = Camera.main.WorldToScreenPoint(new Vector3(Number(parts[1]), Number(parts[2]), Number(parts[3])));
					UnityEngine.Player.SetPointer(screen.x, screen.y);
					System.Console.WriteLine("pointer at " + F(screen.x) + " " + F(screen.y));
					break;
				case "drag":
					var from = Resolve(parts[1], true);
					var to = Resolve(parts[2], true);
					if (from != null && to != null && !UnityEngine.Player.Drag(from, to))
						System.Console.WriteLine(parts[1] + " cannot be dragged");
					break;
				case "key":
					UnityEngine.Player.KeyUp((KeyCode)Enum.Parse(typeof(KeyCode), parts[1]));
					break;
				case "pause":
					UnityEngine.Player.Pause(parts[1] == "on");
					break;
				case "quit":
					UnityEngine.Player.Quit();
					break;
				default:
					System.Console.WriteLine("unknown command: " + parts[0]);
					break;
			}
		}

		/// <summary>The object at a hierarchy path, found without making any; names an unknown or inactive path plainly.</summary>
		public static GameObject Resolve(string path, bool mustBeActive)
		{
			var names = path.Split('/');
			var current = UnityEngine.Player.roots.FirstOrDefault(r => r.name == names[0] && r.activeInHierarchy)
				?? UnityEngine.Player.roots.FirstOrDefault(r => r.name == names[0]);
			for (int i = 1; current != null && i < names.Length; i++)
			{
				// "Name#N" picks the N-th (from 0) of the children so named; else the last active one.
				// An instance answers to its prefab's name too, without the "(Clone)" suffix.
				var mark = names[i].LastIndexOf('#');
				int index = 0;
				var name = mark > 0 && int.TryParse(names[i].Substring(mark + 1), out index) ? names[i].Substring(0, mark) : names[i];
				var named = Enumerable.Range(0, current.transform.childCount).Select(current.transform.GetChild).Where(t => t.name == name || t.name == name + "(Clone)").ToList();
				var next = name != names[i] ? named.ElementAtOrDefault(index) : named.LastOrDefault(t => t.gameObject.activeSelf) ?? named.FirstOrDefault();
				current = next == null ? null : next.gameObject;
			}
			if (current == null)
				System.Console.WriteLine("unknown path: " + path);
			else if (mustBeActive && !current.activeInHierarchy)
			{
				System.Console.WriteLine("inactive path: " + path);
				return null;
			}
			return current;
		}

		private static GameObject FindCanvas()
		{
			foreach (var root in UnityEngine.Player.roots.ToArray())
			{
				var canvas = GameObject.FindActive(root.transform, t => t.gameObject._components.OfType<Canvas>().Any());
				if (canvas != null)
					return canvas.gameObject;
			}
			return null;
		}

		/// <summary>The active subtree, one object a line: name, text, button, image (with sprite and colour); with positions for tree.</summary>
		private static string Describe(Transform root, bool withPositions)
		{
			var result = new StringBuilder();
			Describe(root, 0, withPositions, result);
			return result.ToString();
		}

		private static void Describe(Transform t, int depth, bool withPositions, StringBuilder result)
		{
			var go = t.gameObject;
			if (!withPositions && !go.activeSelf)
				return;
			result.Append(' ', depth * 2).Append(go.name);
			if (!go.activeSelf)
				result.Append(" (inactive)");
			foreach (var c in go._components)
			{
				if (c is TMPro.TMP_Text text)
					result.Append(" text=\"").Append(text.text.Replace("\n", "\\n")).Append('"');
				else if (c is Button)
					result.Append(" [button]");
				else if (c is Image image)
					result.Append(" image=").Append(image.sprite == null ? "none" : image.sprite.name).Append(" colour=").Append(Colour(image.color));
				else if (withPositions && !(c is Transform))
					result.Append(" <").Append(c.GetType().Name).Append('>');
			}
			if (withPositions)
			{
				var p = t.position;
				result.Append(" at (").Append(F(p.x)).Append(", ").Append(F(p.y)).Append(", ").Append(F(p.z)).Append(')');
			}
			result.Append('\n');
			for (int i = 0; i < t.childCount; i++)
				Describe(t.GetChild(i), depth + 1, withPositions, result);
		}

		private static string Colour(Color c)
		{
			return "(" + F(c.r) + ", " + F(c.g) + ", " + F(c.b) + ", " + F(c.a) + ")";
		}

		private static string F(float value)
		{
			return value.ToString("0.##", CultureInfo.InvariantCulture);
		}

		private static float Number(string text)
		{
			return float.Parse(text, CultureInfo.InvariantCulture);
		}
	}
}
