using UnityEngine;

/// <summary>
/// Fuel canisters ("FuelCanister..." under the level objects): each one reached fills the fuel
/// indicator by fillAmount.
/// </summary>
public class FuelCanisterHandler : PickupHandler
{
	public FuelIndicator fuelIndicator;
	public float fillAmount = 0.25f;

	public int NumberOfCollectedCanister
	{
		get { return numberOfCollected; }
	}

	protected override string NamePrefix
	{
		get { return "FuelCanister"; }
	}

	public void PrepareCanisterForNewLevel()
	{
		PrepareForNewLevel();
	}

	protected override void OnPickup(GameObject pickup)
	{
		fuelIndicator.FillIndicator(fillAmount);
	}
}
