using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of the coin, fuel canister and souvenir handlers: finds the pick-ups of the current level
/// objects by name (children of "LevelObjects" whose name starts with namePrefix), and hides and
/// counts each one the car comes within pickupDistance of (in x and y; the car rides at another z).
/// </summary>
public abstract class PickupHandler : MonoBehaviour
{
	public CharacterController characterController;
	public float pickupDistance = 2.0f;

	protected int numberOfCollected = 0;
	private List<GameObject> pickups = new List<GameObject>();

	protected abstract string NamePrefix { get; }

	protected virtual void OnPickup(GameObject pickup)
	{
	}

	protected void PrepareForNewLevel()
	{
		numberOfCollected = 0;
		pickups.Clear();

		GameObject levelObjects = GameObject.Find("LevelObjects");
		if (levelObjects == null) return;

		GameObject[] childs = Global.GetDeepChilds(levelObjects);
		for (int i = 0; i < childs.Length; i++)
		{
			if (childs[i].name.StartsWith(NamePrefix))
			{
				pickups.Add(childs[i]);
			}
		}
	}

	void Update()
	{
		Vector3 carPos = characterController.transform.position;

		for (int i = 0; i < pickups.Count; i++)
		{
			if (pickups[i] == null || pickups[i].active == false) continue;

			Vector3 pos = pickups[i].transform.position;
			Vector2 delta = new Vector2(pos.x - carPos.x, pos.y - carPos.y);

			if (delta.magnitude <= pickupDistance)
			{
				pickups[i].SetActiveRecursively(false);
				numberOfCollected++;
				OnPickup(pickups[i]);
			}
		}
	}
}
