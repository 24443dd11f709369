/*
 * Plays the ride scene frame by frame and judges the car, its bags, coins, stunts, the traffic jam
 * and the camera by positions, velocities, animations and the printed log. The helpers build on
 * one another: Ride builds the scene on three levels and runs until the start click is held,
 * Driving releases it and waits for full engine power, and Place, Click, Press, Drop and Coins
 * then move the car or feed input into the next frames. Every test calls Engine.Reset before Ride,
 * so the car field always belongs to the current scene. Sound and achievement checks search the
 * printed text in Printed.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The ride: CharacterController and CharacterCamera as the ride scene (Scenes.BuildRide)
// joins them on the shipped levels, then the rules they rest on. Each test runs in a temp copy of
// Assets/Resources and reads what the game printed (sounds, achievements).
public class RideTests : TempWorld
{
	/// <summary>
	/// Set by Ride, or directly by a test, and read by Place, Click, Drop and Coins, which
	/// therefore need it set first.
	/// </summary>
	CharacterController car;

	/// <summary>
	/// Reads a private instance field by reflection. GetField returns null for a wrong name, so a
	/// misspelt name fails with a null reference and not with a clear message.
	/// </summary>
	static T Field<T>(object target, string name) { return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target); }
	static Animation Ani { get { return Find<CharacterModel>().MeshAni.animation; } }

	static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + ", got " + actual);
	}

	/// <summary>
	/// Expected main-camera position. The car's height between minHeight and maxHeight blends
	/// beginPos into endPos: with 0 and 20 and the car at y 5, the offset is a quarter of the way.
	/// Heights below minHeight or above maxHeight clamp to one end.
	/// </summary>
	static Vector3 MainFraming(CharacterCamera cam, Vector3 car)
	{
		CharacterCamera.ZoomCamera zoom = cam.mainCamera;
		return car + zoom.beginPos + (zoom.endPos - zoom.beginPos) * Mathf.Clamp01((car.y - zoom.minHeight) / (zoom.maxHeight - zoom.minHeight));
	}

	// The ride up to the push to start; the start click stays held (it pushes).
	CharacterController Ride(string firstLevel = "Level1")
	{
		Scenes.BuildRide(new[] { firstLevel, "Level2", "Level3" }, false);
		// 3.2 seconds bring the ride to the moment the car waits to be pushed; the click pressed
		// next is kept held.
		Engine.Run(3.2f);
		Engine.SetMouseButton(0, true);
		Engine.Frame(1f / 60f);
		return car = Find<CharacterController>();
	}

	// Started, the mouse let go, and the engine at full power.
	CharacterController Driving(string firstLevel = "Level1")
	{
		Ride(firstLevel);
		Engine.SetMouseButton(0, false);
		// 3.5 seconds without the mouse are the time Driving allows for the engine to reach full
		// power.
		Engine.Run(3.5f);
		return car;
	}

	// Puts the car at x, that high above the hills, with that velocity.
	void Place(float x, float height, Vector3 velocity)
	{
		float hill = Find<TerrainHandler>().GetHillHeightOnPosition(new Vector3(x, 0f, 0f));
		// The car's z is kept, so only its x and its height over the hill at that x change.
		car.transform.position = new Vector3(x, hill + height, car.transform.position.z);
		car.rigidbody.velocity = velocity;
	}

	static float PartX(int index)
	{
		// Scene objects are named from 1, so part index 2 is Terrain_3.
		return GameObject.Find("Terrain/Terrain_" + (index + 1)).transform.position.x;
	}

	// A click on the car as the main camera shows it.
	void Click()
	{
		// Clicks where the main camera shows the car's collider; the button is down for one frame,
		// then released and given 0.05 s.
		Engine.SetMousePosition(Camera.main.WorldToScreenPoint(car.characterCollider.transform.position));
		Engine.SetMouseButton(0, true);
		Engine.Frame(1f / 60f);
		Engine.SetMouseButton(0, false);
		Engine.Run(0.05f);
	}

	void Press(KeyCode key)
	{
		// Down for one frame, up for one frame, so a key handler sees the press exactly once.
		Engine.SetKey(key, true);
		Engine.Frame(1f / 60f);
		Engine.SetKey(key, false);
		Engine.Frame(1f / 60f);
	}

	// ---- the scenes

	[Fact]
	public void TheEnginePowersUpAndTheCarDrivesItselfForward()
	{
		Engine.Reset();
		Ride();
		Engine.SetMouseButton(0, false);
		float startX = car.transform.position.x;
		// 360 frames at 1/60 s are six seconds; the x velocity must never turn negative during
		// them.
		for (int i = 0; i < 360; i++)
		{
			Engine.Frame(1f / 60f);
			Assert.True(car.rigidbody.velocity.x >= 0f);
		}
		Assert.Equal(1f, car.CurrentEnginePower);
		Assert.Equal(car.slowDownEffect.dragOnDefault, car.rigidbody.drag);
		Assert.True(car.transform.position.x > startX + 10f);
	}

	[Fact]
	public void HoldingTheMousePushesTheCarDownTheHill()
	{
		Engine.Reset();
		Ride();
		Engine.Run(5f);
		// While held, the push drag is used; the second run, released after the same start, must
		// end more than 10 units behind.
		Assert.Equal(car.slowDownEffect.dragOnPush, car.rigidbody.drag);
		float pushed = car.transform.position.x;
		Engine.Reset();
		Ride();
		Engine.SetMouseButton(0, false);
		Engine.Run(5f);
		Assert.True(pushed > car.transform.position.x + 10f);
	}

	[Fact]
	public void AHardLandingLosesABagThatFallsOffAndIsHiddenAfterItsTime()
	{
		Engine.Reset();
		Driving();
		// Index 4 is the fifth bag, the one expected to go on the first loss.
		GameObject bag = car.bagLifes.bags[4];
		// A vertical drop at -60 from 2.5 above the hill counts as a hard landing and costs this
		// bag.
		Place(car.transform.position.x, 2.5f, new Vector3(0f, -60f, 0f));
		Engine.Run(0.2f);
		Assert.Equal(4, car.CurrentLifeCount);
		Assert.Same(car.bagLifes.fallingBagsObject.transform, bag.transform.parent);
		Assert.Contains("Sound: LooseBag", Printed);
		Assert.Contains("Handheld.Vibrate", Printed);
		Assert.True(car.particleSystems.hardCollisionPS.isPlaying);
		Engine.Run(1f);
		// One second later the bag has fallen more than 2 below the car and is still shown; after
		// a further 2.1 s it is hidden.
		Assert.True(bag.transform.position.y < car.transform.position.y - 2f);
		Assert.True(bag.active);
		Engine.Run(2.1f);
		Assert.False(bag.active);
	}

	[Fact]
	public void FiveQuickCoinsStartTheBoostUntilItsTimeRunsOut()
	{
		Engine.Reset();
		Driving();
		for (int i = 1; i <= 5; i++)
		{
			GameObject coin = GameObject.Find("LevelObjects/Coin_" + i);
			// A coin missing from the level is skipped, so the count is checked with >= 5 rather
			// than exactly.
			if (coin == null) continue;
			car.transform.position = coin.transform.position;
			Engine.Run(0.1f);
		}
		Assert.True(Find<CoinHandler>().NumberOfCollectedCoins >= 5);
		Assert.True(Ani.IsPlaying("PimpFadeIn"));
		Assert.False(Find<CharacterModel>().CasesContainer.active);
		Assert.True(car.particleSystems.nitroPS.isPlaying);
		Assert.Contains("Sound: NitroOn", Printed);
		Assert.True(Find<AchievmentHandler>().deserved[(int)AchievmentList.Kind.firstTimePimped]);
		// Seven seconds are enough for the boost to end: the nitro sound stops, the cases come
		// back and the nitro particles stop.
		Engine.Run(7f);
		Assert.Contains("Sound: NitroOff", Printed);
		Assert.True(Find<CharacterModel>().CasesContainer.active);
		Assert.False(car.particleSystems.nitroPS.isPlaying);
	}

	[Fact]
	public void AClickOnTheCarInTheAirPlaysAStuntAndScoresIt()
	{
		Engine.Reset();
		Driving();
		// 20 above the hill with no vertical speed gives 0.5 s of flight before the click, enough
		// for a stunt.
		Place(100f, 20f, new Vector3(5f, 0f, 0f));
		Engine.Run(0.5f);
		Click();
		Assert.Contains("Sound: Stunt", Printed);
		Engine.Run(1.6f);
		Assert.True(Find<AchievmentHandler>().deserved[(int)AchievmentList.Kind.stunts2]);
		// A single stunt scores 100 points in the level score read with (-1, -1).
		Assert.Equal(100f, Find<HighscoreHandler>().highscore.GetLevelscore(-1, -1).points);
	}

	[Fact]
	public void ATrafficJamSlowsAndSwaysTheCarWithBrakeAndHonks()
	{
		Engine.Reset();
		Driving();
		// Half a unit past the jam's start at 40 across, low over the road: the car must be
		// caught, slowed below 15 and moved sideways and turned.
		Place(Find<TrafficJam>().GetInterval().beginX + 0.5f, 0.8f, new Vector3(40f, 0f, 0f));
		Engine.Run(0.5f);
		Assert.True(car.HasTouchedTrafficJam);
		Assert.True(car.rigidbody.velocity.magnitude < 15f);
		Assert.True(car.characterReceiver.transform.position.z < car.transform.position.z - 0.1f);
		Assert.NotEqual(0f, car.characterReceiver.transform.eulerAngles.y);
		Assert.Contains("Sound: JamBrake", Printed);
		Engine.Run(1.5f);
		Assert.Contains("Sound: JamHonk", Printed);
	}

	[Fact]
	public void ALongJumpYippeesScreamsIsApplaudedAndSetsTheRecords()
	{
		Engine.Reset();
		Driving("Level3");
		// Without air drag the 40 by 24 launch carries the car high and long enough for both jump
		// records.
		car.slowDownEffect.dragInAir = 0f;
		Place(60f, 1f, new Vector3(40f, 24f, 0f));
		Engine.Run(6f);
		string sounds = Printed;
		// The sounds must appear in order: liftoff, screaming, then applause.
		Assert.True(sounds.IndexOf("Sound: Liftoff") < sounds.IndexOf("Sound: Screaming"));
		Assert.True(sounds.IndexOf("Sound: Screaming") < sounds.IndexOf("Sound: Applaus"));
		Assert.True(car.MaxJumpHeight > 25f);
		Assert.True(car.MaxTimeInAir > 4f);
		bool[] deserved = Find<AchievmentHandler>().deserved;
		Assert.True(deserved[(int)AchievmentList.Kind.jumpHeight] && deserved[(int)AchievmentList.Kind.timeInAir]);
	}

	[Fact]
	public void EscapePausesTheGameWithThePauseMenu()
	{
		Engine.Reset();
		Driving();
		Engine.SetKey(KeyCode.Escape, true);
		Engine.Frame(1f / 60f);
		// Escape sets timeScale to 0, and the car must then stay put for a second of frames.
		Assert.Equal(0f, Time.timeScale);
		HUD_Tabmenu menu = GameObject.Find("Pause (Panel)").GetComponent<HUD_Tabmenu>();
		Assert.True(menu.buttons[0].active && menu.pages[0].active);
		Assert.False(menu.pages[1].active || menu.pages[2].active);
		Vector3 position = car.transform.position;
		Engine.Run(1f);
		Assert.Equal(position, car.transform.position);
	}

	[Fact]
	public void DebugKeysWorkOnlyInDebugMode()
	{
		Engine.Reset();
		Driving();
		// Without debug mode, S has no effect and all five bags stay.
		Press(KeyCode.S);
		Assert.Equal(5, car.CurrentLifeCount);
		HillrideDebugMode.isDebug = true;
		Press(KeyCode.K);
		Assert.True(car.particleSystems.hardCollisionPS.isPlaying);
		Press(KeyCode.S);
		Assert.Equal(4, car.CurrentLifeCount);
		Press(KeyCode.A);
		Assert.Equal(5, car.CurrentLifeCount);
		// The slowdown is turned off so the right-arrow boost is the only change in speed.
		car.slowDownEffect.active = false;
		float speed = car.rigidbody.velocity.x;
		Engine.SetKey(KeyCode.RightArrow, true);
		Engine.Run(0.5f);
		Engine.SetKey(KeyCode.RightArrow, false);
		Assert.True(car.rigidbody.velocity.x > speed + 4f);
		Press(KeyCode.M);
		Vector3 frozen = Camera.main.transform.position;
		Engine.Run(0.5f);
		// After M the camera stays where it was while frames run.
		Assert.Equal(frozen, Camera.main.transform.position);
	}

	[Fact]
	public void TheDebugLabelShowsTheCarsAirTimeAndHeightsInDebugMode()
	{
		Engine.Reset();
		HillrideDebugMode.isDebug = true;
		Ride();
		// With debug mode on before Ride, the label already shows the air-time and jump-height
		// values.
		string text = Find<ScenarioDebugLabel>().label.text;
		Assert.StartsWith("CurrentTimeInAir:", text);
		Assert.Contains("MaxJumpHeight:", text);
	}

	[Fact]
	public void TheFirstLevelPutsTheCarOnTheGroundAtItsStart()
	{
		Engine.Reset();
		Scenes.BuildRide(new[] { "Level1" }, false);
		Engine.Frame(1f / 60f);
		car = Find<CharacterController>();
		Vector3 position = car.transform.position;
		Assert.Equal(Find<LevelHandler>().Other.groundStartPosition.x, position.x);
		float hill = Find<TerrainHandler>().GetHillHeightOnPosition(position);
		// The car starts half its sphere radius above the hill, to three decimals, with the
		// receiver at the same position.
		Assert.Equal(hill + car.GetComponent<SphereCollider>().radius / 2f, position.y, 3);
		Assert.Equal(position, car.characterReceiver.transform.position);
	}

	[Fact]
	public void TheCameraFramesMainThenEndThenFlyAndTheBackgroundFollows()
	{
		Engine.Reset();
		Driving();
		CharacterCamera cam = Find<CharacterCamera>();
		Near(MainFraming(cam, car.transform.position), cam.transform.position);

		LevelHandler level = Find<LevelHandler>();
		// Just past the start of the last part the end framing follows the car's x and the hill's
		// zero height; on the ramp the fly framing follows the car itself.
		Place(PartX(level.GetIndexOfLastPart()) + 1f, 0.8f, new Vector3(4f, 0f, 0f));
		Engine.Run(2.1f);
		Vector3 p = car.transform.position;
		Near(new Vector3(p.x, Find<TerrainHandler>().GetHillZeroHeightOnPosition(p.x), 0f) + cam.endCamera.pos, cam.transform.position);

		Place(PartX(level.GetIndexOfRampPart()) + 1f, 0.8f, new Vector3(4f, 0f, 0f));
		Engine.Run(1.1f);
		Near(car.transform.position + cam.flyCamera.pos, cam.transform.position);
		// The background stays at the camera's height plus endPosOffset.y.
		Assert.Equal(cam.transform.position.y + level.Background.endPosOffset.y, Find<TerrainBackgroundHandler>().transform.position.y, 3);
	}

	[Fact]
	public void TheFirstCameraSwitchesBetweenGroundedAndFlyFramingOnTheStartParts()
	{
		Engine.Reset();
		Ride();
		Engine.SetMouseButton(0, false);
		CharacterCamera cam = Find<CharacterCamera>();
		// The first mode is forced; with the car on the ground the camera uses groundPos above the
		// hill's zero height at the car's x.
		cam.ChangeCameraMode(CharacterCamera.CameraMode.first, true);
		Engine.Run(0.6f);
		Vector3 p = car.transform.position;
		Near(new Vector3(p.x, Find<TerrainHandler>().GetHillZeroHeightOnPosition(p.x), 0f) + cam.firstCamera.groundPos, cam.transform.position);
		// The switch compares the hill's height under the car with groundHeight: a hill above it flies.
		cam.firstCamera.groundHeight = Find<TerrainHandler>().GetHillHeightOnPosition(p) - 5f;
		Engine.Run(0.6f);
		Near(car.transform.position + cam.firstCamera.flyPos, cam.transform.position);
	}

	// ---- the rules

	[Fact]
	public void HillQueriesReadThePartUnderXAndTheLaterPartAtAnEdge()
	{
		Engine.Reset();
		Ride();
		TerrainHandler terrain = Find<TerrainHandler>();
		int last = Find<LevelHandler>().GetTotalNumberOfTerrainParts() - 1;
		// Before the terrain the index is -1; just left of part 2's x it is part 1, exactly at the
		// edge it is part 2, and past the last part it stays the last.
		float[] xs = { -1000f, PartX(2) - 0.01f, PartX(2), PartX(last) + 1f, 100000f };
		int[] parts = { -1, 1, 2, last, last };
		for (int i = 0; i < xs.Length; i++)
		{
			car.transform.position = new Vector3(xs[i], 5f, -1f);
			Assert.Equal(parts[i], terrain.GetCurrentGroundedTerrainPartIndex());
		}
		// Between two surface points (the collider's columns) of a main part: linear, along the segment.
		Transform main = GameObject.Find("Terrain/Terrain_5").transform;
		Vector3[] columns = main.GetComponent<MeshCollider>().sharedMesh.vertices;
		// Collider vertices 3 and 5 of Terrain_5, in world coordinates, bound the segment whose
		// midpoint is checked.
		Vector3 a = main.position + columns[3], b = main.position + columns[5];
		// Halfway in x between them the height is the mean of their two heights, and the direction
		// is their normalised difference.
		Assert.Equal((a.y + b.y) / 2f, terrain.GetHillHeightOnPosition(new Vector3((a.x + b.x) / 2f, 0f, 0f)), 3);
		Near((b - a).normalized, terrain.GetHillDirection((a.x + b.x) / 2f));
		Assert.Equal(0f, terrain.GetHillZeroHeightOnPosition(a.x), 3);
	}

	[Fact]
	public void TerrainZeroGoesBeforeTerrainOneAndNeighbourPartsAlternate()
	{
		Engine.Reset();
		Ride();
		for (int i = 0; i < 4; i++)
			Assert.Equal(i % 2, GameObject.Find("Terrain/Terrain_" + (i + 1)).GetComponent<SceneTerrainPart>().sceneTerrainIndex);
		car.MarkAsTerrainGrounded(0, false);
		car.MarkAsTerrainGrounded(1, false);
		// With neither terrain touched the car records -1; touching 1 records 1, touching 0 then
		// wins, and leaving 0 falls back to 1, which is still touched.
		Assert.Equal(-1, Field<int>(car, "groundedOnTerrain"));
		car.MarkAsTerrainGrounded(1, true);
		Assert.Equal(1, Field<int>(car, "groundedOnTerrain"));
		car.MarkAsTerrainGrounded(0, true);
		Assert.Equal(0, Field<int>(car, "groundedOnTerrain"));
		car.MarkAsTerrainGrounded(0, false);
		Assert.Equal(1, Field<int>(car, "groundedOnTerrain"));
	}

	int Drop(Vector3 velocity)
	{
		Place(car.transform.position.x, 2.5f, velocity);
		Engine.Run(0.3f);
		return car.CurrentLifeCount;
	}

	[Fact]
	public void BagsFallOnlyOnStrongImpactsAlmostStraightIntoTheHillAndNotWhileBoosted()
	{
		Engine.Reset();
		Driving();
		// Lifes: a -60 vertical drop costs one (5 to 4) without the landing sound; -30 costs
		// nothing but plays it; (30, -52) strikes at an angle and costs nothing; after five quick
		// coins the boost keeps a -60 drop from costing one.
		Assert.Equal(4, Drop(new Vector3(0f, -60f, 0f)));
		Assert.DoesNotContain("Sound: Landing", Printed);
		Assert.Equal(4, Drop(new Vector3(0f, -30f, 0f)));
		Assert.Contains("Sound: Landing", Printed);
		Assert.Equal(4, Drop(new Vector3(30f, -52f, 0f)));
		for (int i = 0; i < 5; i++)
		{
			car.ReportCoin();
			Engine.Run(0.1f);
		}
		Assert.Equal(4, Drop(new Vector3(0f, -60f, 0f)));
	}

	void Coins(int count, float gap)
	{
		for (int i = 0; i < count; i++)
		{
			car.ReportCoin();
			Engine.Run(gap);
		}
	}

	[Fact]
	public void CoinsStartTheBoostOnlyInAQuickStreakBeforeTheLastPart()
	{
		Engine.Reset();
		Driving();
		// Coins 30 apart in time, 0.3 s, stay in a streak, but the extra 0.3 s after the fourth
		// makes a 0.6 s gap that starts a new one. The fifth coin of the second run of four then
		// starts the boost.
		Coins(4, 0.3f);
		Engine.Run(0.3f);
		Coins(4, 0.3f);
		Assert.False(Ani.IsPlaying("PimpFadeIn"));
		Coins(1, 0.1f);
		Assert.True(Ani.IsPlaying("PimpFadeIn"));

		Engine.Reset();
		Driving();
		// On the last part five quick coins do not start the boost.
		Place(PartX(Find<LevelHandler>().GetIndexOfLastPart()) + 1f, 0.8f, new Vector3(4f, 0f, 0f));
		Coins(5, 0.1f);
		Assert.False(Ani.IsPlaying("PimpFadeIn"));
	}

	[Fact]
	public void StuntsNeedTheMinimumFlyTimeCountUpToThreeAndCostABagOnLanding()
	{
		Engine.Reset();
		Driving();
		Place(100f, 30f, new Vector3(5f, 0f, 0f));
		// One frame after being placed the car has not flown long enough, so the click gives no
		// stunt.
		Engine.Frame(1f / 60f);
		Click();
		Engine.Run(0.5f);
		Assert.DoesNotContain("Sound: Stunt", Printed);

		for (int i = 0; i < 4; i++)
		{
			Click();
			Engine.Run(1.6f);
		}
		bool[] deserved = Find<AchievmentHandler>().deserved;
		Assert.True(deserved[(int)AchievmentList.Kind.stunts2] && deserved[(int)AchievmentList.Kind.stunts3] && deserved[(int)AchievmentList.Kind.stunts4]);
		Highscore.Levelscore score = Find<HighscoreHandler>().highscore.GetLevelscore(-1, -1);
		// Four stunts in a row score 100, 200, 300 and 300: the factor counts up to three and
		// stays there, 900 in all.
		Assert.Equal(100f * (1 + 2 + 3 + 3), score.points);

		Click();
		// Landing during a stunt stops the animation and costs a bag, and the score stays at 900.
		Place(car.transform.position.x, 2.5f, new Vector3(4f, -20f, 0f));
		Engine.Run(0.2f);
		Assert.False(Ani.isPlaying);
		Assert.Equal(4, car.CurrentLifeCount);
		Assert.Equal(900f, score.points);
	}

	[Fact]
	public void AJamSpansItsColliderAndCatchesOnlyACarNearTheRoad()
	{
		Engine.Reset();
		Driving();
		TrafficJam jam = Find<TrafficJam>();
		TrafficJam.Interval interval = jam.GetInterval();
		Assert.Equal(jam.collider.bounds.min.x, interval.beginX);
		Assert.Equal(jam.collider.bounds.max.x, interval.endX);
		// Three units above the jam's height the car passes without being caught; 0.8 above the
		// road it is caught.
		Place(interval.beginX + 5f, car.trafficJamSettings.TrafficJamHeight + 3f, new Vector3(10f, 0f, 0f));
		Engine.Run(0.3f);
		Assert.False(car.HasTouchedTrafficJam);
		Place(interval.beginX + 5f, 0.8f, new Vector3(10f, 0f, 0f));
		Engine.Run(0.1f);
		Assert.True(car.HasTouchedTrafficJam);
	}

	[Fact]
	public void JamBrakingNeverTakesTheSpeedBelowTheAutoDriveMinimum()
	{
		Engine.Reset();
		Driving();
		car.slowDownEffect.active = false;
		car.trafficJamSettings.speedDecreasing = 100f;
		float x = Find<TrafficJam>().GetInterval().beginX + 5f;
		Place(x, 0.8f, new Vector3(10f, 0f, 0f));
		// With speedDecreasing 100 a single 0.02 s frame brings 10 below 8.5, yet from 5 the speed
		// stays above 4.5, so the floor lies between 4.5 and 5.
		Engine.Frame(0.02f);
		Assert.True(car.rigidbody.velocity.magnitude < 8.5f);
		Place(x, 0.8f, new Vector3(5f, 0f, 0f));
		Engine.Frame(0.02f);
		Assert.True(car.rigidbody.velocity.magnitude > 4.5f);
	}

	[Fact]
	public void CameraBlendsEaseFromTheOldFramingAndEndOnTheNew()
	{
		Engine.Reset();
		Ride();
		Engine.SetMouseButton(0, false);
		CharacterCamera cam = Find<CharacterCamera>();
		// At flyToMain 0.5 the blend from fly to main takes two seconds: after one it sits halfway
		// between the two framings, after two on the main framing.
		cam.fadeSpeeds.flyToMain = 0.5f;
		cam.ChangeCameraMode(CharacterCamera.CameraMode.fly, true);
		Engine.Frame(1f / 60f);
		Near(car.transform.position + cam.flyCamera.pos, cam.transform.position);
		cam.ChangeCameraMode(CharacterCamera.CameraMode.main);
		Engine.Run(1f);
		Vector3 p = car.transform.position;
		Near((p + cam.flyCamera.pos + MainFraming(cam, p)) / 2f, cam.transform.position);
		Engine.Run(1f);
		Near(MainFraming(cam, car.transform.position), cam.transform.position);
	}

	[Fact]
	public void TheMainCameraStopsRisingAboveMaxHeight()
	{
		Engine.Reset();
		Ride();
		Engine.SetMouseButton(0, false);
		CharacterCamera cam = Find<CharacterCamera>();
		foreach (float height in new[] { 40f, 60f })
		{
			Place(car.transform.position.x, height, Vector3.zero);
			Engine.Frame(1f / 60f);
			// Both 40 and 60 lie above maxHeight, so the camera's y is maxHeight plus endPos.y in
			// each case and no longer follows the car upward.
			Assert.Equal(cam.mainCamera.maxHeight + cam.mainCamera.endPos.y, cam.transform.position.y, 3);
		}
	}
}
