// Stand-in for the Unity 4 engine's UnityEngine.Coroutine: an enumerator stepped once a frame
// (after Update) until it ends; what it yields is not looked at.
using System;
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal bool done;
		internal int startFrame;
		private readonly IEnumerator routine;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
			startFrame = Time.frameCount;
			done = routine == null;
		}

		internal void Step()
		{
			try
			{
				done = done || !routine.MoveNext();
			}
			catch (Exception e)
			{
				done = true;
				Engine.LogException(e);
			}
		}
	}
}
