// Stand-in for the Unity 4 engine's UnityEngine.AnimationState: the play state of one clip on an
// Animation component.
using System;

namespace UnityEngine
{
	[Serializable]
	public class AnimationState
	{
		internal AnimationClip stateClip;
		internal string stateName;
		internal bool playing;
		private float stateTime;
		private int stateLayer;

		internal AnimationState(AnimationClip clip, string name)
		{
			stateClip = clip;
			stateName = name;
		}

		public string name { get { return stateName; } }
		public AnimationClip clip { get { return stateClip; } }
		public float length { get { return stateClip != null ? stateClip.length : 0f; } }

		public float time
		{
			get { return stateTime; }
			set { stateTime = value; }
		}

		public int layer
		{
			get { return stateLayer; }
			set { stateLayer = value; }
		}

		/// <summary>
		/// Every clip stops and rewinds at its end here, unlike Unity, where a clip set to
		/// WrapMode.Loop keeps playing.
		/// </summary>
		internal void Advance(float deltaTime)
		{
			stateTime += deltaTime;
			if (stateTime >= length || stateTime < 0f)
			{
				playing = false;
				stateTime = 0f;
			}
		}
	}
}
