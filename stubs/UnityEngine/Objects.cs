// Stand-in for the Unity engine: objects, game objects, components and the transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

public class Object {
	internal bool destroyed;
	string objectName;
	public virtual string name { get { return objectName; } set { objectName = value; } }

	// a destroyed object equals null, as in Unity
	public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
	public static bool operator ==(Object a, Object b) { return (!a || !b) ? (!a && !b) : ReferenceEquals(a, b); }
	public static bool operator !=(Object a, Object b) { return !(a == b); }
	public override bool Equals(object o) { return base.Equals(o); }
	public override int GetHashCode() { return base.GetHashCode(); }
	public override string ToString() { return name; }

	public static void Destroy(Object o) { Engine.Destroy(o, 0); }
	public static void Destroy(Object o, float t) { Engine.Destroy(o, t); }
	public static void DestroyImmediate(Object o) { Engine.DestroyNow(o); }
	/// <summary>
	/// Only a GameObject can be cloned here, since any other Object fails the cast, unlike Unity,
	/// where Instantiate copies any Object.
	/// </summary>
	public static Object Instantiate(Object original) { return Engine.Instantiate((GameObject)original); }
	public static void DontDestroyOnLoad(Object o) { Engine.Root(o).keep = true; }
}

public sealed class GameObject : Object {
	internal readonly List<Component> components = new List<Component>();
	internal bool activeSelf = true, keep;
	public Transform transform { get; private set; }

	public GameObject(string name) {
		this.name = name;
		Engine.Register(this);
		transform = AddComponent<Transform>();
	}

	public Renderer renderer { get { return GetComponent<Renderer>(); } }
	public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
	public void SetActive(bool value) { activeSelf = value; }

	public T AddComponent<T>() where T : Component {
		T c = (T)Activator.CreateInstance(typeof(T), true);
		c.gameObject = this;
		components.Add(c);
		Engine.Added(c);
		return c;
	}

	public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(c => c); }
	public Component GetComponent(string type) { return components.FirstOrDefault(c => c && c.GetType().Name == type); }

	public T GetComponentInChildren<T>() where T : Component {
		T own = GetComponent<T>();
		if (own) return own;
		foreach (Transform child in transform.children) {
			T found = child.gameObject.GetComponentInChildren<T>();
			if (found) return found;
		}
		return null;
	}

	public static GameObject Find(string name) { return Engine.Find(name); }

	public void SendMessage(string message, object arg = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
		bool received = false;
		foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray()) {
			if (b) received |= Engine.Call(b, message, arg);
		}
		if (!received && options == SendMessageOptions.RequireReceiver) {
			Debug.LogError("SendMessage " + message + " has no receiver!");
		}
	}
	public void SendMessage(string message, SendMessageOptions options) { SendMessage(message, null, options); }
}

public class Component : Object {
	public GameObject gameObject { get; internal set; }
	public Transform transform { get { return gameObject.transform; } }
	public Renderer renderer { get { return gameObject.renderer; } }
	public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
	public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
	public void SendMessage(string message, object arg = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessage(message, arg, options); }
	public void SendMessage(string message, SendMessageOptions options) { gameObject.SendMessage(message, null, options); }
}

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

public class Transform : Component {
	Transform parentTransform;
	internal readonly List<Transform> children = new List<Transform>();
	public Vector3 localPosition;
	public Quaternion rotation = Quaternion.identity;
	public Vector3 localScale = Vector3.one;

	/// <summary>
	/// localRotation and rotation are one field here, unlike Unity, where rotation is in world
	/// space and combines the parent rotations.
	/// </summary>
	public Quaternion localRotation { get { return rotation; } set { rotation = value; } }

	/// <summary>
	/// World position here is only the parent's position plus localPosition, ignoring the parent's
	/// rotation and scale, which Unity applies.
	/// </summary>
	public Vector3 position {
		get { return parentTransform ? parentTransform.position + localPosition : localPosition; }
		set { localPosition = parentTransform ? value - parentTransform.position : value; }
	}

	// setting the parent keeps the world position
	public Transform parent {
		get { return parentTransform; }
		set {
			Vector3 world = position;
			if (parentTransform) parentTransform.children.Remove(this);
			parentTransform = value;
			if (value) value.children.Add(this);
			position = world;
		}
	}

	/// <summary>
	/// Only a direct child with exactly this name matches, unlike Unity, which also follows a
	/// slash-separated path.
	/// </summary>
	public Transform FindChild(string name) { return children.FirstOrDefault(c => c.name == name); }
}

public class Behaviour : Component {
	public bool enabled = true;
}

public class MonoBehaviour : Behaviour {
	internal bool awoken, started;

	public void StartCoroutine(IEnumerator routine) { Engine.StartCoroutine(this, routine); }

	public void StartCoroutine(string methodName, object arg) {
		Engine.StartCoroutine(this, (IEnumerator)Engine.Method(GetType(), methodName).Invoke(this, new[] { arg }));
	}
}

}
