using UnityEngine;

/// <summary>
/// One point of a terrain part's surface, relative to the part's start, and the height of the
/// ground line without the hills at that point.
/// </summary>
[System.Serializable]
public class Surfacepoint
{
	public Vector2 point;
	public float zeroHeight;
}
