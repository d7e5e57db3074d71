// Stand-in for the engine's coroutines and yield instructions (Coroutine, WaitForSeconds,
// WaitForSecondsRealtime, WaitForEndOfFrame, WaitUntil, WaitWhile, AsyncOperation and the
// resource and bundle requests), and StandIn.Scheduler that runs them once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal IEnumerator rootRoutine;
		internal object waitingOn;
		internal int waitFrame;
		internal float resumeAt;
		internal bool done;
		internal string methodName;
		internal string invokedName;

		internal bool Runs(IEnumerator e) { return rootRoutine == e; }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float until = -1f;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting {
			get {
				if (until < 0f) until = Time.realtimeSinceStartup + waitTime;
				return Time.realtimeSinceStartup < until;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; } = true;
		public float progress { get { return isDone ? 1f : 0f; } }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
		public Object[] allAssets { get { return asset == null ? new Object[0] : new[] { asset }; } }
	}
}

namespace StandIn
{
	/// <summary>Runs the coroutines of all behaviours, once after Update and once at the frame's end.</summary>
	internal static class Scheduler
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static void Clear() { running.Clear(); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner, rootRoutine = routine, methodName = MethodName(routine) };
			c.stack.Push(routine);
			running.Add(c);
			Advance(c);
			return c;
		}

		static string MethodName(IEnumerator routine)
		{
			// The compiler names an iterator class "<Method>d__N".
			string n = routine.GetType().Name;
			int end = n.IndexOf('>');
			return n.StartsWith("<") && end > 1 ? n.Substring(1, end - 1) : n;
		}

		internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in running.Where(c => c.owner == (object)owner && which(c)).ToList()) {
				c.done = true;
				running.Remove(c);
			}
		}

		internal static void StopAll(MonoBehaviour owner) { Stop(owner, c => true); }

		internal static bool Any(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			return running.Any(c => c.owner == (object)owner && !c.done && which(c));
		}

		/// <summary>Resumes each coroutine whose wait is over; endOfFrame resumes those waiting for the frame's end.</summary>
		internal static void Run(bool endOfFrame)
		{
			foreach (Coroutine c in running.ToList()) {
				if (c.done) continue;
				if (!c.owner || !c.owner.gameObject.activeInHierarchy) {
					c.done = true;
					continue;
				}
				if (Ready(c, endOfFrame)) Advance(c);
			}
			running.RemoveAll(c => c.done);
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.waitingOn;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is Coroutine other) return other.done;
			if (w is CustomYieldInstruction custom) return !custom.keepWaiting;
			if (Engine.FrameCount <= c.waitFrame) return false;
			if (w is WaitForSeconds) return Time.time >= c.resumeAt;
			if (w is AsyncOperation op) return op.isDone;
			return true;
		}

		static void Advance(Coroutine c)
		{
			while (!c.done) {
				IEnumerator top = c.stack.Peek();
				bool moved;
				try {
					moved = top.MoveNext();
				} catch (Exception e) {
					Engine.ReportException(e);
					c.done = true;
					break;
				}
				if (!moved) {
					c.stack.Pop();
					if (c.stack.Count == 0) c.done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) {
					c.stack.Push(nested);
					continue;
				}
				c.waitingOn = y;
				c.waitFrame = Engine.FrameCount;
				if (y is WaitForSeconds ws) c.resumeAt = Time.time + ws.seconds;
				return;
			}
		}
	}
}
