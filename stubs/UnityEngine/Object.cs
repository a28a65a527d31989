// Stand-in for the Unity engine (the host program, which is not here): the object tree and its
// components. Only what the game's scripts and the other stand-ins call; no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName;
		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		// A destroyed object compares equal to null and is false, as in Unity.
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name; }

		public static Object Instantiate(Object original)
		{
			if (original is GameObject) return GameObject.Clone((GameObject)original, null);
			// A component is copied alone, still pointing at the original's gameObject, where
			// Unity copies its whole object tree and returns the copied component.
			var copy = (Object)original.MemberwiseClone();
			copy.name = original.name + "(Clone)";
			return copy;
		}

		// Destroy takes effect at the end of the frame.
		public static void Destroy(Object o) { if (o) Player.toDestroy.Add(o); }
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o is Component ? ((Component)o).gameObject : o as GameObject;
			// Marks the root of the tree, where Unity acts only on root objects and warns for a
			// child.
			go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Player.ActiveObjects()) {
				if (type.IsInstanceOfType(go)) return go;
				foreach (Component c in go.components) if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool keepOnLoad;
		internal bool isPrefab;
		/// <summary>
		/// Any string is taken, where Unity throws for a tag that is not defined.
		/// </summary>
		public string tag = "Untagged";
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			isPrefab = Player.buildingPrefab;
			if (!isPrefab) Player.roots.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null ? !isPrefab : transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy && !Player.building) Player.Activate(this, !was);
		}

		void Attach(Component c) { c.gameObject = this; components.Add(c); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			Attach(c);
			if (activeInHierarchy && !Player.building) Player.Wake(c);
			return c;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Player.ActiveObjects()) {
				if (name.Contains("/") ? go.transform.Path().EndsWith("/" + name) : go.name == name) return go;
			}
			return null;
		}
		/// <summary>
		/// An unknown tag gives an empty array, where Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Player.ActiveObjects().Where(go => go.tag == tag).ToArray(); }

		// A copy of the tree under original, with references inside the tree pointed at the copies.
		internal static GameObject Clone(GameObject original, Transform parent)
		{
			var map = new Dictionary<object, object>();
			bool wasBuilding = Player.building;
			Player.building = true;
			GameObject copy = Copy(original, parent, map);
			copy.name = original.name + "(Clone)";
			// Only fields that hold a copied object directly are redirected, unlike Unity, which
			// also redirects references inside lists and arrays.
			foreach (var pair in map) {
				if (!(pair.Value is Component)) continue;
				for (Type t = pair.Value.GetType(); t != typeof(Component); t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						object v = f.GetValue(pair.Value);
						if (v != null && map.ContainsKey(v)) f.SetValue(pair.Value, map[v]);
					}
				}
			}
			Player.building = wasBuilding;
			if (copy.activeInHierarchy && !Player.building) Player.Activate(copy, true);
			return copy;
		}

		static GameObject Copy(GameObject original, Transform parent, Dictionary<object, object> map)
		{
			var copy = new GameObject(original.name);
			map[original] = copy;
			copy.tag = original.tag;
			copy.active = original.active;
			copy.transform.SetParent(parent);
			Transform o = original.transform;
			copy.transform.localPosition = o.localPosition;
			copy.transform.localRotation = o.localRotation;
			copy.transform.localScale = o.localScale;
			map[o] = copy.transform;
			foreach (Component c in original.components) {
				if (c is Transform) continue;
				// Every field is copied shallowly, private and non-serialized ones too, so a list
				// field is the same list as the original's; Unity copies only serialized fields,
				// and lists as new lists.
				var n = (Component)c.MemberwiseCopy();
				n.gameObject = copy;
				copy.components.Add(n);
				if (n is MonoBehaviour) ((MonoBehaviour)n).ResetState();
				map[c] = n;
			}
			foreach (Transform child in o) Copy(child.gameObject, copy.transform, map);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		internal object MemberwiseCopy() { return MemberwiseClone(); }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set {
				if (isEnabled == value) return;
				isEnabled = value;
				if (this is MonoBehaviour && gameObject.activeInHierarchy) Player.Send((MonoBehaviour)this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return parentTransform; } set { SetParent(value); } }
		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public void SetParent(Transform newParent)
		{
			// Local position, rotation and scale are kept, so the world pose changes; Unity's
			// SetParent(p) and parent setter keep the world pose.
			if (parentTransform != null) parentTransform.children.Remove(this);
			else Player.roots.Remove(gameObject);
			parentTransform = newParent;
			if (newParent != null) newParent.children.Add(this);
			else if (!gameObject.isPrefab) Player.roots.Add(gameObject);
		}

		public Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }
		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 position
		{
			// Read-only here; Unity's position can be set.
			get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition); }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
		public void Rotate(float x, float y, float z) { localRotation = localRotation * Quaternion.Euler(x, y, z); }

		// A child by name, or by a path of names split by '/'; inactive children count too.
		public Transform FindChild(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/')) {
				t = t.children.FirstOrDefault(c => c.gameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}

		internal string Path() { return parentTransform == null ? "/" + gameObject.name : parentTransform.Path() + "/" + gameObject.name; }
	}
}
