// Stand-in for the Unity engine: objects, game objects, components, scripts and transforms, with Unity's
// rules for activation, lookup, messages, copying (Instantiate) and destruction.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string m_name = string.Empty;
		internal bool m_destroyed;

		public virtual string name { get { return m_name; } set { m_name = value; } }
		internal virtual bool alive { get { return !m_destroyed; } }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && o.alive; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = !a, bn = !b;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name; }

		/// <summary>Copies a game object (or the object of a component) with its children and components.</summary>
		public static Object Instantiate(Object original) { return Clone.Copy(original, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone.Copy(original, t => { t.position = position; t.rotation = rotation; });
		}
		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj) { if (obj) Engine.destroyQueue.Add(obj); }
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool inScene;
		bool m_active = true;
		/// <summary>
		/// This stub accepts any string, unlike Unity, which throws when the tag is not defined.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			AddComponent<Transform>();
			Engine.Register(this);
		}
		internal GameObject(string name, bool bare) { this.name = name; }

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_active; } }
		public bool activeInHierarchy
		{
			get { return inScene && m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (m_active == value) return;
			bool before = activeInHierarchy;
			m_active = value;
			if (before != activeInHierarchy) Engine.ActivationChanged(this, value);
		}

		/// <summary>
		/// Only an exact name is matched here, unlike Unity, which also takes a path with slashes
		/// through the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.objects)
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(System.Type type)
		{
			Component c = (Component)System.Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour) Serializer.FillDefaults(c);
			if (c is Behaviour && activeInHierarchy && !Engine.loading) Engine.Awaken((Behaviour)c);
			return c;
		}

		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
		public Component GetComponent(System.Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && c.alive) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (c.GetType().Name == type && c.alive) return c;
			return null;
		}
		public T[] GetComponents<T>() where T : class
		{
			List<T> list = new List<T>();
			foreach (Component c in components) if (c is T && c.alive) list.Add(c as T);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>() where T : class
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
		{
			List<T> list = new List<T>();
			foreach (Component c in GetComponentsInChildren(typeof(T), includeInactive)) list.Add(c as T);
			return list.ToArray();
		}
		/// <summary>Depth first, the object itself included; inactive objects only with includeInactive.</summary>
		public Component[] GetComponentsInChildren(System.Type type, bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			Collect(this, type, includeInactive, list);
			return list.ToArray();
		}
		static void Collect(GameObject go, System.Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !go.m_active) return;
			foreach (Component c in go.components)
				if (type.IsInstanceOfType(c) && c.alive) list.Add(c);
			foreach (Transform child in go.transform.children.ToArray()) Collect(child.gameObject, type, includeInactive, list);
		}

		/// <summary>Calls the method on every script of this object, private ones too.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in components.ToArray())
				if (c is Behaviour && c.alive) Engine.Call((Behaviour)c, methodName, value);
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal override bool alive { get { return base.alive && m_gameObject != null && !m_gameObject.m_destroyed; } }
		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

		public T GetComponent<T>() where T : class { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(System.Type type) { return m_gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
		public T[] GetComponents<T>() where T : class { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : class { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(System.Type type, bool includeInactive = false) { return m_gameObject.GetComponentsInChildren(type, includeInactive); }
		public void SendMessage(string methodName, object value = null) { m_gameObject.SendMessage(methodName, value); }

		/// <summary>A copy for Instantiate; components with collections of their own copy them here.</summary>
		internal virtual Component CloneFor(GameObject owner)
		{
			Component c = (Component)MemberwiseClone();
			c.m_gameObject = owner;
			return c;
		}
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;
		internal bool awoken, started, onEnabled;
		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (gameObject.activeInHierarchy && awoken) Engine.SetEnabled(this, value);
			}
		}
		internal override Component CloneFor(GameObject owner)
		{
			Behaviour b = (Behaviour)base.CloneFor(owner);
			b.awoken = b.started = b.onEnabled = false;
			return b;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = Engine.Method(GetType(), methodName);
			// An unknown method name gives null here with no message, unlike Unity, which logs an
			// error that the coroutine couldn't be started.
			return m == null ? null : StartCoroutine((IEnumerator)m.Invoke(this, null));
		}
	}

	public class Transform : Component, IEnumerable
	{
		Vector3 m_localPosition;
		Quaternion m_localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		Transform m_parent;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Vector3 lossyScale { get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); } }
		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.position + m_parent.rotation * Vector3.Scale(m_parent.lossyScale, m_localPosition); }
			set
			{
				if (m_parent == null) { m_localPosition = value; return; }
				Vector3 s = m_parent.lossyScale, p = Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position);
				m_localPosition = new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
			}
		}
		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Transform root { get { return m_parent == null ? this : m_parent.root; } }

		/// <summary>Setting the parent keeps the world position, rotation and scale.</summary>
		public Transform parent
		{
			get { return m_parent; }
			set
			{
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				if (m_parent != null) m_parent.children.Remove(this);
				m_parent = value;
				if (value != null) value.children.Add(this);
				position = p;
				rotation = r;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
			}
		}
		internal void Attach(Transform parent) { m_parent = parent; parent.children.Add(this); }
		internal void Detach() { if (m_parent != null) m_parent.children.Remove(this); m_parent = null; }

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
		/// <summary>A direct child by name.</summary>
		public Transform Find(string name)
		{
			// A name with slashes is compared as a whole here, unlike Unity, which follows it as a
			// path down through the children.
			foreach (Transform t in children) if (t.name == name) return t;
			return null;
		}
		public void LookAt(Transform target) { LookAt(target.position); }
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(dir, Vector3.up);
		}
		/// <summary>The old form: turns about an axis through its own position by an angle in radians.</summary>
		public void RotateAround(Vector3 axis, float angle)
		{
			Vector3 a = axis.normalized * Mathf.Sin(angle / 2f);
			rotation = new Quaternion(a.x, a.y, a.z, Mathf.Cos(angle / 2f)) * rotation;
		}
		internal override Component CloneFor(GameObject owner)
		{
			Transform t = (Transform)base.CloneFor(owner);
			t.m_parent = null;
			t.children = new List<Transform>();
			return t;
		}
	}

	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal float waitUntil;
		internal int frame;
		internal bool done;
	}

	/// <summary>What Unity's serializer does to a script's public fields: none left null, copies deep.</summary>
	static class Serializer
	{
		static bool Serialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(System.NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
		}
		static bool IsSerializableClass(System.Type t)
		{
			return t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(System.SerializableAttribute), false);
		}
		static bool IsList(System.Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		internal static IEnumerable<FieldInfo> Fields(System.Type t)
		{
			for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(f)) yield return f;
		}

		internal static void FillDefaults(object script)
		{
			foreach (FieldInfo f in Fields(script.GetType()))
			{
				if (f.GetValue(script) != null) continue;
				System.Type t = f.FieldType;
				if (t.IsArray) f.SetValue(script, System.Array.CreateInstance(t.GetElementType(), 0));
				else if (t == typeof(string)) f.SetValue(script, string.Empty);
				else if (IsList(t) || t == typeof(GUIStyle) || IsSerializableClass(t)) f.SetValue(script, System.Activator.CreateInstance(t));
			}
		}

		/// <summary>Copies a serialized value; references into the copied hierarchy point at the copies.</summary>
		internal static object Copy(object value, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			Object o = value as Object;
			if (!ReferenceEquals(o, null)) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
			System.Type t = value.GetType();
			if (t.IsArray)
			{
				System.Array src = (System.Array)value, dst = System.Array.CreateInstance(t.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++) dst.SetValue(Copy(src.GetValue(i), map), i);
				return dst;
			}
			if (IsList(t))
			{
				IList dst = (IList)System.Activator.CreateInstance(t);
				foreach (object item in (IList)value) dst.Add(Copy(item, map));
				return dst;
			}
			if (IsSerializableClass(t))
			{
				object dst = System.Activator.CreateInstance(t, true);
				// Only public fields of a nested serializable class are copied here, so a private
				// field marked SerializeField keeps its default in the copy, unlike Unity, which
				// copies it.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
					if (Serialized(f)) f.SetValue(dst, Copy(f.GetValue(value), map));
				return dst;
			}
			return t.IsValueType || t == typeof(string) ? value : null;
		}
	}

	static class Clone
	{
		internal static Object Copy(Object original, System.Action<Transform> place)
		{
			Component comp = original as Component;
			GameObject src = comp != null ? comp.gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<GameObject> copies = new List<GameObject>();
			GameObject root = CopyTree(src, null, map, copies);
			root.name = src.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (!(pair.Key is MonoBehaviour)) continue;
				foreach (FieldInfo f in Serializer.Fields(pair.Key.GetType()))
					f.SetValue(pair.Value, Serializer.Copy(f.GetValue(pair.Key), map));
			}
			if (place == null) place = t => { t.position = src.transform.position; t.rotation = src.transform.rotation; };
			place(root.transform);
			Engine.AddCopies(copies);
			return comp != null ? map[comp] : root;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<GameObject> copies)
		{
			GameObject go = new GameObject(src.name, true);
			go.tag = src.tag;
			if (!src.activeSelf) go.SetActive(false);
			map[src] = go;
			copies.Add(go);
			foreach (Component c in src.components)
			{
				Component copy = c is MonoBehaviour ? (Component)System.Activator.CreateInstance(c.GetType(), true) : c.CloneFor(go);
				copy.m_gameObject = go;
				if (copy is Behaviour && c is MonoBehaviour) ((Behaviour)copy).enabled = ((Behaviour)c).enabled;
				go.components.Add(copy);
				map[c] = copy;
			}
			if (parent != null) go.transform.Attach(parent);
			foreach (Transform child in src.transform.children) CopyTree(child.gameObject, go.transform, map, copies);
			return go;
		}
	}

	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class SerializeField : System.Attribute { }
	/// <summary>
	/// The required type is ignored and AddComponent adds nothing for it, unlike Unity, which also
	/// adds the required component.
	/// </summary>
	public class RequireComponent : System.Attribute { public RequireComponent(System.Type type) { } }
	public class AddComponentMenu : System.Attribute { public AddComponentMenu(string menuName) { } }
	public class ExecuteInEditMode : System.Attribute { }
}
