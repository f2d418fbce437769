// Stand-in for the Unity engine (not Unity's code): objects, components, the hierarchy and the player loop
// that Unity ran. The host (examples/) loads the scene with PlayerLoop.LoadScene and runs it frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
	/// <summary>
	/// Keeps every object, behaviour, coroutine and pending destroy in shared static lists on
	/// PlayerLoop. Objects made while LoadScene builds the scene, or while Instantiate copies one,
	/// wait to be woken. Otherwise AddComponent, SetActive and reparenting wake any behaviour that
	/// becomes active. The host then calls Frame once per frame, which runs Start, mouse messages,
	/// Update, coroutines and OnGUI, and only at its end destroys what Destroy queued.
	/// </summary>
	public class Object
	{
		internal bool destroyed;
		string objectName;
		public virtual string name { get { return objectName; } set { objectName = value; } }

		// as in Unity, a destroyed object compares equal to null
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static Object Instantiate(Object original) { return PlayerLoop.Clone(original); }
		public static void Destroy(Object obj) { if (obj != null) PlayerLoop.destroyQueue.Add(obj); }
		public static void DontDestroyOnLoad(Object target) { } // the game has one scene, which is never unloaded

		// the components of that type on active objects
		public static T[] FindObjectsOfType<T>() where T : Component
		{
			return PlayerLoop.objects.Where(go => !go.destroyed && go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public bool activeSelf { get; internal set; }
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			activeSelf = true;
			PlayerLoop.objects.Add(this);
			transform = AddComponent<Transform>();
		}

		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		/// <summary>
		/// This stub has no OnEnable or OnDisable messages, unlike Unity, which calls them here. It
		/// only sets the flag and runs Awake on behaviours that become active and were not yet
		/// woken.
		/// </summary>
		public void SetActive(bool value)
		{
			activeSelf = value;
			PlayerLoop.AwakeTree(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type);
			Attach(component);
			PlayerLoop.AwakeIfReady(component);
			return component;
		}
		internal void Attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
			if (component is MonoBehaviour)
				PlayerLoop.behaviours.Add((MonoBehaviour)component);
		}

		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		/// <summary>
		/// A method name that no behaviour defines is silently ignored here, while Unity by default
		/// logs an error for a message with no receiver.
		/// </summary>
		public void SendMessage(string methodName)
		{
			foreach (var behaviour in components.OfType<MonoBehaviour>().ToArray())
				PlayerLoop.Invoke(behaviour, methodName);
		}

		public static GameObject Find(string name)
		{
			return PlayerLoop.objects.FirstOrDefault(go => !go.destroyed && go.name == name && go.activeInHierarchy);
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			// Unlike Unity, which gives a primitive a mesh, a renderer and a collider, this stub
			// adds only a Renderer, so the pointer can never hit the object.
			go.AddComponent<Renderer>();
			return go;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			var found = new List<T>();
			Collect(transform, found);
			return found.ToArray();
		}
		static void Collect<T>(Transform t, List<T> found) where T : Component
		{
			if (!t.gameObject.activeInHierarchy)
				return;
			found.AddRange(t.gameObject.components.OfType<T>());
			foreach (var child in t.children)
				Collect(child, found);
		}
		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
		public bool isActiveAndEnabled { get { return !destroyed && enabled && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var coroutine = new Coroutine(this, routine);
			if (coroutine.Step())
				PlayerLoop.coroutines.Add(coroutine);
			return coroutine;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		float resumeAt;
		internal int frame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
			frame = PlayerLoop.frameCount;
		}

		// runs to the next yield; false once finished or when its object is gone or inactive
		internal bool Step()
		{
			if (owner == null || !owner.gameObject.activeInHierarchy)
				return false;
			if (Time.realtimeSinceStartup < resumeAt)
				return true;
			if (!routine.MoveNext())
				return false;
			// Any other yielded value, a Coroutine included, resumes on the next frame, whereas
			// Unity waits for a yielded coroutine to finish.
			var wait = routine.Current as WaitForSeconds;
			resumeAt = wait == null ? 0f : Time.realtimeSinceStartup + wait.seconds;
			return true;
		}
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		internal N.Quaternion localRotation = N.Quaternion.Identity;

		// as in Unity, a new parent keeps the world position, rotation and scale
		public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }

		internal void SetParent(Transform newParent, bool worldPositionStays)
		{
			N.Matrix4x4 world = worldMatrix;
			if (parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = newParent;
			if (newParent != null)
				newParent.children.Add(this);
			if (worldPositionStays)
			{
				N.Matrix4x4 inverse;
				N.Matrix4x4.Invert(newParent == null ? N.Matrix4x4.Identity : newParent.worldMatrix, out inverse);
				N.Vector3 scale, translation;
				N.Quaternion rotation;
				N.Matrix4x4.Decompose(world * inverse, out scale, out rotation, out translation);
				localScale = scale;
				localRotation = rotation;
				localPosition = translation;
			}
			PlayerLoop.AwakeTree(gameObject);
		}

		public Vector3 localEulerAngles { set { localRotation = Euler(value.x, value.y, value.z); } }

		// Unity's order: z, then x, then y
		static N.Quaternion Euler(float x, float y, float z)
		{
			return N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad);
		}

		internal N.Quaternion rotation { get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; } }

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
		{
			N.Quaternion turn = Euler(xAngle, yAngle, zAngle);
			if (relativeTo == Space.Self)
			{
				localRotation = localRotation * turn;
				return;
			}
			N.Quaternion parentRotation = parentTransform == null ? N.Quaternion.Identity : parentTransform.rotation;
			localRotation = N.Quaternion.Inverse(parentRotation) * turn * parentRotation * localRotation;
		}

		internal N.Matrix4x4 worldMatrix
		{
			get
			{
				N.Matrix4x4 local = N.Matrix4x4.CreateScale(localScale) * N.Matrix4x4.CreateFromQuaternion(localRotation) * N.Matrix4x4.CreateTranslation(localPosition);
				return parentTransform == null ? local : local * parentTransform.worldMatrix;
			}
		}

		public Vector3 position
		{
			get { return TransformPoint(Vector3.zero); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Vector3 TransformPoint(Vector3 point) { return N.Vector3.Transform(point, worldMatrix); }

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			N.Matrix4x4 inverse;
			N.Matrix4x4.Invert(worldMatrix, out inverse);
			return N.Vector3.Transform(point, inverse);
		}

		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public Transform Find(string name) { return children.FirstOrDefault(child => child.name == name); }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	// The player loop: what Unity did between the scene and the scripts.
	public static class PlayerLoop
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static int frameCount;
		static bool loading;
		static GameObject mouseTarget;
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		// Unloads whatever ran before, builds the scene, then wakes its active objects in the order they were made.
		public static void LoadScene(Action build)
		{
			foreach (var go in objects.ToArray())
				DestroyNow(go);
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			Resources.registry.Clear();
			Time.realtimeSinceStartup = 0f;
			Input.SetPointer(Vector3.zero, false);
			Input.EndFrame();
			mouseTarget = null;
			loading = true;
			try { build(); }
			finally { loading = false; }
			foreach (var behaviour in behaviours.ToArray())
				AwakeIfReady(behaviour);
		}

		internal static void AwakeIfReady(Component component)
		{
			var behaviour = component as MonoBehaviour;
			if (behaviour == null || loading || behaviour.awoken || !behaviour.gameObject.activeInHierarchy)
				return;
			behaviour.awoken = true;
			Invoke(behaviour, "Awake");
		}

		internal static void AwakeTree(GameObject go)
		{
			if (loading || !go.activeInHierarchy)
				return;
			foreach (var component in go.components.ToArray())
				AwakeIfReady(component);
			foreach (var child in go.transform.children.ToArray())
				AwakeTree(child.gameObject);
		}

		// One frame of the given length: Start, mouse messages, Update, coroutines, OnGUI, then the frame's Destroy calls.
		public static void Frame(float deltaTime)
		{
			frameCount++;
			Time.deltaTime = deltaTime;
			Time.realtimeSinceStartup += deltaTime;
			for (int i = 0; i < behaviours.Count; i++)
			{
				MonoBehaviour behaviour = behaviours[i];
				if (behaviour.awoken && !behaviour.started && behaviour.isActiveAndEnabled)
				{
					behaviour.started = true;
					Invoke(behaviour, "Start");
				}
			}
			SendMouseEvents();
			RunAll("Update");
			foreach (var coroutine in coroutines.ToArray())
				if (coroutine.frame != frameCount && !coroutine.Step())
					coroutines.Remove(coroutine);
			GUI.drawn.Clear();
			RunAll("OnGUI");
			foreach (var obj in destroyQueue.ToArray())
				DestroyNow(obj);
			destroyQueue.Clear();
			behaviours.RemoveAll(b => b.destroyed);
			objects.RemoveAll(go => go.destroyed);
			Input.EndFrame();
		}

		static void RunAll(string methodName)
		{
			for (int i = 0; i < behaviours.Count; i++)
				if (behaviours[i].started && behaviours[i].isActiveAndEnabled)
					Invoke(behaviours[i], methodName);
		}

		// OnMouseDown, OnMouseDrag and OnMouseUp go to the object whose collider is under the pointer, seen by the main camera
		static void SendMouseEvents()
		{
			bool down = Input.GetMouseButton(0), wasDown = Input.wasDown[0];
			if (down && !wasDown)
			{
				mouseTarget = Raycast();
				if (mouseTarget != null)
					mouseTarget.SendMessage("OnMouseDown");
			}
			else if (down && mouseTarget != null)
				mouseTarget.SendMessage("OnMouseDrag");
			if (!down && wasDown && mouseTarget != null)
			{
				mouseTarget.SendMessage("OnMouseUp");
				mouseTarget = null;
			}
		}

		static GameObject Raycast()
		{
			Camera camera = Camera.main;
			if (camera == null)
				return null;
			Vector3 pointer = Input.mousePosition;
			Vector3 from = camera.ScreenToWorldPoint(new Vector3(pointer.x, pointer.y, camera.nearClipPlane));
			Vector3 to = camera.ScreenToWorldPoint(new Vector3(pointer.x, pointer.y, camera.farClipPlane));
			GameObject hit = null;
			float nearest = float.MaxValue, distance;
			foreach (var go in objects)
			{
				// Only a BoxCollider counts here, while Unity sends mouse messages for any
				// collider.
				var box = go.GetComponent<BoxCollider>();
				if (box != null && box.enabled && go.activeInHierarchy && box.Hit(from, to, out distance) && distance < nearest)
				{
					nearest = distance;
					hit = go;
				}
			}
			return hit;
		}

		internal static void Invoke(MonoBehaviour behaviour, string methodName)
		{
			MethodInfo method = FindMethod(behaviour.GetType(), methodName);
			if (method == null)
				return;
			try
			{
				object result = method.Invoke(behaviour, method.GetParameters().Select(p => p.HasDefaultValue ? p.DefaultValue : null).ToArray());
				if (result is IEnumerator)
					behaviour.StartCoroutine((IEnumerator)result);
			}
			catch (TargetInvocationException e)
			{
				// as in Unity, an exception in a script is logged and the frame goes on
				Debug.LogError(e.InnerException);
			}
		}

		static MethodInfo FindMethod(Type type, string methodName)
		{
			string key = type.FullName + "." + methodName;
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == methodName).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
			return methods[key] = found;
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			var go = obj as GameObject;
			if (go == null)
			{
				var component = (Component)obj;
				component.destroyed = true;
				component.gameObject.components.Remove(component);
				var behaviour = component as MonoBehaviour;
				if ((object)behaviour != null && behaviour.awoken)
					Invoke(behaviour, "OnDestroy");
				return;
			}
			if (go.transform.parent != null)
				go.transform.parent.children.Remove(go.transform);
			foreach (var child in go.transform.children.ToArray())
				DestroyNow(child.gameObject);
			foreach (var component in go.components.ToArray())
				DestroyNow(component);
			go.destroyed = true;
		}

		// Instantiate: copies the hierarchy with its components' public fields; a field that points inside the original points inside the copy
		internal static Object Clone(Object original)
		{
			var map = new Dictionary<Object, Object>();
			var source = original as GameObject ?? ((Component)original).gameObject;
			bool wasLoading = loading;
			loading = true;
			// Unity places a clone at the original's world position, but this stub copies the
			// local position, rotation and scale onto a root object. A clone of a child therefore
			// sits where its local values put it, not where the original was.
			GameObject copy = CloneTree(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map);
			loading = wasLoading;
			AwakeTree(copy);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name) { tag = source.tag, activeSelf = source.activeSelf };
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			if (parent != null)
				go.transform.SetParent(parent, false);
			foreach (var component in source.components)
			{
				if (component is Transform)
					continue;
				var copy = (Component)Activator.CreateInstance(component.GetType());
				go.Attach(copy);
				map[component] = copy;
			}
			foreach (var child in source.transform.children)
				CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
			{
				// Only public fields are copied, and arrays, lists and other values that are not
				// Objects are shared by reference. Unity also copies private fields marked
				// SerializeField and duplicates serialized arrays, lists and classes.
				foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					object value = field.GetValue(from);
					var reference = value as Object;
					field.SetValue(to, reference != null && map.ContainsKey(reference) ? map[reference] : value);
				}
			}
		}
	}
}
