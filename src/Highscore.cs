using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The score of the scenario being played: one Levelscore a level. Only the current scenario is
/// held here; the best totals of all scenarios are kept by the StoryHandler's story state.
/// </summary>
[System.Serializable]
public class Highscore
{
	public enum AddScoreKind
	{
		stunts,
		bagOnRoof
	}

	[System.Serializable]
	public class Levelscore
	{
		public float points = 0f;		// added during the level (stunts)
		public float bonus = 0f;		// given at the scenario's end (bags on the roof)
		public float bagsOnRoof = 0f;	// bags still on the roof at the level's end
	}

	public float stuntPoints = 100f;		// a stunt, times its combo multiplier
	public float bagOnRoofPoints = 50f;		// a bag on the roof at a level's end
	public int scenarioNumber = 1;			// counts from 1
	public int currentLevel = 0;			// index into levelscores
	public List<Levelscore> levelscores = new List<Levelscore>();

	public float GetDestinedScorepoints(AddScoreKind kind, int multiplier)
	{
		switch (kind)
		{
			case AddScoreKind.stunts:		return stuntPoints * multiplier;
			case AddScoreKind.bagOnRoof:	return bagOnRoofPoints * multiplier;
		}
		return 0f;
	}

	/// <summary>
	/// -1 means the scenario being played.
	/// </summary>
	public int GetScenarioNumber(int scenario)
	{
		return scenario < 0 ? scenarioNumber : scenario;
	}

	/// <summary>
	/// The sum of the current scenario's level points and bonuses (only the current scenario is held).
	/// </summary>
	public float GetTotalScenarioscore(int scenario)
	{
		float total = 0f;
		for (int i = 0; i < levelscores.Count; i++)
		{
			total += levelscores[i].points + levelscores[i].bonus;
		}
		return total;
	}

	/// <summary>
	/// -1 means the current level (and the current scenario). A level not played yet gets an empty score.
	/// </summary>
	public Levelscore GetLevelscore(int level, int scenario)
	{
		if (level < 0)
		{
			level = currentLevel;
		}
		while (levelscores.Count <= level)
		{
			levelscores.Add(new Levelscore());
		}
		return levelscores[level];
	}
}
