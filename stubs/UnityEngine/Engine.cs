// Stand-in for the Unity engine: the host loop that the Unity player would run. It builds scenes,
// sends Awake, Start, Update, LateUpdate, OnGUI, mouse and trigger messages, runs coroutines and
// destroys objects. The public members are the host-side controls for the player and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

public static class Engine {
	class Routine {
		public MonoBehaviour owner;
		public IEnumerator body;
		public int frame;
		public double until;
	}

	/// <summary>
	/// Each frame advances time by this fixed step times Time.timeScale, so runs repeat exactly.
	/// Unity measures each frame's real length instead.
	/// </summary>
	public const float FrameTime = 1f / 60;
	public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
	// the object under the pointer, as the host sets it
	public static GameObject pointer;

	static readonly List<GameObject> objects = new List<GameObject>();
	static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
	static readonly List<Routine> routines = new List<Routine>();
	static readonly List<KeyValuePair<double, Object>> doomed = new List<KeyValuePair<double, Object>>();
	static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
	static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
	static List<Component> toAwake;
	static string levelToLoad;
	static GameObject lastPointer, pressedOn;
	internal static readonly bool[] buttonsDown = new bool[3], buttonsUp = new bool[3];
	internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
	internal static int frameCount;
	internal static double time;

	// HOST CONTROLS

	/// <summary>Builds objects as a scene does: Awake comes once all of them exist.</summary>
	public static void Build(Action build) {
		List<Component> outer = toAwake;
		toAwake = new List<Component>();
		build();
		List<Component> built = toAwake;
		toAwake = outer;
		if (outer != null) { outer.AddRange(built); return; }
		foreach (MonoBehaviour b in built.OfType<MonoBehaviour>()) Awake(b);
	}

	/// <summary>Takes an object out of the scene, as a template for Instantiate.</summary>
	public static GameObject Prefab(GameObject template) {
		foreach (Component c in Hierarchy(template).SelectMany(g => g.components)) {
			toAwake?.Remove(c);
			behaviours.Remove(c as MonoBehaviour);
		}
		foreach (GameObject g in Hierarchy(template)) objects.Remove(g);
		return template;
	}

	/// <summary>Loads a scene now, as Application.LoadLevel does at the end of a frame.</summary>
	public static void Load(string level) {
		foreach (GameObject g in objects.Where(g => !g.transform.parent && !g.keep).ToArray()) DestroyNow(g);
		Application.loadedLevelName = level;
		Build(scenes[level]);
	}

	public static void Press(int button) { buttonsDown[button] = true; }
	public static void Release(int button) { buttonsUp[button] = true; }
	public static void PressKey(KeyCode key) { keysDown.Add(key); }

	/// <summary>Runs one frame.</summary>
	public static void Step() {
		frameCount++;
		Time.deltaTime = FrameTime * Time.timeScale;
		time += Time.deltaTime;
		GUI.drawn.Clear();
		foreach (MonoBehaviour b in Live().Where(b => !b.started)) {
			b.started = true;
			Call(b, "Start");
		}
		Triggers();
		Mouse();
		foreach (MonoBehaviour b in Live()) Call(b, "Update");
		foreach (Routine r in routines.ToArray()) {
			// A routine stops here only when its owner is destroyed. Unity also stops it when the
			// owner's GameObject is deactivated.
			if (!r.owner) routines.Remove(r);
			else if (r.frame < frameCount && r.until <= time + 1e-6 && !Advance(r)) routines.Remove(r);
		}
		foreach (MonoBehaviour b in Live()) Call(b, "LateUpdate");
		foreach (MonoBehaviour b in Live()) Call(b, "OnGUI");
		foreach (var d in doomed.Where(d => d.Key <= time + 1e-6).ToArray()) {
			doomed.Remove(d);
			DestroyNow(d.Value);
		}
		if (levelToLoad != null) {
			string level = levelToLoad;
			levelToLoad = null;
			Load(level);
		}
		Array.Clear(buttonsDown, 0, 3);
		Array.Clear(buttonsUp, 0, 3);
		keysDown.Clear();
	}

	/// <summary>Destroys everything and resets time, input and settings, as a new start of the player.</summary>
	public static void Reset() {
		foreach (GameObject g in objects.ToArray()) DestroyNow(g);
		routines.Clear();
		doomed.Clear();
		touching.Clear();
		scenes.Clear();
		levelToLoad = null;
		pointer = lastPointer = pressedOn = null;
		time = 0;
		Time.timeScale = 1;
		PlayerPrefs.Reload();
	}

	// ENGINE SIDE

	internal static void Register(GameObject g) { objects.Add(g); }

	internal static void Added(Component c) {
		MonoBehaviour b = c as MonoBehaviour;
		if (b == null) return;
		behaviours.Add(b);
		if (toAwake != null) toAwake.Add(b);
		else Awake(b);
	}

	static void Awake(MonoBehaviour b) {
		if (!b || b.awoken) return;
		b.awoken = true;
		Call(b, "Awake");
	}

	static MonoBehaviour[] Live() {
		return behaviours.Where(b => b && b.enabled && b.gameObject.activeInHierarchy).ToArray();
	}

	static IEnumerable<GameObject> Hierarchy(GameObject g) {
		return new[] { g }.Concat(g.transform.children.SelectMany(c => Hierarchy(c.gameObject)));
	}

	internal static GameObject Root(Object o) {
		GameObject g = o as GameObject ?? ((Component)o).gameObject;
		return g.transform.parent ? Root(g.transform.parent) : g;
	}

	internal static GameObject Find(string name) {
		return objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
	}

	internal static T FindComponent<T>() where T : Component {
		return objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c);
	}

	internal static void LoadLevel(string level) { levelToLoad = level; }

	// MESSAGES

	internal static MethodInfo Method(Type type, string name) {
		if (!methods.TryGetValue((type, name), out MethodInfo found)) {
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType) {
				found = t.GetMethods(flags).FirstOrDefault(m => m.Name == name && m.GetParameters().Length < 2);
			}
			methods[(type, name)] = found;
		}
		return found;
	}

	/// <summary>Calls a message method by name, as Unity does; false when the behaviour has none.</summary>
	internal static bool Call(MonoBehaviour b, string message, object arg = null) {
		MethodInfo m = Method(b.GetType(), message);
		if (m == null) return false;
		try {
			object result = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
			if (result is IEnumerator routine) StartCoroutine(b, routine);
		}
		catch (TargetInvocationException e) {
			Debug.LogError(e.InnerException);
		}
		return true;
	}

	static void Send(GameObject g, string message, object arg = null) {
		g.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Only the left button drives mouse messages here, and OnMouseDrag and OnMouseUp are never
	/// sent. Unity sends OnMouseUp on release and OnMouseDrag while the button is held.
	/// </summary>
	static void Mouse() {
		GameObject over = pointer && pointer.activeInHierarchy && pointer.GetComponent<Collider>() ? pointer : null;
		if (lastPointer != over) {
			if (lastPointer) Send(lastPointer, "OnMouseExit");
			if (over) Send(over, "OnMouseEnter");
			lastPointer = over;
		}
		if (!over) return;
		Send(over, "OnMouseOver");
		if (buttonsDown[0]) {
			pressedOn = over;
			Send(over, "OnMouseDown");
		}
		if (buttonsUp[0] && pressedOn == over) Send(over, "OnMouseUpAsButton");
	}

	/// <summary>
	/// Overlap is tested once a frame, before Update, as boxes built from position and size alone,
	/// with no rotation, scale or Rigidbody check. Unity tests in its physics step, needs a
	/// Rigidbody on one side and also sends OnTriggerStay.
	/// </summary>
	static void Triggers() {
		Collider[] colliders = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).ToArray();
		foreach (Collider zone in colliders.Where(c => c.isTrigger)) {
			foreach (Collider other in colliders.Where(c => c != zone)) {
				Vector3 d = zone.transform.position - other.transform.position;
				Vector3 reach = (zone.size + other.size) / 2;
				bool inside = Math.Abs(d.x) < reach.x && Math.Abs(d.y) < reach.y && Math.Abs(d.z) < reach.z;
				string message = inside ? "OnTriggerEnter" : "OnTriggerExit";
				if (inside ? touching.Add((zone, other)) : touching.Remove((zone, other))) {
					Send(zone.gameObject, message, other);
					Send(other.gameObject, message, zone);
				}
			}
		}
	}

	// COROUTINES

	internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body) {
		Routine r = new Routine { owner = owner, body = body };
		if (Advance(r)) routines.Add(r);
	}

	static bool Advance(Routine r) {
		try {
			if (!r.body.MoveNext()) return false;
		}
		catch (Exception e) {
			Debug.LogError(e);
			return false;
		}
		// Anything yielded other than WaitForSeconds resumes on the next frame, a nested coroutine
		// included. Unity waits for a yielded coroutine to finish.
		WaitForSeconds wait = r.body.Current as WaitForSeconds;
		r.frame = frameCount;
		r.until = wait != null ? time + wait.seconds : 0;
		return true;
	}

	// DESTRUCTION AND COPIES

	internal static void Destroy(Object o, float delay) {
		if (o) doomed.Add(new KeyValuePair<double, Object>(time + delay, o));
	}

	/// <summary>
	/// No OnDisable or OnDestroy is sent here, unlike Unity.
	/// </summary>
	internal static void DestroyNow(Object o) {
		if (!o) return;
		GameObject g = o as GameObject;
		if (g != null) {
			foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
			foreach (Component c in g.components) {
				c.destroyed = true;
				behaviours.Remove(c as MonoBehaviour);
			}
			if (g.transform.parent) g.transform.parent.children.Remove(g.transform);
			objects.Remove(g);
		}
		else {
			((Component)o).gameObject.components.Remove((Component)o);
			behaviours.Remove(o as MonoBehaviour);
		}
		o.destroyed = true;
	}

	/// <summary>Copies a hierarchy; fields that point into it point at the copies. Awake comes at once.</summary>
	internal static GameObject Instantiate(GameObject original) {
		Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
		List<Component> made = new List<Component>();
		GameObject copy = null;
		Build(() => {
			copy = Copy(original, null, copies, made);
			foreach (Component clone in made) {
				for (Type t = clone.GetType(); t != typeof(Component); t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (f.GetValue(clone) is Object target && copies.TryGetValue(target, out Object mapped)) f.SetValue(clone, mapped);
					}
				}
				Added(clone);
			}
		});
		copy.name = original.name + "(Clone)";
		// The copy is always made active here, whereas Unity's Instantiate keeps the original's
		// active state.
		copy.activeSelf = true;
		return copy;
	}

	static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies, List<Component> made) {
		GameObject g = new GameObject(original.name);
		g.activeSelf = original.activeSelf;
		copies[original] = g;
		copies[original.transform] = g.transform;
		g.transform.parent = parent;
		g.transform.localPosition = original.transform.localPosition;
		g.transform.rotation = original.transform.rotation;
		g.transform.localScale = original.transform.localScale;
		foreach (Component c in original.components.Where(c => !(c is Transform))) {
			// Every field is copied shallowly, so lists and arrays stay shared with the original.
			// Unity copies serialized fields afresh.
			Component clone = (Component)c.MemberwiseCloneOf();
			clone.gameObject = g;
			if (clone is MonoBehaviour b) b.awoken = b.started = false;
			g.components.Add(clone);
			copies[c] = clone;
			made.Add(clone);
		}
		foreach (Transform child in original.transform.children) Copy(child.gameObject, g.transform, copies, made);
		return g;
	}

	static object MemberwiseCloneOf(this Object o) {
		return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
	}
}

}
