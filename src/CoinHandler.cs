using UnityEngine;

/// <summary>
/// Coins ("Coin..." under the level objects): each one reached is reported to the car, whose
/// streak of quick coins starts the boosted mode.
/// </summary>
public class CoinHandler : PickupHandler
{
	public int NumberOfCollectedCoins
	{
		get { return numberOfCollected; }
	}

	protected override string NamePrefix
	{
		get { return "Coin"; }
	}

	public void PrepareCoinsForNewLevel()
	{
		PrepareForNewLevel();
	}

	protected override void OnPickup(GameObject pickup)
	{
		characterController.ReportCoin();
	}
}
