// Stand-in for the Unity 4 engine's UnityEngine.TextAsset: the text of a file Resources.Load read.
namespace UnityEngine
{
	public class TextAsset : Object
	{
		private string content;

		internal TextAsset(string text)
		{
			content = text;
		}

		public string text { get { return content; } }
	}
}
