// Stand-in for the Unity 4 engine's UnityEngine.Coroutine: an enumerator stepped once a frame
// (after Update); it may yield null, WaitForSeconds, another Coroutine or a nested IEnumerator.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal bool done;
		internal int startFrame;
		private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		private float waitUntil;
		private Coroutine waitFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			startFrame = Time.frameCount;
			if (routine != null)
				stack.Push(routine);
			else
				done = true;
		}

		internal bool IsWaiting
		{
			get { return (waitFor != null && !waitFor.done) || Time.time < waitUntil; }
		}

		internal void Step()
		{
			waitFor = null;
			try
			{
				while (!done)
				{
					IEnumerator top = stack.Peek();
					if (!top.MoveNext())
					{
						stack.Pop();
						done = stack.Count == 0;
						continue;
					}
					object current = top.Current;
					if (current is IEnumerator)
					{
						stack.Push((IEnumerator)current);
						continue;
					}
					if (current is WaitForSeconds)
						waitUntil = Time.time + ((WaitForSeconds)current).seconds;
					else if (current is Coroutine)
						waitFor = (Coroutine)current;
					return;
				}
			}
			catch (Exception e)
			{
				done = true;
				Engine.LogException(e);
			}
		}
	}
}
