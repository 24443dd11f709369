// Stand-in for the Unity 4 engine's UnityEngine.Time: game time advanced by Engine.Frame, scaled by
// timeScale (0 pauses), with fixed steps of fixedDeltaTime.
namespace UnityEngine
{
	public static class Time
	{
		private static double gameTime;
		private static double fixedGameTime;
		private static double realTime;
		private static float frameDelta;
		private static float unscaledFrameDelta;
		private static float scale = 1f;
		private static float fixedDelta = 0.02f;
		private static int frames;
		private static bool inFixedStep;

		public static float deltaTime { get { return inFixedStep ? fixedDelta : frameDelta; } }
		public static float unscaledDeltaTime { get { return unscaledFrameDelta; } }
		public static float time { get { return inFixedStep ? (float)fixedGameTime : (float)gameTime; } }
		public static int frameCount { get { return frames; } }

		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		public static float fixedDeltaTime
		{
			get { return fixedDelta; }
			set { fixedDelta = value; }
		}

		internal static void BeginFrame(float unscaledDelta)
		{
			frames++;
			unscaledFrameDelta = unscaledDelta;
			realTime += unscaledDelta;
			frameDelta = unscaledDelta * scale;
			gameTime += frameDelta;
		}

		// True while a fixed step falls into the time played so far (sets deltaTime/time for it).
		internal static bool NextFixedStep()
		{
			if (fixedDelta <= 0f || fixedGameTime + fixedDelta > gameTime + 1e-6)
			{
				inFixedStep = false;
				return false;
			}
			fixedGameTime += fixedDelta;
			inFixedStep = true;
			return true;
		}

		internal static void EndFixedSteps()
		{
			inFixedStep = false;
		}

		internal static void Reset()
		{
			gameTime = 0;
			fixedGameTime = 0;
			realTime = 0;
			frameDelta = 0f;
			unscaledFrameDelta = 0f;
			scale = 1f;
			fixedDelta = 0.02f;
			frames = 0;
			inFixedStep = false;
		}
	}
}
