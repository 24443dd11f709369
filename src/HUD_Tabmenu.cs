using UnityEngine;

/// <summary>
/// A menu of pages, one a button: buttons[i] opens pages[i].
/// </summary>
public class HUD_Tabmenu : MonoBehaviour
{
	public GameObject[] buttons;
	public GameObject[] pages;

	/// <summary>
	/// Shows the menu at page index; every other page is hidden.
	/// </summary>
	public void ActivateMenupoint(int index)
	{
		for (int i = 0; i < pages.Length; i++)
		{
			pages[i].SetActiveRecursively(i == index);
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
