using UnityEngine;

/// <summary>
/// Sits on the car's model: MeshAni holds the Animation with the stunt and boost clips,
/// CasesContainer holds the bags on the roof.
/// </summary>
public class CharacterModel : MonoBehaviour
{
	public GameObject MeshAni;
	public GameObject CasesContainer;
}
