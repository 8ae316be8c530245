// Stand-in for the Unity engine (UnityEngine), which cannot run here: GameObject, with activation,
// components and SendMessage as Unity does them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		readonly List<Component> components = new List<Component>();
		bool m_ActiveSelf = true;
		readonly Transform m_Transform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		internal GameObject(string name, bool active)
		{
			this.name = name;
			m_ActiveSelf = active;
			m_Transform = new Transform();
			m_Transform.Attach(this);
			components.Add(m_Transform);
			Scene.objects.Add(this);
		}

		public Transform transform { get { return m_Transform; } }
		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !m_ActiveSelf) return false;
				Transform parent = m_Transform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (value == m_ActiveSelf || destroyed)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			m_ActiveSelf = value;
			if (!wasActive && activeInHierarchy)
			{
				ActivateHierarchy();
			}
			else if (wasActive && !activeInHierarchy)
			{
				DeactivateHierarchy(false);
			}
		}

		internal void SetActiveSilently(bool value)
		{
			m_ActiveSelf = value;
		}

		internal List<Component> ComponentList()
		{
			return components;
		}

		/// <summary>
		/// Awake (once) and OnEnable for every behaviour under this object that is now active.
		/// </summary>
		internal void ActivateHierarchy()
		{
			if (!activeInHierarchy)
			{
				return;
			}
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.destroyed)
				{
					b.OnActivated();
				}
			}
			foreach (Transform child in transform)
			{
				child.gameObject.ActivateHierarchy();
			}
		}

		internal void DeactivateHierarchy(bool destroying)
		{
			foreach (Transform child in transform)
			{
				if (child.gameObject.m_ActiveSelf)
				{
					child.gameObject.DeactivateHierarchy(destroying);
				}
			}
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.destroyed)
				{
					b.OnDeactivated(destroying);
				}
			}
		}

		internal void DestroyHierarchy()
		{
			if (destroyed)
			{
				return;
			}
			if (activeInHierarchy)
			{
				DeactivateHierarchy(true);
			}
			MarkDestroyed();
			transform.SetParent(null, true);
		}

		void MarkDestroyed()
		{
			foreach (Transform child in transform)
			{
				child.gameObject.MarkDestroyed();
			}
			foreach (Component c in components)
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null)
				{
					b.CallDestroy();
				}
				c.destroyed = true;
			}
			destroyed = true;
			Scene.objects.Remove(this);
		}

		internal void DestroyComponent(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && activeInHierarchy)
			{
				b.OnDeactivated(true);
			}
			if (b != null)
			{
				b.CallDestroy();
			}
			c.destroyed = true;
			components.Remove(c);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>
		/// Adds required components first; a new behaviour wakes at once when the object is active.
		/// </summary>
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				AddRequired(req.m_Type0);
				AddRequired(req.m_Type1);
			}
			if (componentType == typeof(TextMesh))
			{
				AddRequired(typeof(MeshRenderer));
			}
			Component c = AttachComponent(componentType);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				b.InitSerializedFields();
				if (activeInHierarchy)
				{
					b.OnActivated();
				}
			}
			return c;
		}

		void AddRequired(Type t)
		{
			if (t != null && GetComponent(t) == null)
			{
				AddComponent(t);
			}
		}

		internal Component AttachComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.Attach(this);
			components.Add(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
			{
				if (c is T && !c.destroyed)
				{
					found.Add((T)c);
				}
			}
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<Component> found = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, found);
			return found.ConvertAll(c => (T)c).ToArray();
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(type, false, found);
			return found.ToArray();
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
				{
					found.Add(c);
				}
			}
			foreach (Transform child in transform)
			{
				child.gameObject.CollectInChildren(type, includeInactive, found);
			}
		}

		/// <summary>
		/// This stub searches every parent whether active or not, while Unity's
		/// GetComponentInParent without includeInactive skips components on inactive objects.
		/// </summary>
		public T GetComponentInParent<T>() where T : Component
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		/// <summary>
		/// Calls the named method, public or not, on every MonoBehaviour of an active object.
		/// </summary>
		public void SendMessage(string methodName, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
			{
				foreach (Component c in components.ToArray())
				{
					MethodInfo m = Scene.FindMethod(c.GetType(), methodName);
					if (c is MonoBehaviour && m != null && !c.destroyed)
					{
						received = true;
						Scene.Invoke(m, c);
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}
	}
}
