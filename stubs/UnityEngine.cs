// Stand-in for the Unity engine's core (UnityEngine): objects, components, behaviours and their
// frame calls, coroutines, transforms, Resources, Input, Time, Screen, Application and Debug, with
// only the members the game's scripts call. Engine.Frame runs one frame; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum RuntimePlatform { LinuxPlayer, Android }
	public enum KeyCode { None, Escape }
	public enum TextAlignment { Left, Center, Right }

	public class Object {
		[NonSerialized] internal bool destroyed;
		public virtual string name { get; set; }

		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
		public static bool operator ==(Object a, Object b) => a ? b && ReferenceEquals(a, b) : !b;
		public static bool operator !=(Object a, Object b) => !(a == b);

		public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

		/// <summary>Copies the object with its children and components; references that point into
		/// the original point into the copy.</summary>
		public static T Instantiate<T>(T original, Transform parent) where T : Object {
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = GameObject.Clone(source, map);
			copy.name = source.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component)
					pair.Value.CopyFields(pair.Key, map);
			copy.transform.SetParent(parent, false);
			Engine.Awake(copy);
			return (T)map[original];
		}

		/// <summary>
		/// Copies every instance field not marked NonSerialized, private ones included, and shares
		/// reference values such as lists between the original and the copy; Unity copies only
		/// serialized fields and gives the copy its own serialized lists and arrays.
		/// </summary>
		void CopyFields(Object source, Dictionary<Object, Object> map) {
			for (Type t = GetType(); t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0)
						continue;
					object value = f.GetValue(source);
					if (value is Object o && map.TryGetValue(o, out Object mapped))
						value = mapped;
					f.SetValue(this, value);
				}
		}

		/// <summary>
		/// Takes effect at once: the object tests as null and leaves its parent straight away, and
		/// OnDisable and OnDestroy are not called. Unity delays destruction until the end of the
		/// frame and calls OnDestroy.
		/// </summary>
		public static void Destroy(Object obj) {
			if (obj is GameObject go) {
				go.MarkDestroyed();
				go.transform.SetParent(null, false);
			} else if (obj is Component c) {
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
		}
	}

	public sealed class GameObject : Object {
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] readonly Transform m_transform;

		public GameObject(string name, params Type[] components) {
			this.name = name;
			activeSelf = true;
			m_transform = (Transform)Attach(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
			foreach (Type type in components)
				if (!typeof(Transform).IsAssignableFrom(type))
					Attach((Component)Activator.CreateInstance(type, true));
		}

		public Transform transform => m_transform;
		public GameObject gameObject => this;
		public bool activeSelf { get; private set; }
		public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// Only runs Awake on behaviours not yet awoken; OnEnable and OnDisable, which Unity calls
		/// when the active state changes, are never called.
		/// </summary>
		public void SetActive(bool value) {
			activeSelf = value;
			Engine.Awake(this);
		}

		public T AddComponent<T>() where T : Component => (T)Attach((Component)Activator.CreateInstance(typeof(T), true));

		public T GetComponent<T>() {
			foreach (Component c in components)
				if (c is T found)
					return found;
			return default(T);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options) => Broadcast(methodName, null, false, options);
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => Broadcast(methodName, parameter, true, options);

		void Broadcast(string methodName, object parameter, bool hasParameter, SendMessageOptions options) {
			if (Send(methodName, parameter) == 0 && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		int Send(string methodName, object parameter) {
			int count = 0;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && Engine.Call(c, methodName, parameter))
					count++;
			foreach (Transform child in transform)
				if (child.gameObject.activeSelf)
					count += child.gameObject.Send(methodName, parameter);
			return count;
		}

		Component Attach(Component c) {
			c.m_gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour b) {
				Engine.behaviours.Add(b);
				Engine.Awake(this);
			}
			return c;
		}

		internal static GameObject Clone(GameObject source, Dictionary<Object, Object> map) {
			var go = new GameObject(source.name, source.transform.GetType());
			go.activeSelf = false;
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component c in source.components)
				if (c != source.transform)
					map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
			foreach (Transform child in source.transform)
				Clone(child.gameObject, map).transform.SetParent(go.transform, false);
			go.activeSelf = source.activeSelf;
			return go;
		}

		internal void MarkDestroyed() {
			destroyed = true;
			foreach (Component c in components)
				c.destroyed = true;
			foreach (Transform child in transform)
				child.gameObject.MarkDestroyed();
		}
	}

	public class Component : Object {
		[NonSerialized] internal GameObject m_gameObject;
		public GameObject gameObject => m_gameObject;
		public Transform transform => m_gameObject.transform;
		public override string name { get => m_gameObject.name; set => m_gameObject.name = value; }
		public T GetComponent<T>() => m_gameObject.GetComponent<T>();
		public void BroadcastMessage(string methodName, SendMessageOptions options) => m_gameObject.BroadcastMessage(methodName, options);
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => m_gameObject.BroadcastMessage(methodName, parameter, options);
	}

	public class Behaviour : Component {
		public bool enabled { get; set; } = true;
		public bool isActiveAndEnabled => enabled && !destroyed && gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) {
			var c = new Coroutine { owner = this, routine = routine };
			if (c.Step())
				Engine.coroutines.Add(c);
			return c;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		float resumeAt;

		/// <summary>
		/// Only WaitForSeconds delays. Null, a Coroutine or any other value resumes on the next
		/// step, so a yielded Coroutine is not waited for as Unity does. A coroutine started in
		/// Start or Update is stepped again later in that same frame, where Unity would wait for
		/// the next frame.
		/// </summary>
		internal bool Step() {
			if (Time.time < resumeAt)
				return true;
			if (!routine.MoveNext())
				return false;
			resumeAt = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
			return true;
		}
	}

	public class Transform : Component, IEnumerable {
		[NonSerialized] Transform m_parent;
		[NonSerialized] readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get => m_parent; set => SetParent(value, true); }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		/// <summary>
		/// Keeps only the world position when worldPositionStays is true; unlike Unity, world
		/// rotation and scale are not kept.
		/// </summary>
		public void SetParent(Transform p, bool worldPositionStays) {
			Vector3 world = position;
			m_parent?.children.Remove(this);
			m_parent = p;
			p?.children.Add(this);
			if (worldPositionStays)
				position = world;
			Engine.Awake(gameObject);
		}

		public Vector3 position {
			get => m_parent == null ? localPosition : m_parent.localToWorldMatrix.MultiplyPoint(localPosition);
			set => localPosition = m_parent == null ? value : m_parent.worldToLocalMatrix.MultiplyPoint(value);
		}

		public Quaternion rotation => m_parent == null ? localRotation : m_parent.rotation * localRotation;

		public Matrix4x4 localToWorldMatrix {
			get {
				Matrix4x4 local = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return m_parent == null ? local : m_parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix {
			get {
				Vector3 s = localScale;
				Matrix4x4 inverse = Matrix4x4.Scale(new Vector3(1 / s.x, 1 / s.y, 1 / s.z)) * Matrix4x4.Rotate(Quaternion.Inverse(localRotation)) * Matrix4x4.Translate(-localPosition);
				return m_parent == null ? inverse : inverse * m_parent.worldToLocalMatrix;
			}
		}
	}

	public sealed class RectTransform : Transform {
		public Vector2 sizeDelta { get; set; }

		/// <summary>
		/// Uses the local x and y, while Unity measures from the anchors, so the two agree only
		/// when the anchors sit at the parent's pivot.
		/// </summary>
		public Vector2 anchoredPosition {
			get => localPosition;
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}

		/// <summary>The root's rect is the screen.</summary>
		public Rect rect {
			get {
				Vector2 size = parent is RectTransform ? sizeDelta : new Vector2(Screen.width, Screen.height);
				return new Rect(-size.x / 2, -size.y / 2, size.x, size.y);
			}
		}
	}

	/// <summary>Not part of Unity: the start and the tests run frames and reset the world with it.</summary>
	public static class Engine {
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Runs one frame of the given length: Start, Update, coroutines, tweens, LateUpdate.</summary>
		public static void Frame(float deltaTime) {
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			behaviours.RemoveAll(b => b.destroyed);
			MonoBehaviour[] list = behaviours.ToArray();
			foreach (MonoBehaviour b in list)
				if (!b.started && b.isActiveAndEnabled) {
					b.started = true;
					Call(b, "Start");
				}
			foreach (MonoBehaviour b in list)
				if (b.started && b.isActiveAndEnabled)
					Call(b, "Update");
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.owner.gameObject.activeInHierarchy || !c.Step())
					coroutines.Remove(c);
			DG.Tweening.DOTween.Step(deltaTime);
			foreach (MonoBehaviour b in list)
				if (b.started && b.isActiveAndEnabled)
					Call(b, "LateUpdate");
			Input.EndFrame();
		}

		/// <summary>Forgets every behaviour, coroutine, tween and camera, and sets the clock to zero.</summary>
		public static void Reset() {
			behaviours.Clear();
			coroutines.Clear();
			DG.Tweening.DOTween.active.Clear();
			Camera.all.Clear();
			Time.time = 0;
			Input.EndFrame();
		}

		internal static void Awake(GameObject go) {
			if (!go.activeInHierarchy)
				return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour b && !b.awoken) {
					b.awoken = true;
					Call(b, "Awake");
				}
			foreach (Transform child in go.transform)
				Awake(child.gameObject);
		}

		/// <summary>Calls the named method, whatever its access, without the argument when it takes none.</summary>
		internal static bool Call(object target, string name, object argument = null) {
			var key = (target.GetType(), name);
			if (!methods.TryGetValue(key, out MethodInfo m))
				methods[key] = m = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null)
				return false;
			m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { argument }, null);
			return true;
		}
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public static class Screen {
		/// <summary>
		/// A fixed size; Unity reports the real window or display size.
		/// </summary>
		public static int width => 320;
		public static int height => 568;
	}

	public static class Input {
		static bool s_mouseDown;
		static KeyCode s_key;

		public static Vector3 mousePosition { get; private set; }
		public static bool GetMouseButtonDown(int button) => button == 0 && s_mouseDown;
		public static bool GetKeyDown(KeyCode key) => key == s_key;

		/// <summary>Not part of Unity: the mouse button goes down at a screen position for the next frame.</summary>
		public static void PressMouse(Vector3 position) {
			mousePosition = position;
			s_mouseDown = true;
		}

		/// <summary>Not part of Unity: the key goes down for the next frame.</summary>
		public static void PressKey(KeyCode key) => s_key = key;

		internal static void EndFrame() {
			s_mouseDown = false;
			s_key = KeyCode.None;
		}
	}

	public static class Application {
		static string s_persistentDataPath = Path.Combine(AppContext.BaseDirectory, "save");

		/// <summary>
		/// Always LinuxPlayer, whatever system runs it.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

		/// <summary>The folder for saved files; settable here, and made when asked for.</summary>
		public static string persistentDataPath {
			get { Directory.CreateDirectory(s_persistentDataPath); return s_persistentDataPath; }
			set => s_persistentDataPath = value;
		}
	}

	public static class Debug {
		public static void LogWarning(object message) => Console.Error.WriteLine("warning: " + message);
		public static void LogError(object message) => Console.Error.WriteLine("error: " + message);
		/// <summary>
		/// Does nothing; Unity breaks into an attached native debugger.
		/// </summary>
		public static void DebugBreak() { }
	}

	public class TextAsset : Object {
		public string text { get; internal set; }
	}

	public class Sprite : Object { }

	public class AudioClip : Object { }

	/// <summary>Plays nothing aloud: a sound that plays writes its name on one line.</summary>
	public class AudioSource : Behaviour {
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		/// <summary>
		/// Stays true after Play until Stop, even for a clip that does not loop; Unity clears it
		/// when such a clip ends.
		/// </summary>
		public bool isPlaying { get; private set; }

		public void Play() {
			isPlaying = clip;
			PlayOneShot(clip);
		}

		public void Stop() => isPlaying = false;

		public void PlayOneShot(AudioClip clip) {
			if (clip)
				Console.WriteLine("sound: " + clip.name);
		}
	}

	/// <summary>Reads src/Resources as copied beside the build: a text asset's text, or a blank
	/// placeholder of the asked type that exists only when its file does.</summary>
	public static class Resources {
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path) => Load(path, typeof(Object));

		static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

		/// <summary>An asset is read once; later loads give the same object.</summary>
		static Object Load(string path, Type type) {
			if (!loaded.TryGetValue((path, type), out Object asset) || !asset)
				loaded[(path, type)] = asset = Read(path, type);
			return asset;
		}

		static Object Read(string path, Type type) {
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*") : new string[0];
			if (files.Length == 0)
				return null;
			if (type == typeof(Object))
				type = files[0].EndsWith(".prefab") ? typeof(GameObject) : typeof(TextAsset);
			string name = Path.GetFileName(path);
			Object asset = type == typeof(GameObject) ? new GameObject(name) : (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			if (asset is TextAsset text)
				text.text = File.ReadAllText(files[0]);
			return asset;
		}
	}
}
