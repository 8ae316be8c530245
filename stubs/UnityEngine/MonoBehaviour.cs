// Stand-in for the Unity engine (UnityEngine), which cannot run here: Behaviour, MonoBehaviour and
// coroutines, with Unity's life cycle (Awake, OnEnable, Start, Update, LateUpdate, OnDisable,
// OnDestroy). Scene.StepFrame runs one frame; the host side (UnityHost) calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (value == m_Enabled)
				{
					return;
				}
				m_Enabled = value;
				OnEnabledChanged();
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && !destroyed && gameObject.activeInHierarchy; } }

		internal void SetEnabledSilently(bool value)
		{
			m_Enabled = value;
		}

		internal virtual void OnEnabledChanged()
		{
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awakened;
		internal bool started;
		bool enableCalled;

		protected MonoBehaviour()
		{
			Scene.behaviours.Add(this);
		}

		/// <summary>
		/// Unity serializes public strings and arrays, so they start empty, not null.
		/// </summary>
		internal void InitSerializedFields()
		{
			for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (f.GetValue(this) != null || f.IsInitOnly)
					{
						continue;
					}
					if (f.FieldType == typeof(string))
					{
						f.SetValue(this, "");
					}
					else if (f.FieldType.IsArray)
					{
						f.SetValue(this, Array.CreateInstance(f.FieldType.GetElementType(), 0));
					}
				}
			}
		}

		internal void OnActivated()
		{
			if (!awakened)
			{
				awakened = true;
				Scene.Call(this, "Awake");
			}
			if (enabled && !enableCalled && isActiveAndEnabled)
			{
				enableCalled = true;
				Scene.Call(this, "OnEnable");
			}
		}

		internal void OnDeactivated(bool destroying)
		{
			if (enableCalled)
			{
				enableCalled = false;
				Scene.Call(this, "OnDisable");
			}
			StopAllCoroutines();
		}

		internal override void OnEnabledChanged()
		{
			if (!awakened || destroyed || !gameObject.activeInHierarchy)
			{
				return;
			}
			if (enabled && !enableCalled)
			{
				enableCalled = true;
				Scene.Call(this, "OnEnable");
			}
			else if (!enabled && enableCalled)
			{
				enableCalled = false;
				Scene.Call(this, "OnDisable");
			}
		}

		internal void CallDestroy()
		{
			if (awakened && !destroyed)
			{
				Scene.Call(this, "OnDestroy");
			}
			StopAllCoroutines();
			Scene.behaviours.Remove(this);
		}

		/// <summary>
		/// Runs the routine at once up to its first yield; the frame loop resumes it after that.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(this, routine);
			if (destroyed || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				c.done = true;
				return c;
			}
			Scene.coroutines.Add(c);
			c.Advance();
			return c;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Scene.coroutines)
			{
				if (c.owner == this)
				{
					c.done = true;
				}
			}
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	/// <summary>
	/// Yielded, it holds its coroutine for as long as keepWaiting is true.
	/// </summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		internal bool done;
		object waitFor;
		float resumeTime;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		internal void Advance()
		{
			bool more;
			try
			{
				more = routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				done = true;
				return;
			}
			waitFor = routine.Current;
			WaitForSeconds wait = waitFor as WaitForSeconds;
			if (wait != null)
			{
				resumeTime = Time.time + wait.seconds;
			}
			IEnumerator nested = waitFor as IEnumerator;
			if (nested != null && !(waitFor is CustomYieldInstruction))
			{
				waitFor = owner.StartCoroutine(nested);
			}
		}

		internal bool Ready()
		{
			if (waitFor is WaitForSeconds)
			{
				return Time.time >= resumeTime;
			}
			Coroutine other = waitFor as Coroutine;
			if (other != null)
			{
				return other.done;
			}
			CustomYieldInstruction custom = waitFor as CustomYieldInstruction;
			return custom == null || !custom.keepWaiting;
		}
	}

	/// <summary>
	/// The one scene: every object, behaviour and coroutine, and the frame loop.
	/// </summary>
	internal static class Scene
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + "." + name;
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			}
			methods[key] = found;
			return found;
		}

		internal static void Invoke(MethodInfo m, object target)
		{
			try
			{
				object result = m.Invoke(target, null);
				IEnumerator routine = result as IEnumerator;
				if (routine != null && target is MonoBehaviour)
				{
					((MonoBehaviour)target).StartCoroutine(routine);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		internal static void Call(MonoBehaviour b, string name)
		{
			MethodInfo m = FindMethod(b.GetType(), name);
			if (m != null)
			{
				Invoke(m, b);
			}
		}

		internal static void StepFrame()
		{
			// Time.time grows by the fixed Time.deltaTime on every step, not by the real time the
			// frame took as in Unity.
			Time.time += Time.deltaTime;
			MonoBehaviour[] current = behaviours.ToArray();
			foreach (MonoBehaviour b in current)
			{
				if (b.awakened && !b.started && b.isActiveAndEnabled)
				{
					b.started = true;
					Call(b, "Start");
				}
			}
			foreach (MonoBehaviour b in current)
			{
				if (b.started && b.isActiveAndEnabled)
				{
					Call(b, "Update");
				}
			}
			// A coroutine started during this frame's Start or Update is already in this snapshot,
			// so one that yielded null there resumes again within the same frame; Unity resumes it
			// only on the next frame.
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!c.done && c.Ready())
				{
					c.Advance();
				}
			}
			coroutines.RemoveAll(c => c.done);
			foreach (MonoBehaviour b in current)
			{
				if (b.started && b.isActiveAndEnabled)
				{
					Call(b, "LateUpdate");
				}
			}
			Input.EndFrame();
		}

		internal static void Clear()
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.transform.parent == null)
				{
					Object.Destroy(go);
				}
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
		}
	}
}
