using UnityEngine;

/// <summary>
/// Souvenirs ("Souvenir..." under the level objects): each one reached is hidden and counted.
/// </summary>
public class SouvenirHandler : PickupHandler
{
	protected override string NamePrefix
	{
		get { return "Souvenir"; }
	}

	public void PrepareSouvenirsForNewLevel()
	{
		PrepareForNewLevel();
	}
}
