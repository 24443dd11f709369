using UnityEngine;

/// <summary>
/// The scene's materials and level-object prefabs, found by name when a level file names them.
/// </summary>
public class ResourceManager : MonoBehaviour
{
	public Material[] materials = new Material[0];
	public GameObject[] levelObjects = new GameObject[0];

	public Material GetMaterialByName(string name)
	{
		for (int i = 0; i < materials.Length; i++)
		{
			if (materials[i] != null && materials[i].name == name)
			{
				return materials[i];
			}
		}
		return null;
	}

	public GameObject GetLevelObjectsByName(string name)
	{
		for (int i = 0; i < levelObjects.Length; i++)
		{
			if (levelObjects[i] != null && levelObjects[i].name == name)
			{
				return levelObjects[i];
			}
		}
		return null;
	}
}
