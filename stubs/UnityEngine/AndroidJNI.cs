// Stand-in for the Unity 4 engine's UnityEngine.AndroidJNI: prints the call and does nothing else.
using System;

namespace UnityEngine
{
	public static class AndroidJNI
	{
		public static int AttachCurrentThread()
		{
			Console.WriteLine("AndroidJNI.AttachCurrentThread()");
			return 0;
		}
	}
}
