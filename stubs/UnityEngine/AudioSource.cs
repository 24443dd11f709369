// Stand-in for the Unity 4 engine's UnityEngine.AudioSource: no sound card; Play and PlayOneShot print
// one line `Sound: <clip name>`, volume and loop are held, a played clip counts as playing until its
// length has run (or until Stop, when looping).
using System;

namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		private AudioClip sourceClip;
		private float sourceVolume = 1f;
		private bool sourceLoop;
		private bool playing;
		private float playedTime;

		public AudioClip clip
		{
			get { return sourceClip; }
			set { sourceClip = value; }
		}

		public float volume
		{
			get { return sourceVolume; }
			set { sourceVolume = Math.Max(0f, Math.Min(1f, value)); }
		}

		public bool loop
		{
			get { return sourceLoop; }
			set { sourceLoop = value; }
		}

		public bool isPlaying { get { return playing; } }

		public void Play()
		{
			if (sourceClip == null)
				return;
			Console.WriteLine("Sound: " + sourceClip.name);
			playing = true;
			playedTime = 0f;
		}

		public void Stop()
		{
			playing = false;
			playedTime = 0f;
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip != null)
				Console.WriteLine("Sound: " + clip.name);
		}

		// Sound is not slowed by timeScale: it runs on unscaled time.
		internal override void Tick()
		{
			if (!playing)
				return;
			playedTime += Time.unscaledDeltaTime;
			if (sourceClip == null || playedTime < sourceClip.length)
				return;
			if (sourceLoop && sourceClip.length > 0f)
				playedTime %= sourceClip.length;
			else
				Stop();
		}
	}
}
