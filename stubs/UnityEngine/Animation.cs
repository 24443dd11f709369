// Stand-in for the Unity 4 engine's legacy UnityEngine.Animation component: clips by name; a played
// clip counts as playing until its length has run (advanced by Time.deltaTime each frame). Nothing is
// animated: the art is blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		private List<AnimationState> states = new List<AnimationState>();

		public AnimationState this[string name] { get { return Find(name); } }

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in states)
				{
					if (state.playing)
						return true;
				}
				return false;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			states.Add(new AnimationState(clip, newName));
		}

		public void RemoveClip(string clipName)
		{
			states.RemoveAll(s => s.name == clipName);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState state = Find(name);
			return state != null ? state.clip : null;
		}

		// Stops the other clips of the same layer; a playing clip is not rewound.
		public bool Play(string animation)
		{
			AnimationState state = Find(animation);
			if (state == null)
				return false;
			foreach (AnimationState other in states)
			{
				if (other != state && other.layer == state.layer)
					StopState(other);
			}
			state.playing = true;
			return true;
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = Find(name);
			return state != null && state.playing;
		}

		public void Stop(string name)
		{
			AnimationState state = Find(name);
			if (state != null)
				StopState(state);
		}

		public void Rewind(string name)
		{
			AnimationState state = Find(name);
			if (state != null)
				state.time = 0f;
		}

		public IEnumerator GetEnumerator()
		{
			return states.ToArray().GetEnumerator();
		}

		internal override void Tick()
		{
			float deltaTime = Time.deltaTime;
			foreach (AnimationState state in states)
			{
				if (state.playing)
					state.Advance(deltaTime);
			}
		}

		private static void StopState(AnimationState state)
		{
			state.playing = false;
			state.time = 0f;
		}

		private AnimationState Find(string name)
		{
			foreach (AnimationState state in states)
			{
				if (state.name == name)
					return state;
			}
			return null;
		}
	}
}
