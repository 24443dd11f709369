// Stand-in for NGUI's UILabel widget (a third-party UI kit): only the text it would draw is held.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
}
