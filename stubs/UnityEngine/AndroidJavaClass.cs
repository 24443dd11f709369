// Stand-in for the Unity 4 engine's UnityEngine.AndroidJavaClass (the bridge to a Java class): prints
// each call and does nothing else.
using System;

namespace UnityEngine
{
	public class AndroidJavaClass : IDisposable
	{
		private readonly string className;

		public AndroidJavaClass(string className)
		{
			this.className = className;
			Console.WriteLine("AndroidJavaClass(" + className + ")");
		}

		public void CallStatic(string methodName, params object[] args)
		{
			string[] texts = new string[args == null ? 0 : args.Length];
			for (int i = 0; i < texts.Length; i++)
				texts[i] = args[i] == null ? "null" : args[i].ToString();
			Console.WriteLine("AndroidJavaClass " + className + ".CallStatic " + methodName + "(" + string.Join(", ", texts) + ")");
		}

		public void Dispose()
		{
		}
	}
}
