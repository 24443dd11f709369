using UnityEngine;

/// <summary>
/// A menu of pages, one a button: buttons[i] opens pages[i].
/// </summary>
public class HUD_Tabmenu : MonoBehaviour
{
	public GameObject[] buttons;
	public GameObject[] pages;

	/// <summary>
	/// Shows the menu (its buttons) at page index; every other page is hidden.
	/// </summary>
	public void ActivateMenupoint(int index)
	{
		gameObject.SetActiveRecursively(true);

		for (int i = 0; i < pages.Length; i++)
		{
			if (i != index)
			{
				pages[i].SetActiveRecursively(false);
			}
		}
	}

	public void OnMenupointClick(GameObject button)
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			if (buttons[i] == button)
			{
				ActivateMenupoint(i);
				return;
			}
		}
	}
}
