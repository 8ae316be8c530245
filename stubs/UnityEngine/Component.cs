// Stand-in for the Unity engine (UnityEngine), which cannot run here: Component and Transform.
// Transforms have no rotation: position = parent.position + parent.lossyScale × localPosition.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		GameObject m_GameObject;

		internal void Attach(GameObject owner)
		{
			m_GameObject = owner;
		}

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }

		public override string name
		{
			get { return m_GameObject.name; }
			set { m_GameObject.name = value; }
		}

		public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return m_GameObject.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() where T : Component { return m_GameObject.GetComponentInParent<T>(); }
	}

	public class Transform : Component, IEnumerable
	{
		Transform m_Parent;
		readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		/// <summary>
		/// With worldPositionStays the world position is kept, else the local one.
		/// </summary>
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == m_Parent)
			{
				return;
			}
			Vector3 world = position;
			bool wasActive = gameObject.activeInHierarchy;
			if (m_Parent != null)
			{
				m_Parent.children.Remove(this);
			}
			m_Parent = newParent;
			if (newParent != null)
			{
				newParent.children.Add(this);
			}
			if (worldPositionStays)
			{
				position = world;
			}
			bool isActive = gameObject.activeInHierarchy;
			if (!wasActive && isActive)
			{
				gameObject.ActivateHierarchy();
			}
			else if (wasActive && !isActive)
			{
				gameObject.DeactivateHierarchy(false);
			}
		}

		public Vector3 lossyScale
		{
			get { return m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return m_Parent == null ? localPosition : m_Parent.position + Vector3.Scale(m_Parent.lossyScale, localPosition); }
			set
			{
				if (m_Parent == null)
				{
					localPosition = value;
					return;
				}
				Vector3 s = m_Parent.lossyScale;
				Vector3 d = value - m_Parent.position;
				localPosition = new Vector3(s.x != 0 ? d.x / s.x : 0, s.y != 0 ? d.y / s.y : 0, s.z != 0 ? d.z / s.z : 0);
			}
		}

		/// <summary>
		/// Rotation is not kept in this stub: the getter always gives the identity and the setter
		/// ignores its value, unlike Unity, whose Transform stores and returns the rotation it is
		/// given.
		/// </summary>
		public Quaternion rotation
		{
			get { return Quaternion.identity; }
			set { }
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}
	}
}
