// Stand-in for the Unity engine (not Unity's code): prefs, logging, resources, assets, audio, colliders,
// immediate-mode GUI, attributes, the platform and the Android Java bridge.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	// kept in a file, so they survive a restart
	public static class PlayerPrefs
	{
		static string path = "PlayerPrefs.txt";
		static Dictionary<string, object> values;

		// the host: the file that holds them
		public static void Open(string file)
		{
			path = file;
			values = null;
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null)
					return values;
				values = new Dictionary<string, object>();
				if (File.Exists(path))
				{
					foreach (string[] p in File.ReadAllLines(path).Select(line => line.Split('\t')).Where(p => p.Length == 3))
						values[p[0]] = p[1] == "i" ? int.Parse(p[2], CultureInfo.InvariantCulture) : p[1] == "f" ? float.Parse(p[2], CultureInfo.InvariantCulture) : (object)p[2];
				}
				return values;
			}
		}

		static T Get<T>(string key, T defaultValue)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
		}

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value; }

		/// <summary>
		/// Nothing reaches the file until this is called, unlike Unity, which also writes
		/// PlayerPrefs when the application quits.
		/// </summary>
		public static void Save()
		{
			File.WriteAllLines(path, Values.Select(p => p.Key + "\t" + (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
		}
	}

	// the console is standard error; standard output is the host's screen
	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();
		public static Object Load(string path) { Object asset; return registry.TryGetValue(path, out asset) ? asset : null; }
		// the host: what the build's Resources folders hold
		public static void Register(string path, Object asset) { registry[path] = asset; }
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}

	public class Font : Object { }

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	// the stand-in audio device: it prints each sound it plays
	public class AudioSource : Behaviour
	{
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip != null)
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "(sound: {0}, volume {1:0.##})", clip.name, volumeScale));
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		public void SetFloat(int nameID, float value) { floats[nameID] = value; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material instance;
		public Material material { get { return instance ?? (instance = new Material()); } set { instance = value; } }
	}

	public static class Shader
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		public static int PropertyToID(string name)
		{
			int id;
			if (!ids.TryGetValue(name, out id))
				ids[name] = id = ids.Count + 1;
			return id;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;

		// where the segment from-to first enters the box, as a fraction of its length
		internal bool Hit(Vector3 from, Vector3 to, out float entry)
		{
			Vector3 a = transform.InverseTransformPoint(from), d = transform.InverseTransformPoint(to) - a;
			float[] origin = { a.x, a.y, a.z }, direction = { d.x, d.y, d.z };
			float[] low = { center.x - size.x / 2, center.y - size.y / 2, center.z - size.z / 2 };
			float[] high = { center.x + size.x / 2, center.y + size.y / 2, center.z + size.z / 2 };
			float exit = 1f;
			entry = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(direction[i]) < 1e-9f)
				{
					if (origin[i] < low[i] || origin[i] > high[i])
						return false;
					continue;
				}
				float t1 = (low[i] - origin[i]) / direction[i], t2 = (high[i] - origin[i]) / direction[i];
				entry = Math.Max(entry, Math.Min(t1, t2));
				exit = Math.Min(exit, Math.Max(t1, t2));
			}
			return entry <= exit;
		}
	}

	// OnGUI's immediate-mode controls; GUI coordinates start at the top left of the screen
	public static class GUI
	{
		// what OnGUI drew this frame, for the host to show
		public static readonly List<(string kind, Rect rect, string text)> drawn = new List<(string, Rect, string)>();

		public static void Box(Rect position, string text) { drawn.Add(("box", position, text)); }
		public static void Label(Rect position, string text) { drawn.Add(("label", position, text)); }

		// true on the frame the pointer is released over it
		public static bool Button(Rect position, string text)
		{
			drawn.Add(("button", position, text));
			Vector3 pointer = Input.mousePosition;
			return Input.wasDown[0] && !Input.GetMouseButton(0) && position.Contains(new Vector2(pointer.x, Screen.height - pointer.y));
		}
	}

	public class HideInInspector : Attribute { }

	public class RangeAttribute : Attribute
	{
		/// <summary>
		/// The limits are dropped here, unlike Unity, which keeps them in the attribute's min and
		/// max fields.
		/// </summary>
		public RangeAttribute(float min, float max) { }
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
	public enum Space { World, Self }
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }

	/// <summary>
	/// platform is a settable field here; in Unity it is a read-only property.
	/// </summary>
	public static class Application
	{
		// a desktop platform unless a test sets another
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
	}

	// Stand-in for Unity's Android Java bridge: no Java runs here, so each call is recorded and answers its type's default;
	// a Java object field answers a new reference to it, to be disposed as on a device.
	public class AndroidJavaObject : IDisposable
	{
		public static readonly List<string> calls = new List<string>();
		readonly string className;
		public AndroidJavaObject(string className) { this.className = className; }
		public T GetStatic<T>(string fieldName)
		{
			calls.Add(className + "." + fieldName);
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + fieldName) : default(T);
		}
		public void CallStatic(string methodName, params object[] args) { calls.Add(className + "." + methodName); }
		public T CallStatic<T>(string methodName, params object[] args) { calls.Add(className + "." + methodName); return default(T); }
		public void Dispose() { calls.Add(className + ".Dispose"); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
