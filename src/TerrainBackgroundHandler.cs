using UnityEngine;

/// <summary>
/// The background hills behind the terrain: three parts from the background noise, kept centred on
/// the car in x and at the camera height in y, plus an offset that slides from startPosOffset to
/// posOffset when a level starts and on to endPosOffset when the level ends.
/// </summary>
public class TerrainBackgroundHandler : MonoBehaviour
{
	public TerrainGenerator generator;
	public CharacterController characterController;

	private Material material;
	private float backgroundWidth;
	private Vector2 fromOffset;
	private Vector2 toOffset;
	private float fade = 1.0f;
	private float fadeSpeed = 1.0f;

	public void ResetForNewLevel()
	{
		LevelHandler levelHandler = generator.levelHandler;

		generator.InitBackgroundPerlinNoise();
		TerrainBackground background = generator.GenerateBackgroundTerrain(0);

		// Destroy old childs
		GameObject[] childs = Global.GetChilds(gameObject);
		for (int a = 0; a < childs.Length; a++)
			DestroyImmediate(childs[a]);

		material = new Material(levelHandler.Common.background.material);

		TerrainPart[] parts = background.terrainParts;
		for (int i = 0; i < parts.Length; i++)
		{
			GameObject partObject = Global.CreateEmptyGameObject(gameObject, "Background_" + (i + 1).ToString());
			partObject.AddComponent<MeshFilter>().sharedMesh = parts[i].mesh.mesh;
			partObject.AddComponent<MeshRenderer>().material = material;
			partObject.transform.localPosition = parts[i].terrainInfo.startPosition;
		}
		backgroundWidth = parts[parts.Length - 1].terrainInfo.endPosition.x - parts[0].terrainInfo.startPosition.x;

		StartFading(levelHandler.Background.startPosOffset, levelHandler.Background.posOffset, levelHandler.Background.startFadeSpeed);
	}

	public void StartFadingOut()
	{
		StartFading(GetCurrentOffset(), generator.levelHandler.Background.endPosOffset, generator.levelHandler.Background.endFadeSpeed);
	}

	public void SetRenderQueue(int renderQueue)
	{
		material.renderQueue = renderQueue;
	}

	/// <summary>
	/// Called by the camera after it moved, with its height.
	/// </summary>
	public void UpdatePositons(float cameraHeight)
	{
		Vector2 offset = GetCurrentOffset();
		Vector3 pos = transform.position;
		pos.x = characterController.transform.position.x - backgroundWidth * 0.5f + offset.x;
		pos.y = cameraHeight + offset.y;
		transform.position = pos;
	}

	void Update()
	{
		fade = Mathf.MoveTowards(fade, 1.0f, fadeSpeed * Time.deltaTime);
	}

	private void StartFading(Vector2 from, Vector2 to, float speed)
	{
		fromOffset = from;
		toOffset = to;
		fadeSpeed = speed;
		fade = 0.0f;
	}

	private Vector2 GetCurrentOffset()
	{
		return Vector2.Lerp(fromOffset, toOffset, fade);
	}
}
