// The ride scene, as the scene file would hold it: the car (CharacterController with its model,
// bags, colliders and particle systems), the main and 2D cameras, the terrain (TerrainHandler with
// the level tools), the background hills, the sounds, the pause menu, the pick-up handlers, the
// clouds, the debug label and the ScenarioHandler linking them. AddStory (RideSceneStory.cs) adds
// the story HUD and sets the ScenarioHandler's story fields. Art and sounds are blank placeholders.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Wires the scene from the bottom up: level tools, terrain handler, car, cameras, background,
	/// sounds, pause menu and handlers, then the ScenarioHandler that links them, and last the
	/// level-objects prefab, which needs the wired TerrainHandler. At least one level name is
	/// needed, since the first is read at the end.
	/// </summary>
	public static void BuildRide(string[] levelNames, bool endless)
	{
		// ---- level tools and resources
		Material terrainMaterial = new Material("TerrainMaterial");
		Material backgroundMaterial = new Material("BackgroundMaterial");
		GameObject levelObjectsPrefab = new GameObject("LevelObjects");

		// The prefab registered here is still empty; BuildLevelObjects fills it at the end of
		// BuildRide.
		ResourceManager resourceManager = new GameObject("ResourceManager").AddComponent<ResourceManager>();
		resourceManager.materials = new Material[] { terrainMaterial, backgroundMaterial };
		resourceManager.levelObjects = new GameObject[] { levelObjectsPrefab };

		// Handler, generator and exporter share one object, and the generator and exporter point
		// at the same LevelHandler.
		GameObject level = new GameObject("Level");
		LevelHandler levelHandler = level.AddComponent<LevelHandler>();
		TerrainGenerator generator = level.AddComponent<TerrainGenerator>();
		generator.levelHandler = levelHandler;
		generator.terrainPhysicMaterial = new PhysicMaterial("TerrainPhysicMaterial");
		LevelExporter exporter = level.AddComponent<LevelExporter>();
		exporter.levelHandler = levelHandler;
		exporter.generator = generator;

		TerrainHandler terrainHandler = new GameObject("Terrain").AddComponent<TerrainHandler>();
		terrainHandler.generator = generator;
		terrainHandler.levelExporter = exporter;

		// ---- the car: physics body, model (on the receiver), click collider
		GameObject car = new GameObject("Car");
		// The car starts 5 units up at z -1, the depth at which BuildLevelObjects places the
		// pick-ups and the traffic jam.
		car.transform.position = new Vector3(0.0f, 5.0f, -1.0f);
		Rigidbody carBody = car.AddComponent<Rigidbody>();
		car.AddComponent<SphereCollider>().radius = 0.75f;
		CharacterController controller = car.AddComponent<CharacterController>();
		terrainHandler.characterController = controller;

		// The model hangs under a separate receiver object, not under the physics body, and the
		// controller is given both.
		GameObject receiver = new GameObject("CharacterReceiver");
		GameObject model = Global.CreateEmptyGameObject(receiver, "CharacterModel");
		CharacterModel characterModel = model.AddComponent<CharacterModel>();
		GameObject meshAni = Global.CreateEmptyGameObject(model, "MeshAni");
		Animation animation = meshAni.AddComponent<Animation>();
		// Parallel arrays: clip i lasts lengths[i] seconds, e.g. Stunt3 1.2; the stub
		// AnimationState stops a clip once its time reaches this length, so these numbers set how
		// long each animation plays.
		string[] clips = { "Stunt1", "Stunt2", "Stunt3", "Stunt4", "Stunt5", "PimpFadeIn", "PimpFadeOut" };
		float[] lengths = { 1.0f, 1.0f, 1.2f, 1.2f, 1.5f, 0.5f, 0.5f };
		for (int i = 0; i < clips.Length; i++)
		{
			animation.AddClip(new AnimationClip { name = clips[i], length = lengths[i] }, clips[i]);
		}
		characterModel.MeshAni = meshAni;

		GameObject cases = Global.CreateEmptyGameObject(meshAni, "CasesContainer");
		characterModel.CasesContainer = cases;
		GameObject[] bags = new GameObject[5];
		// Bag i sits at local x = -1 + 0.5i, so the five bags span -1 to 1 at height 1; each hangs
		// from the car's body on a hinge about z, swinging in the x-y plane.
		for (int i = 0; i < bags.Length; i++)
		{
			bags[i] = Global.CreateEmptyGameObject(cases, "Bag" + (i + 1));
			bags[i].transform.localPosition = new Vector3(-1.0f + 0.5f * i, 1.0f, 0.0f);
			bags[i].AddComponent<Rigidbody>();
			HingeJoint joint = bags[i].AddComponent<HingeJoint>();
			joint.connectedBody = carBody;
			joint.axis = new Vector3(0.0f, 0.0f, 1.0f);
			bags[i].AddComponent<DisableWithTimer>().time = 3.0f;
		}
		controller.bagLifes.bags = bags;
		controller.bagLifes.fallingBagsObject = new GameObject("FallingBags");

		controller.pimpCarSettings.objPimpOff = Global.CreateEmptyGameObject(meshAni, "PimpOff");
		controller.pimpCarSettings.objPimpOn = Global.CreateEmptyGameObject(meshAni, "PimpOn");
		controller.particleSystems.hardCollisionPS = Global.CreateEmptyGameObject(model, "HardCollisionPS").AddComponent<ParticleSystem>();
		controller.particleSystems.pimpOnPS = Global.CreateEmptyGameObject(model, "PimpOnPS").AddComponent<ParticleSystem>();
		controller.particleSystems.pimpOffPS = Global.CreateEmptyGameObject(model, "PimpOffPS").AddComponent<ParticleSystem>();
		controller.particleSystems.nitroPS = Global.CreateEmptyGameObject(model, "NitroPS").AddComponent<ParticleSystem>();

		GameObject characterCollider = new GameObject("CharacterCollider");
		// A trigger twice the radius of the car's own 0.75 sphere, on its own root object, handed
		// to the controller as its stunt collider.
		SphereCollider stuntCollider = characterCollider.AddComponent<SphereCollider>();
		stuntCollider.radius = 1.5f;
		stuntCollider.isTrigger = true;

		controller.characterModel = model;
		controller.characterReceiver = receiver;
		controller.characterCollider = characterCollider;
		controller.stuntSettings.carStuntCollider = stuntCollider;
		controller.terrainHandler = terrainHandler;
		controller.modelDefaultRotation = new Vector3(0.0f, 0.0f, 0.0f);

		// ---- cameras and the out-of-field graphic
		GameObject mainCameraObject = new GameObject("Main Camera");
		// The tag makes this Camera.main, which the host's mouse command uses to project objects
		// to the screen.
		mainCameraObject.tag = "MainCamera";
		Camera camera3D = mainCameraObject.AddComponent<Camera>();
		CharacterCamera characterCamera = mainCameraObject.AddComponent<CharacterCamera>();
		characterCamera.characterController = controller;
		characterCamera.terrainHandler = terrainHandler;
		// Every camera position below has negative z and every look-at point z = 0, so the cameras
		// view the ride from the front with the background at z 40 behind it.
		characterCamera.startCamera.pos = new Vector3(0.0f, 2.0f, -12.0f);
		characterCamera.startCamera.lookAt = new Vector3(0.0f, 1.0f, 0.0f);
		characterCamera.firstCamera.groundHeight = 10.0f;
		characterCamera.firstCamera.groundPos = new Vector3(6.0f, 5.0f, -22.0f);
		characterCamera.firstCamera.groundLookAt = new Vector3(6.0f, 2.0f, 0.0f);
		characterCamera.firstCamera.flyPos = new Vector3(3.0f, 3.0f, -28.0f);
		characterCamera.firstCamera.flyLookAt = new Vector3(3.0f, 0.0f, 0.0f);
		characterCamera.firstCamera.fadeSpeed = 2.0f;
		characterCamera.mainCamera.minHeight = 0.0f;
		characterCamera.mainCamera.maxHeight = 20.0f;
		characterCamera.mainCamera.beginPos = new Vector3(6.0f, 3.0f, -20.0f);
		characterCamera.mainCamera.endPos = new Vector3(8.0f, 6.0f, -35.0f);
		characterCamera.mainCamera.beginLookAt = new Vector3(6.0f, 1.0f, 0.0f);
		characterCamera.mainCamera.endLookAt = new Vector3(8.0f, -2.0f, 0.0f);
		characterCamera.endCamera.pos = new Vector3(0.0f, 8.0f, -30.0f);
		characterCamera.endCamera.lookAt = new Vector3(6.0f, 3.0f, 0.0f);
		characterCamera.flyCamera.pos = new Vector3(-4.0f, 4.0f, -25.0f);
		characterCamera.flyCamera.lookAt = new Vector3(2.0f, 0.0f, 0.0f);
		characterCamera.fadeSpeeds.startToMain = 1.0f;
		characterCamera.fadeSpeeds.mainToLast = 0.5f;
		characterCamera.fadeSpeeds.lastToFly = 1.0f;
		characterCamera.fadeSpeeds.flyToMain = 1.0f;
		characterCamera.fadeSpeeds.flyToFirst = 1.0f;

		// The 2D (HUD) camera looks at its own place far from the hills.
		GameObject camera2DObject = new GameObject("2D Camera");
		camera2DObject.transform.position = new Vector3(0.0f, -1000.0f, -10.0f);
		Camera camera2D = camera2DObject.AddComponent<Camera>();

		// One 2 by 2 by 0.5 trigger box serves both the OutOfFieldController, as its graphic, and
		// the car, as stuntSettings.oofCollider.
		GameObject oofGraphic = new GameObject("OutOfField (Graphic)");
		BoxCollider oofCollider = oofGraphic.AddComponent<BoxCollider>();
		oofCollider.size = new Vector3(2.0f, 2.0f, 0.5f);
		oofCollider.isTrigger = true;
		OutOfFieldController oofController = new GameObject("OutOfField").AddComponent<OutOfFieldController>();
		oofController.characterController = controller;
		oofController.camera3D = camera3D;
		oofController.camera2D = camera2D;
		oofController.graphic = oofGraphic;

		controller.camera3D = camera3D;
		controller.camera2D = camera2D;
		controller.oofController = oofController;
		controller.stuntSettings.oofCollider = oofCollider;

		// ---- background hills
		GameObject background = new GameObject("Background");
		// At z 40 the hills lie well behind the car's plane at z -1 as the cameras see it.
		background.transform.position = new Vector3(0.0f, 0.0f, 40.0f);
		TerrainBackgroundHandler backgroundHandler = background.AddComponent<TerrainBackgroundHandler>();
		backgroundHandler.generator = generator;
		backgroundHandler.characterController = controller;
		characterCamera.terrainBackgroundHandler = backgroundHandler;

		AddSounds();

		// ---- pause menu: the panel stays active (the car finds it by name), its buttons and pages
		// show on pause
		GameObject pausePanel = new GameObject("Pause (Panel)");
		HUD_Tabmenu pauseTabmenu = pausePanel.AddComponent<HUD_Tabmenu>();
		string[] menupoints = { "Resume", "Options", "Mainmenu" };
		pauseTabmenu.buttons = new GameObject[menupoints.Length];
		pauseTabmenu.pages = new GameObject[menupoints.Length];
		// Buttons and pages pair by index with menupoints, named e.g. "Options (Button)" and
		// "Options (Page)", the names the host's send command finds them by; all start inactive.
		for (int i = 0; i < menupoints.Length; i++)
		{
			pauseTabmenu.buttons[i] = Global.CreateEmptyGameObject(pausePanel, menupoints[i] + " (Button)");
			pauseTabmenu.pages[i] = Global.CreateEmptyGameObject(pausePanel, menupoints[i] + " (Page)");
			pauseTabmenu.buttons[i].active = false;
			pauseTabmenu.pages[i].active = false;
		}
		Pausemenu pausemenu = new GameObject("Pausemenu").AddComponent<Pausemenu>();
		pausemenu.pausePanel = pausePanel;

		new GameObject("Options").AddComponent<OptionState>();

		GameObject debugLabelObject = new GameObject("DebugLabel");
		debugLabelObject.AddComponent<ScenarioDebugLabel>().label = debugLabelObject.AddComponent<UILabel>();

		// ---- pick-ups, traffic jams, clouds, ads
		GameObject handlers = new GameObject("Handlers");
		// All four handlers share one object; the coin, fuel and souvenir handlers get the car,
		// the traffic-jam handler gets nothing here.
		TrafficJamHandler trafficJamHandler = handlers.AddComponent<TrafficJamHandler>();
		CoinHandler coinHandler = handlers.AddComponent<CoinHandler>();
		coinHandler.characterController = controller;
		FuelCanisterHandler fuelCanisterHandler = handlers.AddComponent<FuelCanisterHandler>();
		fuelCanisterHandler.characterController = controller;
		SouvenirHandler souvenirHandler = handlers.AddComponent<SouvenirHandler>();
		souvenirHandler.characterController = controller;

		GameObject clouds = new GameObject("Clouds");
		clouds.transform.position = new Vector3(0.0f, 20.0f, 20.0f);
		clouds.AddComponent<ParticleSystem>();
		Global.CreateEmptyGameObject(clouds, "FarClouds").AddComponent<ParticleSystem>();

		// The host's send command reaches this plugin by the object name "GANSdkPlugin".
		new GameObject("GANSdkPlugin").AddComponent<GANSdkPlugin>();
		new GameObject("IndestructibleDominatingGameObject").AddComponent<IndestructibleDominatingGameObject>();

		// ---- the scenario
		ScenarioHandler scenario = new GameObject("ScenarioHandler").AddComponent<ScenarioHandler>();
		scenario.characterController = controller;
		scenario.characterCamera = characterCamera;
		scenario.terrainHandler = terrainHandler;
		scenario.terrainBackground = backgroundHandler;
		scenario.cloudParticleSystemObject = clouds;
		scenario.souvenirHandler = souvenirHandler;
		scenario.coinHandler = coinHandler;
		scenario.trafficJamHandler = trafficJamHandler;
		scenario.levelHandler = levelHandler;
		scenario.fuelCanisterHandler = fuelCanisterHandler;
		scenario.levelXMLNames = levelNames;
		scenario.endlessMode.isEndlessMode = endless;
		controller.scenarioHandler = scenario;
		characterCamera.scenarioHandler = scenario;

		// Order matters: the fuel indicator is read from the scenario only after AddStory has set
		// its story fields.
		AddStory(scenario);
		fuelCanisterHandler.fuelIndicator = scenario.fuelIndicator;

		// Runs last, with the terrain handler fully wired, and only for the first level.
		BuildLevelObjects(levelObjectsPrefab, terrainHandler, levelNames[0], endless);
	}

	static partial void AddStory(ScenarioHandler scenario);

	/// <summary>
	/// The level-objects prefab, laid out on the first level's hills as a designer would place it:
	/// a row of coins, fuel canisters, a souvenir and a traffic jam. The terrain is built once here
	/// to read the heights (the scenario rebuilds it when the ride starts), and the prefab is kept
	/// inactive, being an asset.
	/// </summary>
	static void BuildLevelObjects(GameObject prefab, TerrainHandler terrainHandler, string levelName, bool endless)
	{
		// Names and xs pair by index: six coins 1.5 apart from x 60 to 67.5, fuel canisters at 100
		// and 200, the souvenir at 130; the jam below sits at 162.5, between the souvenir and the
		// second canister.
		string[] names = { "Coin_1", "Coin_2", "Coin_3", "Coin_4", "Coin_5", "Coin_6", "FuelCanister_1", "Souvenir", "FuelCanister_2" };
		float[] xs = { 60.0f, 61.5f, 63.0f, 64.5f, 66.0f, 67.5f, 100.0f, 130.0f, 200.0f };

		// GameObject.Find, which in Unity skips inactive objects, runs only after the prefab is
		// inactive.
		prefab.active = false;
		terrainHandler.ResetForNewLevel(endless, levelName, false);
		Object.DestroyImmediate(GameObject.Find("LevelObjects"));

		for (int i = 0; i < names.Length; i++)
		{
			GameObject pickup = Global.CreateEmptyGameObject(prefab, names[i]);
			// Each pick-up floats 1 unit above the hill at its x, on the car's plane z -1: a hill
			// height of 3 at x 60 puts Coin_1 at (60, 4, -1).
			pickup.transform.position = new Vector3(xs[i], terrainHandler.GetHillHeightOnPosition(new Vector3(xs[i], 0.0f, 0.0f)) + 1.0f, -1.0f);
		}

		GameObject jam = Global.CreateEmptyGameObject(prefab, "TrafficJam");
		// Unlike the pick-ups, the jam stands right on the hill.
		jam.transform.position = new Vector3(162.5f, terrainHandler.GetHillHeightOnPosition(new Vector3(162.5f, 0.0f, 0.0f)), -1.0f);
		jam.layer = 2;	// Ignore Raycast: the car measures its height above the hills through it
		jam.AddComponent<TrafficJam>().numCars = 4;
		BoxCollider jamCollider = jam.AddComponent<BoxCollider>();
		// 25 wide along x, the trigger spans x 150 to 175 around the jam.
		jamCollider.size = new Vector3(25.0f, 4.0f, 4.0f);
		jamCollider.isTrigger = true;

		// Clears the own active flag of every child added above as well, not only the prefab's.
		prefab.SetActiveRecursively(false);
	}

	// The sounds: a blank clip named after each SoundType, and the nitro loop.
	static void AddSounds()
	{
		GameObject sounds = new GameObject("Sounds");
		SoundsCollection soundsCollection = sounds.AddComponent<SoundsCollection>();
		soundsCollection.fxSource = sounds.AddComponent<AudioSource>();
		// Enum.GetNames lists names in value order, which for SoundType is declaration order, so
		// clips[i] is the clip for SoundType i, the indexing PlaySoundFx relies on.
		string[] soundNames = System.Enum.GetNames(typeof(SoundsCollection.SoundType));
		soundsCollection.clips = new AudioClip[soundNames.Length];
		for (int i = 0; i < soundNames.Length; i++)
		{
			soundsCollection.clips[i] = new AudioClip { name = soundNames[i], length = 1.0f };
		}
		soundsCollection.nitroClip = new AudioClip { name = "NitroLoop", length = 2.0f };
		soundsCollection.nitroSource = Global.CreateEmptyGameObject(sounds, "NitroSound").AddComponent<AudioSource>();
		// Starts silent; StartNitroSound sets 0 again before playing and fades up from there.
		soundsCollection.nitroSource.volume = 0.0f;
	}
}
