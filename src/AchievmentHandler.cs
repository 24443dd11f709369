using UnityEngine;

/// <summary>
/// Marks each achievement once when it is deserved, and counts the collect achievements toward
/// their thresholds.
/// </summary>
public class AchievmentHandler : MonoBehaviour
{
	public AchievmentList achievmentList = new AchievmentList();
	public bool[] deserved = new bool[System.Enum.GetNames(typeof(AchievmentList.Kind)).Length];
	public int[] collected = new int[System.Enum.GetNames(typeof(AchievmentList.Kind)).Length];

	public void MarkAchievmentAsDeserved(AchievmentList.Kind kind)
	{
		if (deserved[(int)kind])
		{
			return;
		}
		deserved[(int)kind] = true;
		Debug.Log("Achievment: " + kind);
	}

	public void IncreaseCollectAchievment(AchievmentList.Kind kind, int amount)
	{
		collected[(int)kind] += amount;
		if (collected[(int)kind] >= achievmentList.GetUniversalNumberByKind(kind))
		{
			MarkAchievmentAsDeserved(kind);
		}
	}
}
