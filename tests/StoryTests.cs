/*
 * Drives the ride and story score scenes frame by frame through Engine and checks what they leave
 * behind: component state, private fields read by reflection, and the Printed log. State passes
 * between scenes only through the savegame. SaveBest writes the best scores and calls
 * Engine.Reset, and the next StoryHandler reads those scores back. So a test first resets, may
 * then seed the savegame, and only then builds its scene and runs it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The story: ScenarioHandler and StoryscoreDisplayer as the ride and story score scenes
// (Scenes.BuildRide, Scenes.BuildStoryscore) join them on the shipped levels, then the rules they
// rest on. Each test runs in a temp copy of Assets/Resources (the savegame lands in its
// PersistentData) and reads what the game printed.
public class StoryTests : TempWorld
{
	/// <summary>
	/// GetField returns null when no private instance field has that name, and the GetValue call
	/// then throws a NullReferenceException. A renamed field fails loudly here instead of reading a
	/// wrong value.
	/// </summary>
	static object Field(object target, string name) { return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target); }
	/// <summary>
	/// The stage is compared through ToString, so the strings the tests expect must match the
	/// member names of currentSequence exactly.
	/// </summary>
	static string Stage(ScenarioHandler scenario) { return Field(scenario, "currentSequence").ToString(); }
	static int LevelNumber(ScenarioHandler scenario) { return (int)Field(scenario, "currentLevelNumber"); }
	/// <summary>
	/// The deserved array is indexed by the kind's integer value.
	/// </summary>
	static bool Deserved(AchievmentList.Kind kind) { return Find<AchievmentHandler>().deserved[(int)kind]; }
	static Highscore Score { get { return Find<HighscoreHandler>().highscore; } }

	static int Count(string text, string part)
	{
		int count = 0;
		// The next search starts one character past the last match, so overlapping matches count:
		// "aaa" holds "aa" twice.
		for (int i = text.IndexOf(part); i >= 0; i = text.IndexOf(part, i + 1)) count++;
		return count;
	}

	// Plays frames until the condition holds (false if it never does in that much game time).
	static bool RunUntil(Func<bool> condition, float seconds)
	{
		// At 60 frames a second, a limit of 400 seconds is 24000 frames. The condition is checked
		// again after the loop, so a condition that first holds on the last frame still returns
		// true.
		for (int i = 0; i < seconds * 60f && !condition(); i++)
			Engine.Frame(1f / 60f);
		return condition();
	}

	// The ride scene, played up to the push to start, then the start click.
	static ScenarioHandler Ride(bool endless, params string[] levels)
	{
		Scenes.BuildRide(levels, endless);
		// After 5.5 seconds the intro fade is over and push-to-start takes a click. The button is
		// held for 0.2 seconds so the click registers on at least one frame.
		Engine.Run(5.5f);
		Engine.SetMouseButton(0, true);
		Engine.Run(0.2f);
		Engine.SetMouseButton(0, false);
		return Find<ScenarioHandler>();
	}

	/// <summary>
	/// The scores go into the first scenario states in order, so more scores than states throws.
	/// Engine.Reset then clears the scene, and the next scene gets these scores only from the saved
	/// file.
	/// </summary>
	static void SaveBest(params int[] scores)
	{
		StoryHandler storyHandler = new GameObject("StoryHandler").AddComponent<StoryHandler>();
		for (int i = 0; i < scores.Length; i++)
			storyHandler.storyState.scenarioStates[i].score = scores[i];
		new GameObject("Savegame").AddComponent<SavegameHandler>().SaveSavegame();
		Engine.Reset();
	}

	// ---- the scenes

	[Fact]
	public void RideOverThreeLevelsEndsInTheScenarioscoreAndASavedStory()
	{
		Engine.Reset();
		// With a best of 100, the improved label must show the total minus 100.
		SaveBest(100);
		Scenes.BuildRide(new[] { "Level1", "Level2", "Level3" }, false);
		ScenarioHandler scenario = Find<ScenarioHandler>();
		Engine.Run(5.5f);
		// Alpha 0 on the billboard shows the fade-in has finished before the click.
		Assert.Equal(0f, Find<IngameFader>().billboard.color.a);
		Engine.SetMouseButton(0, true);
		Engine.Run(0.2f);
		Engine.SetMouseButton(0, false);
		Assert.True(scenario.pushToStart.animation.IsPlaying("PushToStartFadeOut"));
		Assert.True(scenario.CarCanDrive);

		Assert.True(RunUntil(() => Stage(scenario) == "scenarioscore", 400f));
		Assert.Equal(3, Count(Printed, "Levelscore: "));
		Assert.Contains("Level3.xml' successful loaded", Printed);
		Engine.Run(2f);
		// After three levels the ambient colour sits at index 2. The extra two seconds let that
		// fade settle.
		Assert.Equal(scenario.ambientFader.ambientColors[2], RenderSettings.ambientLight);

		int total = Mathf.RoundToInt(Score.GetTotalScenarioscore(-1));
		Assert.True(total > 0);
		Assert.Equal(total.ToString(), scenario.scenarioscoreDisplayer.scoreLabel.text);
		// A total of 450 would show "+350".
		Assert.Equal("+" + (total - 100), scenario.scenarioscoreDisplayer.improvedLabel.text);
		Assert.True(Find<StoryHandler>().HasDoneANewScenarioRecord);
		Assert.True(Deserved(AchievmentList.Kind.dontLoseABagInAnyLevel));
		Assert.True(Deserved(AchievmentList.Kind.completeGameWithoutLosingBags));

		// the savegame read back by the next StoryHandler
		Engine.Reset();
		// The freshly loaded first scenario score equals this ride's total and no longer the
		// seeded 100.
		Assert.Equal(total, new GameObject("StoryHandler").AddComponent<StoryHandler>().storyState.scenarioStates[0].score);
	}

	[Fact]
	public void StoryscoreShowsTheSavedTotalAndFadesItsItemsIn()
	{
		Engine.Reset();
		SaveBest(1000, 250);
		Scenes.BuildStoryscore();
		StoryscoreAssigner assigner = Find<StoryscoreAssigner>();
		Engine.Run(0.1f);
		// The label shows the sum of the saved scenario scores, 1000 + 250, with a thousands
		// separator.
		Assert.Equal("1,250", assigner.scoreLabel.text);
		Assert.False(assigner.displayItems.panel.animation.IsPlaying("PanelFadeIn"));
		Engine.Run(0.5f);
		// The panel fade starts somewhere between 0.1 and 0.6 seconds, not at once.
		Assert.True(assigner.displayItems.panel.animation.IsPlaying("PanelFadeIn"));
		Assert.False(assigner.displayItems.congratulations.animation.IsPlaying("CongratulationsFadeIn"));

		Engine.Run(2.6f);
		Assert.True(assigner.displayItems.backToMainMenuButton.animation.IsPlaying("BackToMainMenuButtonFadeIn"));
		Assert.Contains("Sound: FinalJingle", Printed);
		Assert.DoesNotContain("Sound: NewRecord", Printed);
		// The score screen loads no level while it shows its items.
		Assert.Equal(0, Count(Printed, "LoadLevel"));
		Find<StoryscoreDisplayer>().OnBackToMainmenuButtonClick();
		Assert.Equal("Mainmenu", Application.loadedLevelName);
	}

	// ---- the rules

	[Fact]
	public void StagesRunInOrderAndTheLastLevelJumpsToTheScenarioscore()
	{
		Engine.Reset();
		ScenarioHandler scenario = Ride(false, "Level1", "Level2");
		List<string> stages = new List<string> { Stage(scenario) };
		RunUntil(() =>
		{
			// A stage is recorded only when it changes, so a stage that lasts less than a frame
			// would be missing from the list.
			if (stages[stages.Count - 1] != Stage(scenario)) stages.Add(Stage(scenario));
			return Stage(scenario) == "scenarioscore";
		}, 300f);

		string[] level = { "firstPart", "mainGame", "lastTerrainPart", "finishedRampDuration", "levelscoreFlag", "levelscore" };
		List<string> expected = new List<string>(level);
		expected.Add("loadingNewLevel");
		expected.AddRange(level);
		expected.Add("scenarioscoreDelay");
		expected.Add("scenarioscore");
		// Each level runs six stages, loadingNewLevel comes between levels, and scenarioscoreDelay
		// comes before the final scenarioscore.
		Assert.Equal(expected, stages);
		// currentLevelNumber counts both levels, while the Highscore's currentLevel is 1 for the
		// second level. An empty loadedLevelName shows the ride never switched Unity scenes.
		Assert.Equal(2, LevelNumber(scenario));
		Assert.Equal(1, Score.currentLevel);
		Assert.Equal("", Application.loadedLevelName);
	}

	[Fact]
	public void EndlessModeReplaysTheFirstLevelWithoutLevelscoreOrFuelAndCyclesTheAmbient()
	{
		Engine.Reset();
		ScenarioHandler scenario = Ride(true, "Level1", "Level2");
		// Level number 4 means Level1 has been played three times and a fourth run has begun.
		Assert.True(RunUntil(() => LevelNumber(scenario) == 4, 400f));
		Engine.Run(1f);

		Assert.DoesNotContain("Level2.xml", Printed);
		Assert.DoesNotContain("Levelscore: ", Printed);
		Assert.DoesNotContain("Scenarioscore: ", Printed);
		// The fuel stays full because endless mode never drains it.
		Assert.Equal(1f, scenario.fuelIndicator.fillAmount);
		// the colours after levels 1, 2 and 3: index 1, 2, then back to 0
		Assert.Equal(scenario.ambientFader.ambientColors[0], RenderSettings.ambientLight);
	}

	[Fact]
	public void FuelRunningOutOpensTheTimesUpMenuAndPauses()
	{
		Engine.Reset();
		ScenarioHandler scenario = Ride(false, "Level1");
		// A nearly empty fill runs out within half a second, ending the car's drive.
		scenario.fuelIndicator.fillAmount = 0.001f;
		Engine.Run(0.5f);
		Assert.False(scenario.CarCanDrive);
		Assert.False(scenario.PlayerHasControl);
		Assert.False(scenario.timesUpTabmenu.pages[0].active);

		// The times-up menu opens only after the full timeAfterTimesUp delay.
		Engine.Run(scenario.timeAfterTimesUp);
		Assert.True(scenario.timesUpTabmenu.pages[0].active);
		// A time scale of 0 pauses the game behind the menu.
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("Sound: OutOfFuel", Printed);
	}

	[Fact]
	public void ReachingTheRampAfterTheFuelRanOutClearsTheTimesUp()
	{
		Engine.Reset();
		ScenarioHandler scenario = Ride(false, "Level1");
		scenario.fuelIndicator.fillAmount = 0.001f;
		Engine.Run(0.5f);
		Assert.False(scenario.CarCanDrive);

		// past the end counts as the last part, the ramp
		scenario.characterController.transform.position = new Vector3(100000f, 50f, -1f);
		// The extra second lets the test see that the menu never opens once the ramp is reached.
		Engine.Run(scenario.timeAfterTimesUp + 1f);
		Assert.True(scenario.CarCanDrive);
		Assert.Equal(1f, scenario.characterController.CurrentEnginePower);
		Assert.False(scenario.timesUpTabmenu.pages[0].active);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void TheFuelReachesZeroOnlyOnce()
	{
		Engine.Reset();
		ScenarioHandler scenario = Ride(false, "Level1");
		scenario.fuelIndicator.fillAmount = 0.001f;
		Assert.True(RunUntil(() => scenario.CarCanDrive == false, 1f));
		// This is the timer's total time at the moment the fuel ran out.
		float sinceTimeOver = scenario.timesUpTimer.GetTotalTime();

		// a canister's second of fuel, used up again: no second time over
		scenario.fuelIndicator.FillIndicator(1f / scenario.levelHandler.Common.totalTime);
		Engine.Run(2f);
		Assert.Equal(0f, scenario.fuelIndicator.fillAmount);
		// A timer still counting past 1.9 more seconds was not restarted by a second empty tank.
		Assert.True(scenario.timesUpTimer.GetTotalTime() >= sinceTimeOver + 1.9f);
	}

	[Fact]
	public void TheDebugKeysFillAndEmptyTheFuel()
	{
		Engine.Reset();
		ScenarioHandler scenario = Ride(false, "Level1");
		HillrideDebugMode.isDebug = true;
		scenario.fuelIndicator.fillAmount = 0.5f;
		Engine.SetKey(KeyCode.O, true);
		Engine.Frame(1f / 60f);
		Engine.SetKey(KeyCode.O, false);
		// A single frame of O lifts 0.5 by about 0.1, less one frame's drain.
		Assert.InRange(scenario.fuelIndicator.fillAmount, 0.59f, 0.6f);
		Engine.SetKey(KeyCode.I, true);
		Engine.Run(0.5f);
		Assert.InRange(scenario.fuelIndicator.fillAmount, 0.49f, 0.5f);
	}

	[Fact]
	public void ScorePointsAddUpPerLevelWithTheBagBonusInTheTotal()
	{
		Engine.Reset();
		Scenes.BuildRide(new[] { "Level1", "Level2", "Level3" }, false);
		Engine.Run(0.1f);
		HighscoreHandler highscoreHandler = Find<HighscoreHandler>();
		Highscore highscore = highscoreHandler.highscore;

		// Stunts with 3 are worth 300 destined points.
		Assert.Equal(300f, highscore.GetDestinedScorepoints(Highscore.AddScoreKind.stunts, 3));
		highscoreHandler.AddScore(Highscore.AddScoreKind.stunts, 300f);
		highscoreHandler.GoToNextLevel();
		highscoreHandler.AddScore(Highscore.AddScoreKind.stunts, 100f);
		Engine.Run(0.1f);
		// Index 0 is the first level and -1 the current one. A fresh level starts with five bags
		// on the roof.
		Assert.Equal(300f, highscore.GetLevelscore(0, -1).points);
		Assert.Equal(100f, highscore.GetLevelscore(-1, -1).points);
		Assert.Equal(5f, highscore.GetLevelscore(-1, -1).bagsOnRoof);
		Assert.Equal(400f, highscore.GetTotalScenarioscore(-1));

		// five bags on the roof in each of the two levels
		highscoreHandler.UpdateScenarioBonusscores(-1);
		// The bonus is 2 levels × 5 bags × bagOnRoofPoints. The label's "900" follows from 400 +
		// 10 × 50.
		Assert.Equal(400f + 2 * 5 * highscore.bagOnRoofPoints, highscore.GetTotalScenarioscore(-1));
		Engine.Run(0.1f);
		Assert.Equal("900", GameObject.Find("HighscoreLabel").GetComponent<UILabel>().text);
		// Both levels belong to the same scenario, whose number is 1.
		Assert.Equal(1, highscore.GetScenarioNumber(-1));
	}

	[Fact]
	public void ALostBagDeniesTheBagAchievementsAndAvoidedJamsGiveTheirs()
	{
		Engine.Reset();
		ScenarioHandler scenario = Ride(false, "Level1");
		// Every traffic jam is moved far behind the start, so the car drives past none of them.
		foreach (TrafficJam jam in Object.FindObjectsOfType(typeof(TrafficJam)))
			jam.transform.position = new Vector3(-100000f, 0f, 0f);
		// The private LooseBag is called once, dropping the bags from five to four.
		typeof(CharacterController).GetMethod("LooseBag", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(scenario.characterController, null);

		Assert.True(RunUntil(() => Stage(scenario) == "scenarioscore", 200f));
		Assert.Equal(4f, Score.GetLevelscore(0, -1).bagsOnRoof);
		// The total is the bag bonus alone, 4 × bagOnRoofPoints, as no other points are added in
		// this run.
		Assert.Equal(4f * Score.bagOnRoofPoints, Score.GetTotalScenarioscore(-1));
		Assert.False(Deserved(AchievmentList.Kind.dontLoseABagInAnyLevel));
		Assert.False(Deserved(AchievmentList.Kind.completeGameWithoutLosingBags));
		Assert.True(Deserved(AchievmentList.Kind.driveAroundAllTrafficJams));
		// The jam achievement is printed only once, though the run goes on to the scenario score.
		Assert.Equal(1, Count(Printed, "Achievment: driveAroundAllTrafficJams"));
	}

	[Fact]
	public void CollectAchievmentsCountTowardTheirThreshold()
	{
		Engine.Reset();
		AchievmentHandler handler = new GameObject("Achievments").AddComponent<AchievmentHandler>();
		float coins = handler.achievmentList.GetUniversalNumberByKind(AchievmentList.Kind.collectCoins);
		// One short of the threshold is not enough.
		handler.IncreaseCollectAchievment(AchievmentList.Kind.collectCoins, (int)coins - 1);
		Assert.False(Deserved(AchievmentList.Kind.collectCoins));
		handler.IncreaseCollectAchievment(AchievmentList.Kind.collectCoins, 1);
		handler.IncreaseCollectAchievment(AchievmentList.Kind.collectCoins, 1);
		Assert.True(Deserved(AchievmentList.Kind.collectCoins));
		// Passing the threshold with a second increment does not award or print it again.
		Assert.Equal(1, Count(Printed, "Achievment: collectCoins"));
	}

	[Fact]
	public void OnlyATotalAboveTheBestIsKeptAsANewRecord()
	{
		Engine.Reset();
		SaveBest(800);
		Scenes.BuildStoryscore();
		HighscoreHandler highscoreHandler = new GameObject("Highscore").AddComponent<HighscoreHandler>();
		StoryHandler storyHandler = Find<StoryHandler>();

		highscoreHandler.AddScore(Highscore.AddScoreKind.stunts, 800f);
		// A total equal to the saved best of 800 is not a new record, and the saved score stays.
		storyHandler.HandleDoneScenarioscore();
		Assert.False(storyHandler.HasDoneANewScenarioRecord);
		Assert.Equal(800, storyHandler.storyState.scenarioStates[0].score);

		highscoreHandler.AddScore(Highscore.AddScoreKind.stunts, 100f);
		// Adding 100 makes the total 900, which beats 800 and is stored.
		storyHandler.HandleDoneScenarioscore();
		Assert.True(storyHandler.HasDoneANewScenarioRecord);
		Assert.Equal(900, storyHandler.storyState.scenarioStates[0].score);

		// the story score screen then shows the new-record item with its sound
		Engine.Run(3.2f);
		Assert.Contains("Sound: NewRecord", Printed);
		Assert.True(Find<StoryscoreAssigner>().displayItems.newRecord.animation.IsPlaying("NewRecordFadeIn"));
	}
}
