// Stand-in for the Unity engine (not the engine's code): MonoBehaviour (coroutines, print), the yield
// instructions (WaitForSeconds, Coroutine), Animation/AnimationState (play state advancing with game
// time), and the lookup of message methods by name (Awake, Update, SendMessage targets...).
//
// A coroutine runs at once up to its first yield, then once a frame after the Updates: `yield return
// null` (or any other value) waits one frame, `new WaitForSeconds(t)` t seconds of Time.time, a Coroutine
// until it ends, an IEnumerator runs inside (it is waited for), an AsyncOperation until it is done.
// Coroutines stop when their behaviour is destroyed or its object deactivated (not when it is disabled).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// A running coroutine: a stack of iterators (a yielded IEnumerator runs inside its parent).
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool finished;
		internal double resumeTime = -1;
		internal Coroutine waitingFor;
		internal AsyncOperation waitingForLoad;
		internal int lastStepFrame = -1;

		internal bool Ready()
		{
			if (waitingFor != null) return waitingFor.finished;
			if (waitingForLoad != null) return waitingForLoad.isDone;
			if (resumeTime >= 0) return Time.timeD + 1E-05 >= resumeTime;
			return true;
		}

		// Runs until the next yield that waits.
		internal void Advance()
		{
			lastStepFrame = Time.frameCount;
			waitingFor = null;
			waitingForLoad = null;
			resumeTime = -1;
			while (!finished)
			{
				IEnumerator top = stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Engine.Report(e);
					finished = true;
					return;
				}
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0) finished = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator)
				{
					stack.Push((IEnumerator)y);
					continue;
				}
				if (y is WaitForSeconds)
				{
					resumeTime = Time.timeD + ((WaitForSeconds)y).seconds;
					return;
				}
				if (y is AsyncOperation && !((AsyncOperation)y).isDone)
				{
					waitingForLoad = (AsyncOperation)y;
					return;
				}
				if (y is Coroutine)
				{
					if (((Coroutine)y).finished) continue;
					waitingFor = (Coroutine)y;
					return;
				}
				return;
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public static void print(object message) { Debug.Log(message); }

		#region Coroutines
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.Find(GetType(), methodName, value);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new object[] { value } : new object[0]);
			return Engine.StartCoroutine(this, routine, methodName);
		}

		// Stops the coroutines started by this name (as the engine, not those started from an IEnumerator).
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }
		#endregion
	}

	public sealed class AnimationState
	{
		internal bool playing;
		float stateTime;
		float stateSpeed = 1f;
		float stateLength = 1f;

		public float speed
		{
			get { return stateSpeed; }
			set { stateSpeed = value; }
		}

		public float time
		{
			get { return stateTime; }
			set { stateTime = value; }
		}

		// Length of the clip in seconds (no clip data here: 1 second unless a host sets it).
		public float length
		{
			get { return stateLength; }
			set { stateLength = value; }
		}

		internal void Advance(float dt)
		{
			if (!playing) return;
			stateTime += dt * stateSpeed;
			if (stateSpeed >= 0 ? stateTime > stateLength : stateTime < 0)
			{
				playing = false;
				stateTime = 0;
			}
		}

		internal AnimationState Copy()
		{
			AnimationState s = new AnimationState();
			s.playing = playing;
			s.stateTime = stateTime;
			s.stateSpeed = stateSpeed;
			s.stateLength = stateLength;
			return s;
		}
	}

	public sealed class Animation : Behaviour
	{
		internal readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s))
				{
					s = new AnimationState();
					states[name] = s;
				}
				return s;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in states.Values)
					if (s.playing) return true;
				return false;
			}
		}

		// Plays the named state and stops the others; a stopped state starts from its beginning.
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			foreach (AnimationState s in states.Values)
				if (s != state) s.playing = false;
			if (!state.playing) state.time = state.speed < 0 ? state.length : 0;
			state.playing = true;
			return true;
		}

		internal void Advance(float dt)
		{
			foreach (AnimationState s in states.Values) s.Advance(dt);
		}

		internal override void CopyFrom(Object source, Cloner cloner)
		{
			base.CopyFrom(source, cloner);
			foreach (KeyValuePair<string, AnimationState> pair in ((Animation)source).states) states[pair.Key] = pair.Value.Copy();
		}
	}

	// Finds message methods by name: public or private, most-derived type first, 0 or 1 parameter
	// (among overloads declared on the same type: the one that takes the value, else the one without).
	internal static class Messages
	{
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		static MethodInfo[] Candidates(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!cache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo[]>();
				cache[type] = byName;
			}
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && list.Count == 0; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) list.Add(m);
			}
			found = list.ToArray();
			byName[name] = found;
			return found;
		}

		internal static MethodInfo Find(Type type, string name) { return Find(type, name, null); }

		internal static MethodInfo Find(Type type, string name, object value)
		{
			MethodInfo[] candidates = Candidates(type, name);
			if (candidates.Length <= 1) return candidates.Length == 1 ? candidates[0] : null;
			MethodInfo without = null, with = null;
			foreach (MethodInfo m in candidates)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) without = without ?? m;
				else if (value != null && ps[0].ParameterType.IsInstanceOfType(value)) return m;
				else with = with ?? m;
			}
			return without ?? with;
		}

		// Calls the method if the behaviour declares it; a returned IEnumerator runs as a coroutine.
		// Exceptions are reported as the engine's console does. Returns whether there was a receiver.
		internal static bool Call(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = Find(mb.GetType(), name, value);
			if (m == null) return false;
			object[] args;
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 0) args = new object[0];
			else if (value == null && ps[0].ParameterType.IsValueType) args = new object[] { Activator.CreateInstance(ps[0].ParameterType) };
			else args = new object[] { value };
			object result;
			try
			{
				result = m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Engine.Report(e.InnerException ?? e);
				return true;
			}
			catch (Exception e)
			{
				Engine.Report(e);
				return true;
			}
			if (result is IEnumerator) Engine.StartCoroutine(mb, (IEnumerator)result, null);
			return true;
		}

		// To every behaviour of an active object (enabled or not), as the engine.
		internal static bool Send(GameObject go, string name, object value)
		{
			if (go.destroyed || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) received |= Call((MonoBehaviour)c, name, value);
			return received;
		}

		internal static bool Broadcast(GameObject go, string name, object value)
		{
			bool received = Send(go, name, value);
			foreach (Transform child in go.transform.children.ToArray()) received |= Broadcast(child.owner, name, value);
			return received;
		}

		internal static void NoReceiver(GameObject go, string name)
		{
			Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")");
		}
	}
}
