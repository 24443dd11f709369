// Stand-in for the Unity 4 engine's UnityEngine.Handheld: Vibrate only prints the call.
using System;

namespace UnityEngine
{
	public static class Handheld
	{
		public static void Vibrate()
		{
			Console.WriteLine("Handheld.Vibrate()");
		}
	}
}
