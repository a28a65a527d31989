// Stand-in for the Unity engine: scripts, coroutines and invokes, run by the player loop in Player.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awake, started;

		internal void ResetState() { awake = false; started = false; }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine { owner = this };
			c.stack.Push(routine);
			Player.routines.Add(c);
			// On an inactive object the routine ends at once without running, where Unity logs an
			// error and does not start it.
			c.Step();
			return c;
		}

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Player.invokes.Add(new Player.Invocation { owner = this, method = methodName, at = Time.time + time, rate = repeatRate });
		}
		public void CancelInvoke() { Player.invokes.RemoveAll(i => i.owner == this); }
		public void CancelInvoke(string methodName) { Player.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
		public bool IsInvoking(string methodName) { return Player.invokes.Exists(i => i.owner == this && i.method == methodName); }
	}

	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class WaitForEndOfFrame : YieldInstruction { }

	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal float resumeAt;
		internal bool endOfFrame;
		internal Coroutine waitingFor;
		internal int frameStarted = Time.frameCount;

		internal bool Ready(bool atEndOfFrame)
		{
			if (done || endOfFrame != atEndOfFrame) return false;
			if (waitingFor != null) return waitingFor.done;
			return endOfFrame || Time.time >= resumeAt && frameStarted < Time.frameCount;
		}

		// Runs the routine to its next yield, and notes what it waits for.
		internal void Step()
		{
			waitingFor = null;
			endOfFrame = false;
			resumeAt = 0f;
			frameStarted = Time.frameCount;
			while (stack.Count > 0) {
				if (!owner || !owner.gameObject.activeInHierarchy) { done = true; return; }
				bool more;
				try {
					more = stack.Peek().MoveNext();
				} catch (Exception e) {
					Player.Exception(e);
					done = true;
					return;
				}
				if (!more) { stack.Pop(); continue; }
				object y = stack.Peek().Current;
				if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
				if (y is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)y).seconds;
				else if (y is WaitForEndOfFrame) endOfFrame = true;
				else if (y is Coroutine) waitingFor = (Coroutine)y;
				return;
			}
			done = true;
		}
	}
}
