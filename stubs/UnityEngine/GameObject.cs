// Stand-in for the Unity engine (not the engine's code): GameObject — its components, active state
// (own flag and in the hierarchy), layer, Find by name, GetComponent(s)[InChildren], AddComponent
// (used by the host and tests to build objects; it adds what [RequireComponent] names first, and runs
// Awake at once when the object is active, else when it becomes active), SendMessage/
// SendMessageUpwards/BroadcastMessage (to every behaviour of an active object, enabled or not).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform cachedTransform;
		internal bool activeSelf = true;
		int layerIndex;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			Engine.Register(this);
			cachedTransform = (Transform)AddComponentOnly(typeof(Transform));
		}

		public Transform transform { get { return cachedTransform; } }

		public int layer
		{
			get { return layerIndex; }
			set { layerIndex = value; }
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		#region Active state
		// The legacy property: reads as active in the hierarchy, writes as SetActive.
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		internal bool activeInHierarchy
		{
			get
			{
				for (Transform t = cachedTransform; t != null; t = t.parentTransform)
					if (!t.owner.activeSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelf == value) return;
			activeSelf = value;
			Engine.ActiveChanged(this);
		}
		#endregion

		#region Components
		// The components its [RequireComponent] attributes name are added first when missing.
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (r.m_Type0 != null && !r.m_Type0.IsAbstract && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			return AddComponentOnly(componentType);
		}

		internal Component AddComponentOnly(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.owner = this;
			c.isAsset = isAsset;
			components.Add(c);
			Engine.Register(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			for (int i = 0; i < components.Count; i++)
				if (!components[i].destroyed && type.IsInstanceOfType(components[i])) return components[i];
			return null;
		}

		public T GetComponent<T>()
		{
			Component c = GetComponent(typeof(T));
			return c == null ? default(T) : (T)(object)c;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			for (int i = 0; i < components.Count; i++)
				if (!components[i].destroyed && components[i] is T) found.Add((T)(object)components[i]);
			return found.ToArray();
		}

		// Depth first, this object first; only active objects, as the engine.
		public Component GetComponentInChildren(Type type)
		{
			if (!activeInHierarchy) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			for (int i = 0; i < cachedTransform.children.Count; i++)
			{
				c = cachedTransform.children[i].owner.GetComponentInChildren(type);
				if (c != null) return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			Component c = GetComponentInChildren(typeof(T));
			return c == null ? default(T) : (T)(object)c;
		}
		#endregion

		#region Find
		// The first active scene object with that name; a path "a/b" goes down from a root named a.
		public static GameObject Find(string name) { return Engine.FindGameObject(name); }
		#endregion

		#region Messages
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Messages.NoReceiver(this, methodName);
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = cachedTransform; t != null; t = t.parentTransform)
				received |= Messages.Send(t.owner, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver) Messages.NoReceiver(this, methodName);
		}

		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.Broadcast(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Messages.NoReceiver(this, methodName);
		}
		#endregion
	}
}
