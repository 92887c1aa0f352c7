// Stand-in for the Unity engine (UnityEngine): Object with Unity's null for destroyed objects,
// GameObject, Component, Behaviour, MonoBehaviour and the Transform hierarchy. The player loop that
// sends the messages lives in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		string objectName;
		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object u ? this == u : o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Returns the bare name, whereas Unity's ToString appends the type in brackets, as in
		/// "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name; }

		public static void Destroy(Object o) { if ((object)o != null) Engine.toDestroy.Add(o); }
		public static void DestroyImmediate(Object o) { Engine.DestroyNow(o); }
		/// <summary>
		/// Unity honours this only for root objects and warns otherwise; this stub marks any
		/// object, parented or not.
		/// </summary>
		public static void DontDestroyOnLoad(Object o) { ((o as Component)?.gameObject ?? (GameObject)o).keep = true; }
		public static T FindObjectOfType<T>() where T : Object { return Engine.Live().OfType<T>().FirstOrDefault(); }

		/// <summary>Copies the object's GameObject (not its children) and its components' public fields; Awake runs after the copy.</summary>
		public static Object Instantiate(Object original) {
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject copy = new GameObject(source.name + "(Clone)");
			copy.active = false;
			copy.transform.position = source.transform.position;
			copy.transform.rotation = source.transform.rotation;
			foreach (Component c in source.components.Where(c => !(c is Transform))) {
				Component added = copy.AddComponent(c.GetType());
				foreach (var f in c.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)) f.SetValue(added, f.GetValue(c));
			}
			copy.SetActive(source.activeSelf);
			return original is GameObject ? copy : copy.GetComponent(original.GetType());
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, keep;
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject(string name = "GameObject", params Type[] components) {
			this.name = name;
			Engine.objects.Add(this);
			AddComponent(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
			foreach (Type t in components.Where(t => t != typeof(RectTransform))) AddComponent(t);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value) {
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) Engine.Activation(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			if (transform == null) transform = (Transform)c;
			components.Add(c);
			Engine.Added(c);
			return c;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			if (!includeInactive && !activeInHierarchy) return new T[0];
			return GetComponents<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
		}
		public T GetComponentInParent<T>() {
			for (Transform t = transform; t != null; t = t.parent) {
				T found = t.gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		/// <summary>
		/// Matches the name only, so a path such as "Parent/Child", which Unity's Find walks
		/// through the hierarchy, finds nothing here unless an object has that exact name.
		/// </summary>
		public static GameObject Find(string name) {
			return Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		/// <summary>
		/// A tag that no object carries gives null here, while Unity throws a UnityException when
		/// the tag is not defined in the tag manager.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) {
			return Engine.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		}
	}

	public class Component : Object {
		internal bool awoken;
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component {
		internal bool isEnabled = true;
		public bool enabled { get { return isEnabled; } set { Engine.Enable(this, value); } }
	}

	public class Coroutine { }

	public class MonoBehaviour : Behaviour {
		internal bool started;
		public Coroutine StartCoroutine(IEnumerator routine) {
			Engine.StartRoutine(this, routine);
			return new Coroutine();
		}
	}

	public class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>World position and rotation follow the parent; scale is kept but not applied to children's positions.</summary>
	public class Transform : Component {
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return parentTransform; } set { SetParent(value); } }
		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
			set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
		}
		public Quaternion rotation {
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
		}
		public Vector3 lossyScale { get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public void SetParent(Transform p) {
			Vector3 pos = position;
			Quaternion rot = rotation;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = p;
			if (p != null) p.children.Add(this);
			position = pos;
			rotation = rot;
		}

		public void LookAt(Transform target) { rotation = Quaternion.LookRotation(target.position - position); }
		public void Rotate(Vector3 axis, float angle) { rotation = rotation * Quaternion.AngleAxis(angle, axis); }
	}

	public class RectTransform : Transform {
		public Vector2 anchorMin, anchorMax, sizeDelta, anchoredPosition;
	}

	public class ScriptableObject : Object {
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }
}
