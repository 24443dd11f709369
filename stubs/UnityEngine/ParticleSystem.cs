// Stand-in for the Unity 4 engine's UnityEngine.ParticleSystem: Play/Stop flags and the particles it
// holds (nothing is emitted or simulated: the stand-in draws nothing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			private Vector3 particlePosition;

			public Vector3 position
			{
				get { return particlePosition; }
				set { particlePosition = value; }
			}
		}

		private List<Particle> particles = new List<Particle>();
		private bool playing;

		/// <summary>
		/// This stays true until Stop is called, while Unity's turns false once a non-looping
		/// system has run its course and its particles have died.
		/// </summary>
		public bool isPlaying { get { return playing; } }

		public int particleCount { get { return particles.Count; } }

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
				system.playing = true;
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
				system.playing = false;
		}

		public int GetParticles(Particle[] buffer)
		{
			int count = Math.Min(buffer.Length, particles.Count);
			particles.CopyTo(0, buffer, 0, count);
			return count;
		}

		public void SetParticles(Particle[] buffer, int size)
		{
			particles.Clear();
			for (int i = 0; i < size && i < buffer.Length; i++)
				particles.Add(buffer[i]);
		}

		private ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren && gameObject != null ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
		}
	}
}
