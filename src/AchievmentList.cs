using UnityEngine;

/// <summary>
/// The achievements and the number each one needs: a height, a time or a count to collect.
/// </summary>
[System.Serializable]
public class AchievmentList
{
	/// <summary>
	/// stunts2..stunts4 must stay consecutive: the car marks stunts2 plus its combo count minus 1.
	/// </summary>
	public enum Kind
	{
		firstTimePimped,
		stunts2,
		stunts3,
		stunts4,
		jumpHeight,
		timeInAir,
		dontLoseABagInAnyLevel,
		collectCoins,
		collectPetrolCans,
		driveAroundAllTrafficJams,
		completeGameWithoutLosingBags
	}

	public float jumpHeight = 15f;			// metres above the hills
	public float timeInAir = 3f;			// seconds
	public float collectCoins = 100f;		// coins in all levels together
	public float collectPetrolCans = 20f;	// canisters in all levels together

	/// <summary>
	/// The threshold of a kind; a kind that is simply done once needs 1.
	/// </summary>
	public float GetUniversalNumberByKind(Kind kind)
	{
		switch (kind)
		{
			case Kind.jumpHeight:			return jumpHeight;
			case Kind.timeInAir:			return timeInAir;
			case Kind.collectCoins:			return collectCoins;
			case Kind.collectPetrolCans:	return collectPetrolCans;
		}
		return 1f;
	}
}
