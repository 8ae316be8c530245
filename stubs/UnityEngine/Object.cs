// Stand-in for the Unity engine (UnityEngine), which cannot run here: Object, with Unity's null
// test for destroyed objects, Instantiate, Destroy and DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = "";

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value ?? ""; }
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = ReferenceEquals(x, null) || x.destroyed;
			bool yNull = ReferenceEquals(y, null) || y.destroyed;
			if (xNull || yNull)
			{
				return xNull && yNull;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return exists != null;
		}

		public override bool Equals(object other)
		{
			return other is Object && this == (Object)other;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		public static void DontDestroyOnLoad(Object target)
		{
			// There is a single scene and it is never unloaded.
		}

		/// <summary>
		/// Destroys at once: a GameObject with its children and components, or one component.
		/// </summary>
		public static void Destroy(Object obj)
		{
			// Unity delays destruction until the end of the current frame; this stub destroys at
			// once, so the object already compares equal to null right after the call.
			if (obj == null)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null)
			{
				go.DestroyHierarchy();
				return;
			}
			Component c = obj as Component;
			if (c != null && !(c is Transform))
			{
				c.gameObject.DestroyComponent(c);
				return;
			}
			obj.destroyed = true;
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			// The rotation argument is ignored here, while Unity gives the clone that rotation.
			return (T)CloneObject(original, position);
		}

		static Object CloneObject(Object original, Vector3 position)
		{
			GameObject source = original as GameObject;
			Component sourceComponent = original as Component;
			if (sourceComponent != null)
			{
				source = sourceComponent.gameObject;
			}
			if (source == null)
			{
				// Unity also instantiates other Objects, such as a Material or a ScriptableObject;
				// this stub throws for anything but a GameObject or a Component.
				throw new ArgumentException("Instantiate takes a GameObject or a Component");
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = CloneHierarchy(source, map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				Component from = pair.Key as Component;
				if (from != null && !(from is Transform))
				{
					CopyFields(from, (Component)pair.Value, map);
				}
			}
			clone.transform.position = position;
			if (clone.activeSelf)
			{
				clone.ActivateHierarchy();
			}
			return sourceComponent != null ? map[sourceComponent] : clone;
		}

		static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject clone = new GameObject(source.name, false);
			map[source] = clone;
			map[source.transform] = clone.transform;
			clone.transform.localPosition = source.transform.localPosition;
			clone.transform.localScale = source.transform.localScale;
			foreach (Component c in source.ComponentList())
			{
				if (!(c is Transform))
				{
					map[c] = clone.AttachComponent(c.GetType());
				}
			}
			foreach (Transform child in source.transform)
			{
				GameObject childClone = CloneHierarchy(child.gameObject, map);
				childClone.transform.SetParent(clone.transform, false);
			}
			// Set last: nothing in the clone wakes before its fields are copied.
			clone.SetActiveSilently(source.activeSelf);
			return clone;
		}

		/// <summary>
		/// Engine components copy their whole state; scripts copy what Unity serializes (public or
		/// [SerializeField] fields of serializable types), and keep their initializers otherwise.
		/// References into the cloned hierarchy are pointed at the clones.
		/// </summary>
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			bool engineType = from.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
					{
						continue;
					}
					if (!engineType && (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !IsSerializable(f.FieldType)))
					{
						continue;
					}
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
			if (from is Behaviour)
			{
				((Behaviour)to).SetEnabledSilently(((Behaviour)from).enabled);
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			Object obj = value as Object;
			if (obj != null)
			{
				Object mapped;
				if (map.TryGetValue(obj, out mapped))
				{
					return mapped;
				}
				Material material = obj as Material;
				return material != null ? new Material(material) : obj;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), map), i);
				}
				return copy;
			}
			IList list = value as IList;
			if (list != null)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
				{
					copy.Add(CopyValue(item, map));
				}
				return copy;
			}
			return value;
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsValueType && t.Namespace == "UnityEngine")
			{
				return true;
			}
			if (t.IsArray)
			{
				return IsSerializable(t.GetElementType());
			}
			// A class or struct marked [Serializable] gives false here, while Unity serializes its
			// fields, so such script fields keep their initializers in the clone.
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0;
		public Type m_Type1;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}

		public RequireComponent(Type requiredComponent, Type requiredComponent2)
		{
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver,
	}
}
