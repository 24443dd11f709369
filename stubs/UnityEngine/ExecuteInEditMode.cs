// Stand-in for the Unity 4 engine's ExecuteInEditMode attribute (no effect: the stand-in has no edit mode).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
