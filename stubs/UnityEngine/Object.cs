// Stand-in for the Unity engine (not the engine's code): Object (identity, destroyed-equals-null,
// Instantiate as a deep copy, Destroy/DestroyImmediate, DontDestroyOnLoad, FindObjectOfType(s)),
// Component, Behaviour, RequireComponent, SendMessageOptions, and the Cloner behind Instantiate.
//
// Instantiate copies a GameObject tree (the root named "<name>(Clone)"): every component with its state;
// for scripts, the fields the engine would serialise (public and not [NonSerialized], or marked
// [SerializeField]; of serialisable types: primitives, enums, strings, engine structs, Object references,
// [Serializable] classes/structs, arrays and List<T> of those — copied deeply, null string/array/list/
// class becoming empty as the engine's serialiser makes them). References to objects inside the copied
// tree point to the copies, references outside are shared. Other fields keep their initializers. Awake
// runs on the copies after the whole tree is copied. Instantiating a Component returns the copy's
// matching component; any other object (Material, Mesh, Texture2D...) is cloned by its own state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public class Object
	{
		static int nextInstanceId;

		readonly int instanceId;
		string objectName = "";
		internal bool destroyed;
		internal bool isAsset;
		internal bool dontDestroyOnLoad;

		public Object()
		{
			instanceId = ++nextInstanceId;
			isAsset = Engine.buildingAssets > 0;
		}

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID() { return instanceId; }

		#region Null semantics
		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}
		public override int GetHashCode() { return instanceId; }
		/// <summary>
		/// Uses the short type name, so a GameObject named Cube prints as "Cube (GameObject)",
		/// while Unity prints the namespace-qualified name, "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		#endregion

		#region Instantiate
		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, new KeyValuePair<Vector3, Quaternion>(position, rotation));
		}

		// Engine-side copy of the object's own state (built-in types override it).
		internal virtual void CopyFrom(Object source, Cloner cloner) { }
		#endregion

		#region Destroy
		public static void Destroy(Object obj) { Engine.QueueDestroy(obj); }

		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
			else target.dontDestroyOnLoad = true;
		}
		#endregion

		#region Find
		// Only live scene objects of active GameObjects (components: enabled or not), as the engine.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = Engine.FindSceneObjects(type);
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}

		public static Object FindObjectOfType(Type type)
		{
			List<Object> found = Engine.FindSceneObjects(type);
			return found.Count > 0 ? found[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		#endregion
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner != null ? owner.transform : null; } }

		public override string name
		{
			get { return owner != null ? owner.name : base.name; }
			set { if (owner != null) owner.name = value; else base.name = value; }
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }

		public void SendMessage(string methodName) { owner.SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName, object value) { owner.SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { owner.SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { owner.SendMessageUpwards(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			// This setter only stores the flag; in Unity, setting enabled on a MonoBehaviour of an
			// active GameObject also runs its OnEnable or OnDisable during the set.
			set { isEnabled = value; }
		}

		internal override void CopyFrom(Object source, Cloner cloner) { isEnabled = ((Behaviour)source).isEnabled; }
	}

	internal sealed class Cloner
	{
		readonly Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
		readonly List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();

		internal static Object Instantiate(Object original, KeyValuePair<Vector3, Quaternion>? placement)
		{
			if (!original) throw new ArgumentException("The thing you want to instantiate is null.");
			Cloner cloner = new Cloner();
			GameObject sourceRoot = original as GameObject;
			if (sourceRoot == null && original is Component) sourceRoot = ((Component)original).gameObject;
			if (sourceRoot == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				copy.CopyFrom(original, cloner);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject root = null;
			Engine.DeferAwake(delegate
			{
				root = cloner.CopyTree(sourceRoot, null);
				foreach (KeyValuePair<Component, Component> pair in cloner.pairs)
				{
					pair.Value.CopyFrom(pair.Key, cloner);
					if (pair.Key is MonoBehaviour) cloner.CopyFields(pair.Key, pair.Value, pair.Key.GetType(), typeof(MonoBehaviour), 0);
				}
				root.name = sourceRoot.name + "(Clone)";
				if (placement.HasValue)
				{
					root.transform.position = placement.Value.Key;
					root.transform.rotation = placement.Value.Value;
				}
			});
			return cloner.map[original];
		}

		GameObject CopyTree(GameObject source, Transform parent)
		{
			GameObject copy = new GameObject(source.name);
			copy.activeSelf = source.activeSelf;
			copy.layer = source.layer;
			copy.transform.SetParentRaw(parent);
			map[source] = copy;
			map[source.transform] = copy.transform;
			pairs.Add(new KeyValuePair<Component, Component>(source.transform, copy.transform));
			foreach (Component c in source.components.ToArray())
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = copy.AddComponentOnly(c.GetType());
				map[c] = cc;
				pairs.Add(new KeyValuePair<Component, Component>(c, cc));
			}
			foreach (Transform child in source.transform.children.ToArray()) CopyTree(child.owner, copy.transform);
			return copy;
		}

		// A reference: the copy when the object is inside the copied tree, else the same object.
		internal Object Map(Object o)
		{
			if (!o) return null;
			Object copy;
			return map.TryGetValue(o, out copy) ? copy : o;
		}

		static bool Serialised(FieldInfo f)
		{
			if (f.IsLiteral || f.IsInitOnly || f.IsStatic) return false;
			if (f.IsPublic) return !f.IsDefined(typeof(NonSerializedAttribute), false);
			foreach (object a in f.GetCustomAttributes(false))
				if (a.GetType().Name == "SerializeField") return true;
			return false;
		}

		static bool SerialisableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsValueType && t.Namespace == "UnityEngine") return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && !IsList(t.GetElementType()) && SerialisableType(t.GetElementType());
			if (IsList(t)) return !t.GetGenericArguments()[0].IsArray && !IsList(t.GetGenericArguments()[0]) && SerialisableType(t.GetGenericArguments()[0]);
			if (t.IsGenericType || t.IsAbstract || t.IsInterface || (t.Namespace != null && t.Namespace.StartsWith("System"))) return false;
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			return Attribute.IsDefined(t, typeof(SerializableAttribute), false);
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		internal void CopyFields(object source, object target, Type type, Type stopAt, int depth)
		{
			for (Type t = type; t != null && t != stopAt && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!Serialised(f) || !SerialisableType(f.FieldType)) continue;
					f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, depth));
				}
			}
		}

		object CopyValue(object value, Type type, int depth)
		{
			if (typeof(Object).IsAssignableFrom(type)) return Map((Object)value);
			if (type == typeof(string)) return value ?? "";
			if (type.IsPrimitive || type.IsEnum) return value;
			if (type.IsValueType)
			{
				if (type.Namespace == "UnityEngine") return value;
				object copy = Activator.CreateInstance(type);
				CopyFields(value, copy, type, null, depth + 1);
				return copy;
			}
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				Array source = (Array)value;
				Array copy = Array.CreateInstance(element, source == null ? 0 : source.Length);
				for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(source.GetValue(i), element, depth + 1), i);
				return copy;
			}
			if (IsList(type))
			{
				Type element = type.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(type);
				if (value != null)
					foreach (object item in (IList)value) copy.Add(CopyValue(item, element, depth + 1));
				return copy;
			}
			// A [Serializable] class: copied inline (the serialiser keeps no shared references or nulls).
			if (depth > 7) return null;
			// The copy takes the runtime type of the held instance, so a subclass instance stays
			// that subclass and keeps its own fields; Unity's serialiser rebuilds such a field as
			// its declared type and drops the subclass's extra fields.
			Type concrete = value != null ? value.GetType() : type;
			object instance = Activator.CreateInstance(concrete, true);
			if (value != null) CopyFields(value, instance, concrete, null, depth + 1);
			return instance;
		}
	}
}
