/*
 * Runs one scenario as a per-frame state machine. Each Update moves currentSequence through the
 * StorySequence stages. A stage advances after a delay on sequenceTimer, a mouse click, a callback
 * flag, or once the car is grounded on a certain terrain part index. The stages drive the terrain,
 * camera, character, fuel, score and achievement handlers in order. Outside endless mode, levels
 * run through levelXMLNames one by one and then the scenario score is shown and saved. In endless
 * mode, levels repeat from firstPart without end. OnLevelscoreDone, OnScenarioscoreDone and
 * OnTimeOver set flags that Update polls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ScenarioHandler : MonoBehaviour
{
	/// <summary>
	/// The declaration order is the play order, because GoToNextSequence advances by adding one to
	/// the enum's integer value; reordering members changes the flow.
	/// </summary>
	public enum StorySequence
	{
		init,
		blackScreen,
		fadingDuration,
		waitingForInput,
		firstPart,
		mainGame,
		lastTerrainPart,
		finishedRampDuration,
		levelscoreFlag,
		levelscore,
		loadingNewLevel,
		scenarioscoreDelay,
		scenarioscore,
		/// <summary>
		/// Default argument of GoToNextSequence meaning "advance by one"; it is never entered as a
		/// state, because scenarioscore never advances.
		/// </summary>
		nextSequence
	}
	[Serializable]
	public class EndlessMode
	{
		public bool isEndlessMode = false;
		/// <summary>
		/// Counted from entering the levelscore stage, not from when the score animation finishes.
		/// </summary>
		public float timeBetweenLevels = 2f; // delay between levelscore display & new level
	}
	
	//------------------------------------------------------------------------------------

	public CharacterController characterController;
	public CharacterCamera characterCamera;
	public TerrainHandler terrainHandler;
	public TerrainBackgroundHandler terrainBackground;
	public PushToStart pushToStart;
	public GameObject cloudParticleSystemObject;
	public SouvenirHandler souvenirHandler;
	public CoinHandler coinHandler;
	public TrafficJamHandler trafficJamHandler;
	public AmbientFader ambientFader;
	public LevelscoreDisplayer levelscoreDisplayer;
	public ScenarioscoreDisplayer scenarioscoreDisplayer;
	public FuelIndicator fuelIndicator;
	public LevelHandler levelHandler;
	public HUD_Tabmenu timesUpTabmenu;
	public FuelCanisterHandler fuelCanisterHandler;
	public string[] levelXMLNames;
	
	public float blackScreenDelay = 1f;
	public float carCanDriveDelay = 2f;
	public float pushToStartFadeInDelay = 2f;
	public float countdownDuration = 1.2f;
	public float finishedRampDuration = 2f;
	public float scenarioscoreStartDelay = 1f; // delay between scenario end and loading scores
	public float timeAfterTimesUp = 4f; // delay between time is out an triggering fuel menu
	
	/// <summary>
	/// Restarted by OnTimeOver, so it measures the grace period before the out-of-fuel menu
	/// appears.
	/// </summary>
	public Timer timesUpTimer = new Timer(); // calls the menu of no fuel left
	public EndlessMode endlessMode = new EndlessMode();
	
	//--------------------------------------------------------------------------------------
	
	private AchievmentHandler achievmentHandler;
	private StoryHandler storyHandler;
	private HighscoreHandler highscoreHandler;
	
	/// <summary>
	/// Restarted on every stage change, so each stage's delay is measured from the moment that
	/// stage was entered.
	/// </summary>
	private Timer sequenceTimer = new Timer();
	private bool playerHasControl = false;
	private bool carCanDrive = false;
	
	private StorySequence currentSequence;
	private bool scenarioIsPlaying = false;
	private bool levelscoreIsDone = false;
	private bool scenarioscoreIsDone = false;
	private bool pushToStartWasFadeIn = false;
	/// <summary>
	/// One-based; GetLevelXMLName subtracts one to index levelXMLNames.
	/// </summary>
	private int currentLevelNumber = 1;
	/// <summary>
	/// Wraps to 0 in loadingNewLevel once it reaches ambientColors.Length.
	/// </summary>
	private int currentEndlessAmbientIndex = 1;
	
	private bool timeIsOver = false;
	private bool timesUpMenuIsActive = false;
	private bool scenarioHasStarted = false;
	
	//--------------------------------------------------------------------------------------

	public bool ScenarioHasStarted { get { return scenarioHasStarted; } }
	/// <summary>
	/// False during the intro, after the ramp is reached and while time is over.
	/// </summary>
	public bool PlayerHasControl { get { return playerHasControl; } }
	public bool CarCanDrive { get { return carCanDrive; } }
	
	//--------------------------------------------------------------------------------------
	
	void Update ()
	{
		HandleStorySequence();
		HandleTimesUp();
		
		#region DEBUG
		
		if (HillrideDebugMode.isDebug && fuelIndicator != null)
		{
			if (Input.GetKeyDown (KeyCode.O))
			{
				fuelIndicator.FillIndicator (0.1f);
			}
			
			if (Input.GetKeyDown (KeyCode.I))
			{
				fuelIndicator.FillIndicator (-0.1f);
			}
		}
		
		#endregion
	}
	
	//--------------------------------------------------------------------------------------
	
	void HandleStorySequence ()
	{
		switch (currentSequence)
		{
			case StorySequence.init:
				timeIsOver = false;
				// Runs every frame while waiting, but only looks up handlers that are still null.
				SearchNecessaryHandlers();
				
				// A missing StoryHandler counts as not loading, so the level can still start;
				// otherwise init repeats each frame until loading ends.
				bool storyHandlerIsntLoading = (storyHandler == null ||
				                                storyHandler.IsLoading == false);
				if (storyHandlerIsntLoading)
				{
					terrainHandler.ResetForNewLevel (endlessMode.isEndlessMode,
					                                 GetLevelXMLName(-1), true);
					terrainBackground.ResetForNewLevel();
					// Keeps the background drawn one render-queue slot before the terrain.
					terrainBackground.SetRenderQueue (terrainHandler.GetRenderQueue() - 1);
					if (highscoreHandler != null)
					{
						highscoreHandler.SearchHighscoreDisplayer();
					}
					coinHandler.PrepareCoinsForNewLevel();
					souvenirHandler.PrepareSouvenirsForNewLevel();
					fuelCanisterHandler.PrepareCanisterForNewLevel();
					trafficJamHandler.SearchTrafficJams();
					fuelIndicator.ResetForNewLevel (levelHandler.Common.totalTime);
					scenarioIsPlaying = true;
					
					GoToNextSequence();
				}
			break;
			case StorySequence.blackScreen:
				if (sequenceTimer.GetTotalTime() >= blackScreenDelay)
				{
					if (storyHandler != null)
					{
						storyHandler.ingameFader.StartFading (IngameFader.FadeDirection.fadeIn, true);
					}
					
					// place camera in start position
					characterController.ActivateCarPhysics (false);
					if (terrainHandler.generator.levelHandler.FirstPart.isFlat)
					{
						characterCamera.ChangeCameraMode (CharacterCamera.CameraMode.main,
														  false);
					}
					else
					{
						characterCamera.ChangeCameraMode (CharacterCamera.CameraMode.first,
														  false);
					}
					
					GoToNextSequence();
				}
			break;
			case StorySequence.fadingDuration:
				if (sequenceTimer.GetTotalTime() >= carCanDriveDelay)
				{
					if (highscoreHandler != null)
					{
						highscoreHandler.FadeIn();
					}
					if (endlessMode.isEndlessMode == false)
					{
						fuelIndicator.FadeIn();
					}
					GoToNextSequence();
				}
			break;
			case StorySequence.waitingForInput:
				// The prompt fades in only once after the delay, but a click is accepted at any
				// time, even before the prompt shows. FadeOut is only called if the prompt was
				// shown.
				if (sequenceTimer.GetTotalTime() >= pushToStartFadeInDelay &&
					pushToStartWasFadeIn == false)
				{
					pushToStart.FadeIn();
					pushToStartWasFadeIn = true;
				}
				
				if (Input.GetMouseButton (0))
				{
					SoundsCollection.PlaySoundFxStatic (SoundsCollection.SoundType.LevelStart);
					
					if (pushToStartWasFadeIn)
					{
						pushToStart.FadeOut();
					}
					pushToStartWasFadeIn = false;
					
					// movement &  interpolation offset
					carCanDrive = true;
					characterController.ActivateCarPhysics (true);
					
					// camera & control begins
					playerHasControl = true;
					scenarioHasStarted = true;
					if (endlessMode.isEndlessMode == false)
					{
						fuelIndicator.StartCounting();
					}
					
					GoToNextSequence();
				}
			break;
			case StorySequence.firstPart:
				// Compares terrain part indices. The camera switches to main once the car is
				// grounded on the main part or any later part.
				if (terrainHandler.GetCurrentGroundedTerrainPartIndex() >=
				    terrainHandler.generator.levelHandler.GetIndexOfMainPart())
				{
					characterCamera.ChangeCameraMode (CharacterCamera.CameraMode.main, false);
					
					GoToNextSequence();
				}
			break;
			case StorySequence.mainGame:
				
				bool reachedLastMainPart = terrainHandler.GetCurrentGroundedTerrainPartIndex() >=
										   terrainHandler.generator.levelHandler.GetIndexOfLastPart();
				if (reachedLastMainPart)
				{
					characterCamera.ChangeCameraMode (CharacterCamera.CameraMode.end, false);
					characterController.PushDownToGround (true);
					
					GoToNextSequence();
				}
			break;
			case StorySequence.lastTerrainPart:
				
				bool reachedRampPart = terrainHandler.GetCurrentGroundedTerrainPartIndex() >=
									   terrainHandler.generator.levelHandler.GetIndexOfRampPart();
				if (reachedRampPart)
				{
					// If fuel ran out earlier, reaching the ramp restores driving. HandleTimesUp
					// also stops once the ramp is reached, so the out-of-fuel menu cannot appear
					// afterwards.
					ResetTimesUpOnRampPassed();
					playerHasControl = false;
					characterCamera.ChangeCameraMode (CharacterCamera.CameraMode.fly, false);
					characterController.PushDownToGround (false);
					terrainBackground.StartFadingOut();
					if (endlessMode.isEndlessMode == false)
					{
						fuelIndicator.StopCounting();
					}
					if (endlessMode.isEndlessMode == false)
					{
						fuelIndicator.FadeOut();
					}
					if (highscoreHandler != null)
					{
						highscoreHandler.FadeOut();
					}
					IndestructibleDominatingGameObject indestructibleDominatingGameObject =
						(IndestructibleDominatingGameObject)FindObjectOfType (
						typeof (IndestructibleDominatingGameObject));
					Debug.Log ("--- Play Video Ad ---");
					indestructibleDominatingGameObject.PlayVideoAd();
					
					GoToNextSequence();
				}
			break;
			case StorySequence.finishedRampDuration:
				if (sequenceTimer.GetTotalTime() >= finishedRampDuration)
				{
					characterController.HoldCharacterInAir (true);
					
					if (achievmentHandler != null)
					{
						// Counts as safe only when the current life count is at least the number
						// of bags.
						bool allBagsAreSafe = characterController.CurrentLifeCount >=
								characterController.bagLifes.bags.Length;
						if (allBagsAreSafe)
						{
							achievmentHandler.MarkAchievmentAsDeserved (
								AchievmentList.Kind.dontLoseABagInAnyLevel);
						}
						
						if (coinHandler != null)
						{
							int numberOfCollectedCoins = coinHandler.NumberOfCollectedCoins;
							Debug.Log ("AchievmentIncrease - Coins: " + numberOfCollectedCoins);
							achievmentHandler.IncreaseCollectAchievment (
								AchievmentList.Kind.collectCoins, numberOfCollectedCoins);
						}
						
						if (fuelCanisterHandler != null)
						{
							int numberOfCollectedFuelCanister = fuelCanisterHandler.NumberOfCollectedCanister;
							Debug.Log ("AchievmentIncrease - Canister: " + numberOfCollectedFuelCanister);
							achievmentHandler.IncreaseCollectAchievment (
								AchievmentList.Kind.collectPetrolCans, numberOfCollectedFuelCanister);
						}
					}
					
					// Outside endless mode, the one-based currentLevelNumber equals the zero-based
					// index of the next level's ambient. With three levels, finishing level 3
					// gives 3 < 3, which is false, so no fade follows the final level.
					if (endlessMode.isEndlessMode)
					{
						ambientFader.StartFading (currentEndlessAmbientIndex);
					}
					else if (currentLevelNumber < levelXMLNames.Length)
					{
						ambientFader.StartFading (currentLevelNumber);
					}
					
					GoToNextSequence();
				}
			break;
			
			case StorySequence.levelscoreFlag:
				// Only one frame is spent here. In endless mode no level score is shown and the
				// flag is set directly; otherwise the stage waits for OnLevelscoreDone.
				if (endlessMode.isEndlessMode)
				{
					levelscoreIsDone = true;
				}
				else
				{
					levelscoreDisplayer.StartAnimation();
				}
				GoToNextSequence();
			break;
			case StorySequence.levelscore:
				if (levelscoreIsDone)
				{
					// In endless mode, for example with timeBetweenLevels 2, the next level loads
					// at least 2 seconds after this stage began, once the flag is set.
					float delay = endlessMode.isEndlessMode ? endlessMode.timeBetweenLevels : 0f;
					if (sequenceTimer.GetTotalTime() >= delay)
					{
						levelscoreIsDone = false;
						
						// After the final level outside endless mode, loadingNewLevel is skipped
						// and the flow jumps straight to the scenario score delay.
						if (currentLevelNumber >= levelXMLNames.Length &&
						    endlessMode.isEndlessMode == false)
						{
							GoToNextSequence (StorySequence.scenarioscoreDelay);
						}
						else
						{
							GoToNextSequence();
						}
					}
				}
			break;
			case StorySequence.loadingNewLevel:
				// After the increment, currentLevelNumber - 1 is the level just finished. With
				// three levels, finishing level 2 gives 2 >= 3, which is false, so
				// levelXMLNames[2] loads next.
				currentLevelNumber++;
				currentEndlessAmbientIndex++;
				// For example, with four ambient colors the index goes 3 → 4 and is reset to 0.
				if (currentEndlessAmbientIndex >= ambientFader.ambientColors.Length)
				{
					currentEndlessAmbientIndex = 0;
				}
				
				if (currentLevelNumber - 1 >= levelXMLNames.Length &&
				    endlessMode.isEndlessMode == false)
				{
					TriggerCallbackForScenarioDone();
				}
				else
				{
					ResetForNewLevel();
					if (highscoreHandler != null)
					{
						highscoreHandler.FadeIn();
					}
					
					// Jumps back to firstPart, skipping the black screen, fade-in and
					// push-to-start stages.
					ReturnToMainGame();
				}
			break;
			
			case StorySequence.scenarioscoreDelay:
				if (sequenceTimer.GetTotalTime() >= scenarioscoreStartDelay)
				{
					// This local lookup shadows the storyHandler field.
					StoryHandler storyHandler = FindObjectOfType (typeof (StoryHandler)) as StoryHandler;
					
					// display scenario score
					if (highscoreHandler != null)
					{
						highscoreHandler.UpdateScenarioBonusscores (-1);
					}
					
					if (storyHandler != null && highscoreHandler != null)
					{
						// scenarioStates is indexed by the one-based scenario number minus one.
						int currentHighscore = storyHandler.storyState.scenarioStates[
							highscoreHandler.highscore.GetScenarioNumber (-1) - 1].score;
						int roundedNewScore = Mathf.RoundToInt (
							highscoreHandler.highscore.GetTotalScenarioscore (-1));
						// An improvement is only reported over a positive earlier score. For
						// example, 1200 → 1500 shows an improvement of 300, while a first
						// completion with a stored 0 shows none.
						if (roundedNewScore > currentHighscore && currentHighscore > 0)
						{
							scenarioscoreDisplayer.scenarioscoreHasImproved = true;
							scenarioscoreDisplayer.improvedScenarioscore = roundedNewScore - currentHighscore;
						}
					}
					
					scenarioscoreIsDone = false;
					scenarioscoreDisplayer.StartAnimation();
					
					if (achievmentHandler != null)
					{
						bool tooktheFastestRoute = characterController.HasTouchedTrafficJam == false;
						if (tooktheFastestRoute)
						{
							achievmentHandler.MarkAchievmentAsDeserved (
								AchievmentList.Kind.driveAroundAllTrafficJams);
						}
						
						if (highscoreHandler != null)
						{
							bool gotAllTheBags = true;
							// Checks the first three levels' scores; each must have at least 5
							// bags on the roof, and the check stops at the first level that falls
							// short.
							for (int i = 0; i < 3; i++)
							{
								float bagsOnRoof = highscoreHandler.highscore.GetLevelscore(
									i, -1).bagsOnRoof;
								if (bagsOnRoof < 5f)
								{
									gotAllTheBags = false;
									break;
								}
							}
							
							if (gotAllTheBags)
							{
								achievmentHandler.MarkAchievmentAsDeserved (
									AchievmentList.Kind.completeGameWithoutLosingBags);
							}
						}
					}
					
					if (storyHandler != null)
					{
						storyHandler.HandleDoneScenarioscore();
					}
					
					// Saving happens after the story handler has handled the finished scenario
					// score.
					SavegameHandler savegameHandler = FindObjectOfType (typeof (SavegameHandler)) as SavegameHandler;
					if (savegameHandler != null)
					{
						savegameHandler.SaveSavegame();
					}
					GoToNextSequence();
				}
			break;
			case StorySequence.scenarioscore:
				// This is the last stage; the machine stays here and only clears the flag set by
				// OnScenarioscoreDone.
				if (scenarioscoreIsDone)
				{
					scenarioscoreIsDone = false;
				}
			break;
		}
	}
	
	//--------------------------------------------------------------------------------------
	
	void ResetForNewLevel()
	{
		terrainHandler.ResetForNewLevel (endlessMode.isEndlessMode, GetLevelXMLName (-1), false);
		terrainBackground.ResetForNewLevel();
		terrainBackground.SetRenderQueue (terrainHandler.GetRenderQueue() - 1);
		coinHandler.PrepareCoinsForNewLevel();
		souvenirHandler.PrepareSouvenirsForNewLevel();
		fuelCanisterHandler.PrepareCanisterForNewLevel();
		trafficJamHandler.SearchTrafficJams();
		
		Vector3 oldPosition = characterController.transform.position;
		// The fly-in position keeps the car's current z. movedAmount is how far the car jumps
		// back, and it is later used to shift the cloud particles.
		Vector3 flyInPosition = new Vector3(
			terrainHandler.generator.levelHandler.Other.flyInPosition.x,
			terrainHandler.generator.levelHandler.Other.flyInPosition.y,
			oldPosition.z);
		Vector3 movedAmount = oldPosition - flyInPosition;
		characterController.transform.position = flyInPosition;
		characterController.HoldCharacterInAir (false);
		// Called right after the teleport and the release from the held-in-air state, before the
		// character and camera are reset.
		characterController.TransferMovements();
		playerHasControl = true;
		
		characterController.ResetForNewLevel();
		characterCamera.ResetForNewLevel();
		if (terrainHandler.generator.levelHandler.FirstPart.isFlat == false)
		{
			characterCamera.ChangeCameraMode (CharacterCamera.CameraMode.first, false);
		}
		else
		{
			characterCamera.ChangeCameraMode (CharacterCamera.CameraMode.main, false);
		}
		characterCamera.UpdateCameraPosition();
		if (highscoreHandler != null)
		{
			highscoreHandler.GoToNextLevel();
		}
		// The fuel indicator is reset with the level's total time. It is faded in and started only
		// outside endless mode, where no fuel limit is shown.
		fuelIndicator.ResetForNewLevel (levelHandler.Common.totalTime);

		if (endlessMode.isEndlessMode == false)
		{
			fuelIndicator.FadeIn();
			fuelIndicator.StartCounting();
		}
		
		// correct position of particles
		List<GameObject> particleSystems = new List<GameObject>();
		particleSystems.AddRange (Global.GetDeepChilds (cloudParticleSystemObject));
		particleSystems.Add (cloudParticleSystemObject);
		
		for (int i = 0; i < particleSystems.Count; i++)
		{
			ParticleSystem particleSystem = particleSystems[i].GetComponent<ParticleSystem>();
			if (particleSystem != null)
			{
				ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particleSystem.particleCount];
				particleSystem.GetParticles (particles);
				for (int j = 0; j < particles.Length; j++)
				{
					// Shifting each particle by the same offset as the car keeps the clouds in
					// place relative to it. For example, with the car going from x 500 to x 10,
					// movedAmount.x is 490 and a particle at x 520 moves to x 30.
					particles[j].position = particles[j].position - movedAmount;
				}
				// Particles are read and written back, because GetParticles fills a copy of the
				// particle data.
				particleSystem.SetParticles (particles, particles.Length);
			}
		}
	}
	
	void GoToNextSequence (StorySequence sequence = StorySequence.nextSequence)
	{
		// Restarting first means timed stages count from their own entry, not from an earlier
		// stage.
		sequenceTimer.Restart();
		if (sequence == StorySequence.nextSequence)
		{
			currentSequence = (StorySequence)(((int)currentSequence) + 1);
		}
		else
		{
			currentSequence = sequence;
		}
	}
	
	void ReturnToMainGame()
	{
		sequenceTimer.Restart();
		currentSequence = StorySequence.firstPart;
	}
	
	void TriggerCallbackForScenarioDone()
	{
		// The scenarioIsPlaying flag, set in init, makes sure OnScenarioComplete is sent at most
		// once per scenario.
		if (scenarioIsPlaying == false)
		{
			return;
		}
		scenarioIsPlaying = false;
		
		StoryHandler storyHandler = FindObjectOfType (typeof (StoryHandler)) as StoryHandler;
		if (storyHandler != null)
		{
			storyHandler.OnScenarioComplete();
		}
	}
	
	void SearchNecessaryHandlers()
	{
		// Any of these handlers may stay null if none is in the scene, so callers check them
		// before use.
		if (achievmentHandler == null)
		{
			achievmentHandler = FindObjectOfType (typeof (AchievmentHandler)) as AchievmentHandler;
		}
		
		if (storyHandler == null)
		{
			storyHandler = FindObjectOfType (typeof (StoryHandler)) as StoryHandler;
		}
		
		if (highscoreHandler == null)
		{
			highscoreHandler = FindObjectOfType (typeof (HighscoreHandler)) as HighscoreHandler;
		}
	}
	
	void HandleTimesUp ()
	{
		// Nothing happens unless OnTimeOver has fired, outside endless mode, and only until the
		// menu has been opened once; this file never clears timesUpMenuIsActive.
		if (timeIsOver == false ||
		    timesUpMenuIsActive ||
		    endlessMode.isEndlessMode)
		{
			return;
		}
		
		if (terrainHandler.GetCurrentGroundedTerrainPartIndex() >= 
		    terrainHandler.generator.levelHandler.GetIndexOfRampPart())
		{
			return;
		}
		
		// With timeAfterTimesUp at 4, the menu opens once timesUpTimer reaches 4. Setting
		// Time.timeScale to 0 then pauses the game.
		if (timesUpTimer.GetTotalTime() >= timeAfterTimesUp)
		{
			timesUpTabmenu.ActivateMenupoint (0);
			timesUpMenuIsActive = true;
			Time.timeScale = 0f;
			SoundsCollection.PlaySoundFxStatic (SoundsCollection.SoundType.OutOfFuel);
		}
	}
	
	string GetLevelXMLName (int levelNumber = -1)
	{
		// Any value ≤ 0 means the current level. For example, with the current level at 2 outside
		// endless mode, levelXMLNames[1] is returned.
		int neededLevelNumber = (levelNumber <= 0 ? currentLevelNumber : levelNumber);
		if (endlessMode.isEndlessMode)
		{
			// Endless mode always builds from the first entry.
			return levelXMLNames[0];
		}
		else
		{
			return levelXMLNames[neededLevelNumber - 1];
		}
	}
	
	void ResetTimesUpOnRampPassed ()
	{
		// Only undoes the effects of OnTimeOver. Full engine power lets the car cross the ramp
		// even when fuel ran out.
		if (timeIsOver == false)
		{
			return;
		}
		timeIsOver = false;
		carCanDrive = true;
		characterController.CurrentEnginePower = 1f;
	}
	
	//--------------------------------------------------------------------------------------
	
	/**
	 *  Callback
	 */
	
	public void OnLevelscoreDone()
	{
		// Polled by the levelscore stage, which clears the flag again when it moves on.
		levelscoreIsDone = true;
	}
	
	
	
	public void OnScenarioscoreDone()
	{
		scenarioscoreIsDone = true;
	}
	
	
	
	public void OnTimeOver ()
	{
		// time is out!
		timeIsOver = true;
		
		// stop player
		playerHasControl = false;
		// Control and driving stay off until the ramp is reached, when ResetTimesUpOnRampPassed
		// restores driving.
		carCanDrive = false;
		
		timesUpTimer.Restart();
	}
}
