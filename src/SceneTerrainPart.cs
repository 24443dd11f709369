using UnityEngine;

/// <summary>
/// Sits on each terrain object and reports the car's contacts with it to the car's
/// CharacterController.
/// </summary>
public class SceneTerrainPart : MonoBehaviour
{
	public int sceneTerrainIndex;
	public int terrainPartIndex;

	void OnCollisionEnter(Collision collision)
	{
		CharacterController characterController = GetCharacterController(collision);
		if (characterController != null)
		{
			characterController.MarkAsTerrainCollided(collision);
		}
	}

	void OnCollisionStay(Collision collision)
	{
		CharacterController characterController = GetCharacterController(collision);
		if (characterController != null)
		{
			characterController.MarkAsTerrainGrounded(sceneTerrainIndex, true);
		}
	}

	void OnCollisionExit(Collision collision)
	{
		CharacterController characterController = GetCharacterController(collision);
		if (characterController != null)
		{
			characterController.MarkAsTerrainGrounded(sceneTerrainIndex, false);
		}
	}

	/// <summary>
	/// The car is the object with the CharacterController, or one below it, or its separate
	/// characterCollider.
	/// </summary>
	private CharacterController GetCharacterController(Collision collision)
	{
		for (Transform t = collision.transform; t != null; t = t.parent)
		{
			CharacterController characterController = t.GetComponent<CharacterController>();
			if (characterController != null)
			{
				return characterController;
			}
		}

		CharacterController sceneController = FindObjectOfType(typeof(CharacterController)) as CharacterController;
		if (sceneController != null && sceneController.characterCollider == collision.transform.gameObject)
		{
			return sceneController;
		}
		return null;
	}
}
