using UnityEngine;

/// <summary>
/// Shows its graphic at the top of the screen, above the car, while the car is higher than the 3D
/// camera shows; the graphic lives in the 2D camera's view, graphicDistance in front of it.
/// </summary>
public class OutOfFieldController : MonoBehaviour
{
	public CharacterController characterController;
	public Camera camera3D;
	public Camera camera2D;
	public GameObject graphic;
	public float graphicDistance = 10.0f;
	public float graphicScreenMargin = 40.0f;

	private bool isGraphicsActive = false;

	public bool IsGraphicsAcitve
	{
		get { return isGraphicsActive; }
	}

	void Start()
	{
		graphic.SetActiveRecursively(false);
	}

	void Update()
	{
		Vector3 screenPos = camera3D.WorldToScreenPoint(characterController.transform.position);
		bool active = screenPos.y > Screen.height;

		if (active != isGraphicsActive)
		{
			isGraphicsActive = active;
			graphic.SetActiveRecursively(active);
		}

		if (isGraphicsActive)
		{
			Ray ray = camera2D.ScreenPointToRay(new Vector3(screenPos.x, Screen.height - graphicScreenMargin, 0.0f));
			graphic.transform.position = ray.origin + ray.direction * graphicDistance;
		}
	}
}
