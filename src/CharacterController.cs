/*
 * Drives a hill-riding car as a Unity physics body. Per-frame work in Update ramps engine power,
 * smooths the visual tilt, copies the body's pose onto the model and collider, reads mouse input
 * and runs the pimp transformation. Physics work in FixedUpdate consumes that input to start
 * stunts, apply down-force, drag, speed caps, traffic-jam braking and auto-drive, and to arm sound
 * cues and records. Collision callers report terrain hits through MarkAsTerrainCollided and
 * MarkAsTerrainGrounded, which can knock off bags (lives) that ResetBags restores from a snapshot
 * taken in Start. Start must run before ResetBags or the pimp fade-out, since both read that
 * snapshot.
 */
using UnityEngine;

public class CharacterController : MonoBehaviour
{
	#region Serializable Properties
	
	/// <summary>
	/// Tuning for the traffic-jam zone: the per-second speed cut, the sideways dodge offset on Z,
	/// the height band above the hill that counts as being in the jam, and the yaw wobble that
	/// fades as speed rises toward maxFadeSpeed.
	/// </summary>
	[System.Serializable]
	public class TrafficJamSettings
	{
		public bool		active					= true;
		public float	speedDecreasing			= 100.0f;
		public float	doudgeZPosition			= -0.5f;
		public float	smoothPosSpeed			= 7.5f;
		public float	TrafficJamHeight		= 5.0f;
		public float	maxCarRotate			= 20.0f;
		public float	maxFadeSpeed			= 20.0f;
	}
	
	[System.Serializable]
	public class AutoDirveMode
	{
		public bool active = true;
		public float minVelocities = 4.0f;
		public float startEngineSpeed = 0.3f;
	}
	
	[System.Serializable]
	public class MaxSpeed
	{
		public bool active = true;
		public float maxSpeed = 60.0f;
	}
	
	[System.Serializable]
	public class SlowDownEffect
	{
		public float dragOnPush;
		public bool active = true;
		public float dragOnDefault	= 5.0f;
		public float dragInAir		= 5.0f;
	}
	
	[System.Serializable]
	public class SpeedOnTerrainCollision
	{
		public bool active = true;
		public float reduceFactor = 0.5f;
		public float degreeOfEfficiency = 90.0f;
	}
	
	[System.Serializable]
	public class BagLifes
	{
		public GameObject[] bags;
		public GameObject fallingBagsObject;
		public bool active = true;
		public float impactStrength = 40.0f;
		public float angle = 15.0f;
	}
	
	[System.Serializable]
	public class KeySettings
	{
		public int pushMouseIndex;
		public KeyCode debugUp = KeyCode.UpArrow;
		public KeyCode debugDown = KeyCode.DownArrow;
		public KeyCode debugLeft	= KeyCode.LeftArrow;
		public KeyCode debugRight	= KeyCode.RightArrow;
	}

	/// <summary>
	/// Snapshot of one bag's local transform and hinge-joint settings, used to rebuild the joint
	/// after LooseBag destroys it.
	/// </summary>
	public class BagInfo
	{
		public Transform parent;
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 scale;
		public Rigidbody connectedBody;
		public Vector3 anchor;
		public Vector3 axis;
		public bool useSpring;
		public JointSpring spring;
		public bool useMotor;
		public JointMotor motor;
		public bool useLimits;
		public JointLimits limits;
		public float breakForce;
		public float breakTorque;
	}

	[System.Serializable]
	public class HoldInAir
	{
		public float backwardVectorStrength = 1.0f;
		public float speedOnFly = 10.0f;
		public float hasFlySpeedAfterSec = 5.0f;
	}

	[System.Serializable]
	public class PushDown
	{
		public bool active = true;
		public float pushFactor = 1.0f;
	}

	[System.Serializable]
	public class StuntSettings
	{
		public Collider oofCollider;
		public Collider carStuntCollider;
		/// <summary>
		/// Not serialized, so these keep their code defaults whatever the inspector shows.
		/// </summary>
		[System.NonSerialized]
		public float normalKlickArea = 0.12f;
		[System.NonSerialized]
		public float oofKlickArea = 0.12f;
		public float minFlyTime = 0.25f;
		public string[] Anis = {"Stunt1", "Stunt2", "Stunt3", "Stunt4", "Stunt5"};
		public float iosCarColliderSize = 1.5f;
	}

	[System.Serializable]
	public class PimpCarSettings
	{
		public GameObject objPimpOff;
		public GameObject objPimpOn;
		public float pimpUpTime = 6.0f;
		public float coinCollectTime = 0.4f;
		public int coinCollectNum = 5;
		public string fadeInAni = "PimpFadeIn";
		public string fadeOutAni = "PimpFadeOut";
	}

	[System.Serializable]
	public class ParticleSystems
	{
		public bool active = true;
		public ParticleSystem hardCollisionPS;
		public ParticleSystem pimpOnPS;
		public ParticleSystem pimpOffPS;
		public ParticleSystem nitroPS;
	}

	[System.Serializable]
	public class SoundFxSettings
	{
		public float impactStrength = 10.0f;
		public float screamHeight = 25.0f;
		public float applauseJumpWidth = 150.0f;
		public float applauseMaxAngle = 45.0f;
		public float yippeeMinVel = 12.0f;
		public float yippeeMaxVel = 24.0f;
		public float yippeeDelayMin = 0.5f;
		public float yippeeDelayDiv = 20.0f;
		public float jamHonkDelayMin = 0.2f;
		public float jamHonkDelayMax = 1.0f;
	}

	#endregion

	#region Public Properties

	/// <summary>
	/// Added per second while the push button is held, scaled by engine power; the large negative Y
	/// drives the car down onto the slope.
	/// </summary>
	public Vector2 pushVelocity = new Vector2(17.0f, -67.5f);
	public Camera camera3D;
	public Camera camera2D;

	public float rotationZSpeed = 10.0f;
	public float instandSetDirBackColSpeed = 140.0f;
	public KeySettings keys = new KeySettings();
	public ScenarioHandler	scenarioHandler;
	public GameObject characterModel;
	public GameObject characterReceiver;

	public AutoDirveMode autoDriveMode = new AutoDirveMode();
	public MaxSpeed maxSpeed = new MaxSpeed();
	public TrafficJamSettings trafficJamSettings = new TrafficJamSettings();
	public SlowDownEffect slowDownEffect = new SlowDownEffect();
	public BagLifes bagLifes = new BagLifes();

	public HoldInAir holdInAir = new HoldInAir();
	public SpeedOnTerrainCollision speedOnTerrainCollision = new SpeedOnTerrainCollision();
	public PushDown pushDown = new PushDown();
	public StuntSettings stuntSettings = new StuntSettings();
	public PimpCarSettings pimpCarSettings = new PimpCarSettings();
	public ParticleSystems particleSystems = new ParticleSystems();
	public SoundFxSettings soundFxSettings = new SoundFxSettings();

	public Vector3 modelDeltaPosition;
	public Vector3 modelDefaultRotation;

	/// <summary>
	/// The terrain handler. Needs to be assigned.
	/// </summary>
	public TerrainHandler terrainHandler;
	public GameObject characterCollider;
	public OutOfFieldController oofController;

	public float MaxJumpHeight
	{
		get
		{
			return maxJumpHeight;
		}
	}
	public int CurrentLifeCount
	{
		get
		{
			return currentLifes;
		}
	}
	public float MaxTimeInAir
	{
		get
		{
			return maxTimeInAir;
		}
	}
	public bool HasTouchedTrafficJam
	{
		get
		{
			return hasTouchedTrafficJam;
		}
	}
	
	/// <summary>
	/// The setter allows outside code to change the power, but HandleEngineStart clamps it back
	/// into 0..1 on the next frame.
	/// </summary>
	public float CurrentEnginePower
	{
		get
		{
			return currentEnginePower;
		}
		set
		{
			currentEnginePower = value;
		}

	}

	#endregion

	#region Private Properties

	/// <summary>
	/// Only the sign matters: UpdateRotation compares it with the velocity's X sign to detect a
	/// change of travel direction.
	/// </summary>
	private float currentDriveDirection = 1.0f;
	private float currentZRotation = 0.0f;
	/// <summary>
	/// Index of the terrain the car rests on, with terrain 0 preferred; -1 means airborne. Many
	/// checks use "&gt;= 0" as "on the ground".
	/// </summary>
	private int groundedOnTerrain = -1;
	/// <summary>
	/// Der aktuell verwendete Sound.
	/// Set in Start().
	/// </summary>
	private SoundsCollection soundsCollection;
	/// <summary>
	/// Counts frames so a garbage collection runs once on the second frame; ResetForNewLevel sets
	/// it back to zero so this repeats for each level.
	/// </summary>
	private int frameCount = 0;
	private TrafficJamHandler trafficJamHandler;
	private TrafficJam currentTrafficJam;
	private Vector3 destTrafficJamPos = new Vector3();
	private Vector3 destTrafficJamRot = new Vector3();
	private Vector3 currentTrafficJamPos = new Vector3();
	private Vector3 currentTrafficJamRot = new Vector3();
	private bool hasTouchedTrafficJam;
	/// <summary>
	/// Velocity at the end of the previous fixed step. Collision handling reads this as the
	/// pre-impact direction, because the body's current velocity has already been changed by the
	/// impact.
	/// </summary>
	private Vector3 lastDirection = new Vector3();

	private bool[] groundedOnTerrains = new bool[2];
	private bool hadTerrainCollision = true;
	private int currentLifes;
	private Timer timeInAirTimer = new Timer();
	private string currentStunt = string.Empty;
	private string currentPimpAni = string.Empty;
	private BagInfo[] savedBags;
	private bool holdCharacterInAir = false;
	private bool pushDownToGround = false;
	private float maxJumpHeight = 0.0f;
	private float maxTimeInAir = 0.0f;
	private Timer coinCountTimer = new Timer();
	private float currentEnginePower;
	/// <summary>
	/// Number of completed stunts in the current flight, capped at 3 and cleared on landing; it
	/// selects the stunt score and achievement tier.
	/// </summary>
	private int stuntMultiplier = 0;
	private bool stuntMouseTrigger = false;
	private bool pimpMode;
	private bool pimpModeWanted;
	private bool pimpInvulnerable;
	/// <summary>
	/// Seconds of pimp mode left. Positive means pimp mode is wanted; ReportCoin and the debug key
	/// refill it.
	/// </summary>
	private float pimpTimer = 0.0f;
	private int coinCounter = 0;
	private bool downForceButtonClicked;
	private bool stuntKlicked = false;
	
	private bool screamSfxTrigger = false;
	private bool applauseSfxTrigger = false;
	private float applauseLastContactX = 0.0f;
	private float applauseMaxDist = 0.0f;
	/// <summary>
	/// Yippee state: 0 is armed, a positive value counts down to the cue, and a negative value
	/// means the cue is used up for this flight.
	/// </summary>
	private float yippeeDelayTimer = 0.0f;
	/// <summary>
	/// Honk countdown while in a jam; -1 outside a jam so the first jam step picks a fresh random
	/// delay.
	/// </summary>
	private float honkSfxDelay = -1.0f;
	private bool jamSfxTrigger = false;
	
	private OptionState optionState;
	private AchievmentHandler achievmentHandler;

	private ScenarioDebugLabel debugLabel;

	#endregion

	#region Main
	
	/// <summary>
	/// Gathers scene handlers, sets lives to the bag count and snapshots the bags before anything
	/// can knock them off. On mobile platforms it enlarges the stunt click sphere to give a bigger
	/// touch target; the cast requires that collider to be a SphereCollider.
	/// </summary>
	private void Start()
	{
		SearchTrafficJamHandler();
		SearchAchievmentHandler();
		debugLabel = FindObjectOfType(typeof(ScenarioDebugLabel)) as ScenarioDebugLabel;

		// save leben
		currentLifes = bagLifes.bags.Length;
		SaveBagInformations();

		PreparePimpStuntAnis();

		soundsCollection = FindObjectOfType(typeof(SoundsCollection)) as SoundsCollection;

		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			SphereCollider stuntCollider = stuntSettings.carStuntCollider as SphereCollider;
			stuntCollider.radius = stuntSettings.iosCarColliderSize;
		}
	}

	/// <summary>
	/// Stops the looping nitro sound with a 0.5 s fade so it does not outlive the car.
	/// </summary>
	private void OnDestroy()
	{
		if (soundsCollection) soundsCollection.StopNitroSound(0.5f);
	}

	private void Update ()
	{
		if (frameCount++ == 1)
		{
			System.GC.Collect();
		}

		// Escape opens the pause menu and then clicks its first button, so the key toggles
		// straight through; this needs a scene object named "Pause (Panel)" holding an
		// HUD_Tabmenu.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Pausemenu pauseHandler = FindObjectOfType(typeof(Pausemenu)) as Pausemenu;

            //	find pause menu.
            GameObject pauseMenuObject = GameObject.Find("Pause (Panel)");
            HUD_Tabmenu pauseTabMenu = pauseMenuObject.GetComponent<HUD_Tabmenu>();
            //	get fortsetzen button in menu.
            GameObject resumeObject = pauseTabMenu.buttons[0];

            //	to show the pause menu.
            pauseHandler.OnPauseButtonClick();

            //	to simulate fortsetzen button click.
            pauseTabMenu.OnMenupointClick(resumeObject);

		}

		// Engine ramp runs before rotation and transfer so the pose copied to the model reflects
		// this frame's physics state; rotation only tracks velocity once the scenario has started.
		HandleEngineStart();
		if (scenarioHandler.ScenarioHasStarted) UpdateRotation();
		TransferMovements();
		HandleInput();
		HandlePimpTransform();
		UpdateDebugLabel();
	}

	/// <summary>
	/// Traffic-jam detection runs first because down-force and the jam handling below both read
	/// currentTrafficJam. When driving is not allowed, only backward motion is cancelled.
	/// </summary>
	private void FixedUpdate ()
	{
		UpdateCurrentTrafficJam();

		HandleDebugKeys();

		HandleStunts();

		ControlMaxJumpHeight();
		ControlMaxTimeInAir();
		ControlSfxTrigger();

		if (scenarioHandler.CarCanDrive)
		{
			HandleDownForce();
			HandlePushDownToGround();
			HandleSlowDownEffect();
			HandleMaxSpeed();
			HandleTrafficJamMovements();	// vor HandleAutoMovement()
			HandleAutoMovement();		// after traffic jam control
			HandleCharacterHoldingInAir();
		}
		else
		{
			HandleDontDriveBack();
		}

		// Stored last so it holds the velocity after every adjustment of this step, ready for
		// collision code in the next physics step.
		lastDirection = rigidbody.velocity;

	}

	/// <summary>
	/// Tilts the model to the velocity's slope. Velocity (1,1) gives an angle of 45 from up, minus
	/// 90 = -45; with X negative, (-1,1) gives 360 - (-45) = 405. A sign change in X, or
	/// forceRotate, snaps to the target at once instead of easing through a half turn. Otherwise
	/// each call closes rotationZSpeed * deltaTime of the gap: 10 * 0.02 = 20 %.
	/// </summary>
	public void UpdateRotation(bool forceRotate = false)
	{
		float targetZRotation = 0.0f;

		targetZRotation = Vector3.Angle(Vector3.up, rigidbody.velocity.normalized) - 90.0f;
		
		if (rigidbody.velocity.x < 0)
		{
			targetZRotation = 360.0f - targetZRotation;
		}
		
		if (( currentDriveDirection >= 0.0f && rigidbody.velocity.x < 0.0f) ||
		    (currentDriveDirection < 0.0f && rigidbody.velocity.x >= 0.0f) ||
		    forceRotate)
		{
			currentZRotation = targetZRotation;
			currentDriveDirection = rigidbody.velocity.x;
		}

		currentZRotation += (targetZRotation - currentZRotation) * rotationZSpeed * Time.deltaTime;
	}

	#endregion

	#region Public Methodes

	/// <summary>
	/// Active keeps the body in the XY plane, turning only about Z. Inactive also freezes X and
	/// every rotation, so the car can only move vertically.
	/// </summary>
	public void ActivateCarPhysics(bool active)
	{
		if (active == true)
		{
			rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
		}
		else
		{
			rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
		}
	}

	/// <summary>
	/// Clears per-level records and sound triggers. hadTerrainCollision is set to false so player
	/// input stays disabled until the car first touches terrain again.
	/// </summary>
	public void ResetForNewLevel()
	{
		frameCount = 0;
		maxJumpHeight = 0.0f;
		maxTimeInAir = 0.0f;
		screamSfxTrigger = false;
		applauseSfxTrigger = false;
		applauseMaxDist = 0.0f;
		yippeeDelayTimer = 0.0f;

		SearchTrafficJamHandler();
		hadTerrainCollision = false;
		ResetPimpState();
		ResetBags();
	}

	public void HoldCharacterInAir(bool active)
	{
		holdCharacterInAir = active;
	}

	public void PushDownToGround(bool active)
	{
		pushDownToGround = active;
	}

	public void SearchTrafficJamHandler()
	{
		trafficJamHandler = FindObjectOfType(typeof(TrafficJamHandler)) as TrafficJamHandler;
	}
	
	/// <summary>
	/// Looks up the handler only once; later calls keep the cached reference.
	/// </summary>
	public void SearchAchievmentHandler()
	{
		if (achievmentHandler == null)
		{
			achievmentHandler = FindObjectOfType(typeof(AchievmentHandler)) as AchievmentHandler;
		}
	}
	
	/// <summary>
	/// Casts straight down from the car's pivot and returns the Y of the hit; the cast result is
	/// not checked, so with no hit the default hit point is returned.
	/// </summary>
	public float GetHeightOnTerrain()
	{
		Ray ray = new Ray(transform.position, new Vector3(0.0f, -1.0f, 0.0f));
		RaycastHit	hit;

		Physics.Raycast(ray, out hit);

		return hit.point.y;
	}

	/// <summary>
	/// Grounds to terrain.
	/// </summary>
	public void GroundToTerrain()
	{
		Vector3 pos = transform.position;
		pos.y = GetHeightOnTerrain() + GetComponent<SphereCollider>().radius / 2.0f;
		transform.position = pos;
		Vector3 vel = rigidbody.velocity;
		rigidbody.velocity = terrainHandler.GetCurrentPlayerHillDirection();
		UpdateRotation(true);
		TransferMovements();
		vel.y = 0.0f;
		rigidbody.velocity = vel;
	}

	/// <summary>
	/// Enables input via hadTerrainCollision and slows the car by impact angle. Bag loss is skipped
	/// while a stunt plays, because HandleStunts applies its own forced bag loss when a stunt is
	/// cut short by landing.
	/// </summary>
	public void MarkAsTerrainCollided(Collision collision)
	{
		hadTerrainCollision = true;
		HandleSpeedOnTerrainCollision(collision);

		if (currentStunt.Length == 0)
		{
			HandleBagsOnCollision(collision);
		}
	}

	/// <summary>
	/// Tracks two terrain slots separately and then derives one index: if both report grounded,
	/// terrain 0 wins; if neither does, the result is -1.
	/// </summary>
	public void MarkAsTerrainGrounded(int terrainIndex, bool grounded)
	{
		groundedOnTerrains[terrainIndex] = grounded;

		if (groundedOnTerrains[0] == true)
		{
			groundedOnTerrain = 0;
		}
		else if (groundedOnTerrains[1] == true)
		{
			groundedOnTerrain = 1;
		}
		else
		{
			groundedOnTerrain = -1;
		}
	}

	/// <summary>
	/// The receiver and the collider both follow the physics body, shifted by the fixed model
	/// offset and the smoothed traffic-jam dodge, and rotated by the negated tilt plus the default
	/// and jam rotations.
	/// </summary>
	public void TransferMovements()
	{
		Vector3 pos = GetNewModelPosition();
		characterReceiver.transform.position = pos;
		characterCollider.transform.position = pos;

		Quaternion rot = Quaternion.Euler(GetNewModelRotation());
		characterReceiver.transform.rotation = rot;
		characterCollider.transform.rotation = rot;
	}

	/// <summary>
	/// Coins within coinCollectTime of each other form a streak; a gap of more than 0.4 s restarts
	/// the count at 1. The fifth coin of a streak (by default) refills the pimp timer to 6 s, and
	/// so does each coin after it. Coins on the level's last part are ignored.
	/// </summary>
	public void ReportCoin()
	{
		if (terrainHandler.GetCurrentGroundedTerrainPartIndex() < terrainHandler.generator.levelHandler.GetIndexOfLastPart())
		{
			if (coinCountTimer.GetTotalTime() > pimpCarSettings.coinCollectTime)
			{
				coinCounter = 0;
			}
			
			coinCountTimer.Restart();
			coinCounter++;
			
			if (coinCounter >= pimpCarSettings.coinCollectNum)
			{
				pimpTimer = pimpCarSettings.pimpUpTime;
			}
		}
	}

	#endregion

	#region Private Methodes

	private void UpdateDebugLabel()
	{
		if(debugLabel == null || !HillrideDebugMode.isDebug) return;

		string text = string.Empty;
		text += "CurrentTimeInAir: " + Global.GetDisplayedFloat(timeInAirTimer.GetTotalTime()) + "\n";
		text += "MaxTimeInAir:     " + Global.GetDisplayedFloat(maxTimeInAir) + "\n";
		text += "CurrentHeight:    " + Global.GetDisplayedFloat(GetCurrentHeightAboveTerrain()) + "\n";
		text += "MaxJumpHeight:    " + Global.GetDisplayedFloat(maxJumpHeight) + "\n";

		debugLabel.SetText("CharacterController", text);
	}
		
	/// <summary>
	/// Adds pushVelocity scaled by engine power per second: at full power with a 0.02 s step that
	/// is (0.34, -1.35). It is blocked inside a jam and while a press that started on the car,
	/// which counts as a stunt click, is still held.
	/// </summary>
	private void HandleDownForce()
	{
		if (downForceButtonClicked == false) return;

		if (currentTrafficJam == null && stuntMouseTrigger == false)
		{
			Vector3 pushSpeed = new Vector3(pushVelocity.x, pushVelocity.y, 0.0f) * currentEnginePower;
			pushSpeed *= Time.deltaTime;
			rigidbody.velocity += pushSpeed;
		}
	}
	
	private void HandleDebugKeys()
	{
		if (HillrideDebugMode.isDebug == false) return;
		
		Vector3 vel = rigidbody.velocity;

		if (Input.GetKey(keys.debugRight)) vel.x += 0.25f;
		if (Input.GetKey(keys.debugLeft)) vel.x -= 0.15f;
		if (Input.GetKey(keys.debugDown)) vel.y -= 0.25f;
		if (Input.GetKey(keys.debugUp)) vel.y += 0.25f;

		rigidbody.velocity = vel;
		
	}
	
	/// <summary>
	/// Runs in Update but feeds FixedUpdate through downForceButtonClicked and stuntKlicked.
	/// Without control, or before the first terrain contact, both flags are cleared so no push or
	/// stunt leaks through.
	/// </summary>
	private void HandleInput()
	{
		if (HillrideDebugMode.isDebug == true)
		{
			if (Input.GetKeyDown(KeyCode.K))
			{
				particleSystems.hardCollisionPS.Play();
			}
		}

		if (scenarioHandler.PlayerHasControl == false || hadTerrainCollision == false)
		{
			downForceButtonClicked = false;
			stuntKlicked = false;
			return;
		}
		
		downForceButtonClicked = Input.GetMouseButton(keys.pushMouseIndex);
		
		// Only a press that starts on the car's stunt collider, or on the out-of-field graphic
		// while it is shown, counts as a stunt click; stuntMouseTrigger then suppresses down-force
		// until release.
		if (Input.GetMouseButtonDown(keys.pushMouseIndex))
		{
			if (IsPlayerCarClicked() || IsOOFGraphicsClicked())
			{
				stuntKlicked = true;
				stuntMouseTrigger = true;
			}
		}

		if (downForceButtonClicked == false)
		{
			stuntMouseTrigger = false;
		}
		
		if (HillrideDebugMode.isDebug == true)
		{
			if (Input.GetKeyDown(KeyCode.A))
			{
				ResetBags();
			}
		}

		if (HillrideDebugMode.isDebug == true)
		{
			if (Input.GetKeyDown(KeyCode.S))
			{
				HandleBagsOnCollision(null, true);
			}
		}
	}

	private bool IsPlayerCarClicked()
	{
		Ray ray = camera3D.ScreenPointToRay(Input.mousePosition);
		RaycastHit hitInfo;

		return stuntSettings.carStuntCollider.Raycast(ray, out hitInfo, 1000.0f);
	}

	private bool IsOOFGraphicsClicked()
	{
		if (oofController.IsGraphicsAcitve == false)
		{
			return false;
		}

		Ray ray = camera2D.ScreenPointToRay(Input.mousePosition);
		RaycastHit hitInfo;
		
		return stuntSettings.oofCollider.Raycast(ray, out hitInfo, 1000.0f);
	}

	/// <summary>
	/// Legacy Animation.Play stops other clips on the same layer by default. Putting stunts on
	/// layer 0 and the pimp fades on layer 1 lets a fade play without cutting a running stunt, and
	/// the reverse.
	/// </summary>
	private void PreparePimpStuntAnis()
	{
		GameObject meshAni = characterModel.GetComponent<CharacterModel>().MeshAni;

		foreach (string ani in stuntSettings.Anis)
		{
			meshAni.animation[ani].layer = 0;
		}

		meshAni.animation[pimpCarSettings.fadeInAni].layer = 1;
		meshAni.animation[pimpCarSettings.fadeOutAni].layer = 1;
	}

	/// <summary>
	/// The mode only switches while no pimp fade is playing, so a timer change during a fade waits
	/// until it ends. Turning on makes the car invulnerable at once. Turning off keeps
	/// invulnerability until the fade-out completes, when the swap below sets it to match the mode.
	/// </summary>
	private void HandlePimpTransform()
	{
		if (HillrideDebugMode.isDebug == true && currentPimpAni.Length == 0 && Input.GetButtonDown("Jump"))
		{
			pimpTimer = pimpCarSettings.pimpUpTime;
		}

		if (pimpTimer >= 0.0f)
		{
			pimpTimer -= Time.deltaTime;
		}
		// The timer stops once it dips below zero, so it never keeps decreasing; any value of 0 or
		// less means pimp mode is not wanted.
		pimpModeWanted = pimpTimer > 0.0f;

		if (pimpModeWanted != pimpMode && currentPimpAni.Length == 0)
		{
			pimpMode = pimpModeWanted;

			if (pimpMode)
			{
				pimpInvulnerable = pimpMode;
			}

			GameObject meshAni = characterModel.GetComponent<CharacterModel>().MeshAni;
			string ani = pimpMode ? pimpCarSettings.fadeInAni : pimpCarSettings.fadeOutAni;

			// If the clip cannot be played, no fade is tracked and invulnerability just follows
			// the mode.
			if (meshAni.animation.Play(ani))
			{
				if (pimpMode)
				{
					if (particleSystems.active == true)
					{
						if(particleSystems.pimpOnPS != null) particleSystems.pimpOnPS.Play(true);
						if(particleSystems.nitroPS != null) particleSystems.nitroPS.Play(true);
					}
                } 
				else
				{
					if (particleSystems.active == true)
					{
						if(particleSystems.pimpOffPS != null) particleSystems.pimpOffPS.Play(true);
						if (particleSystems.nitroPS != null) particleSystems.nitroPS.Stop(true);
					}
				}

				if (pimpMode == true && achievmentHandler != null)
				{
					achievmentHandler.MarkAchievmentAsDeserved(AchievmentList.Kind.firstTimePimped);
				}

				currentPimpAni = ani;

				if (pimpMode == true)
				{
					// hide old bags
					characterModel.GetComponent<CharacterModel>().CasesContainer.SetActiveRecursively(!pimpMode);
				}
				
				// play nitro sound
				if (soundsCollection)
				{
					soundsCollection.PlaySoundFx(pimpMode ? SoundsCollection.SoundType.NitroOn : SoundsCollection.SoundType.NitroOff);
					if (pimpMode) soundsCollection.StartNitroSound(0.5f);
					else soundsCollection.StopNitroSound(0.5f);
                }

				// pimp coins from start on
				pimpCarSettings.objPimpOff.SetActive(true);
				pimpCarSettings.objPimpOn.SetActive(true);
			}
			else
			{
				pimpInvulnerable = pimpMode;
			}
		}

		// Once the fade clip stops, the car objects are swapped to the final state. On leaving
		// pimp mode the bags get their saved local poses back, which undoes any offset left by the
		// fade.
		if (currentPimpAni.Length > 0)
		{
			GameObject meshAni = characterModel.GetComponent<CharacterModel>().MeshAni;

			if (meshAni.animation.IsPlaying(currentPimpAni) == false)
			{
				currentPimpAni = string.Empty;

				// set pimped/not pimped bags
				if (pimpMode == false)
				{
					for (int i=0; i < bagLifes.bags.Length; ++i)
					{
						bagLifes.bags[i].transform.localPosition	= savedBags[i].position;
						bagLifes.bags[i].transform.localRotation	= savedBags[i].rotation;
						bagLifes.bags[i].transform.localScale		= savedBags[i].scale;
					}

					characterModel.GetComponent<CharacterModel>().CasesContainer.SetActiveRecursively(true);

                    pimpCarSettings.objPimpOff.SetActive(true);
                    pimpCarSettings.objPimpOn.SetActive(false);
				}
				else
				{
                    pimpCarSettings.objPimpOff.SetActive(false);
                    pimpCarSettings.objPimpOn.SetActive(true);
				}


				pimpInvulnerable = pimpMode;
			}
		}
	}

	/// <summary>
	/// Cancels pimp mode right away without a fade: it stops and rewinds any running fade and shows
	/// the plain car.
	/// </summary>
	public void ResetPimpState()
	{
		pimpInvulnerable = false;
		pimpMode = false;
		pimpModeWanted = false;
		pimpTimer = 0.0f;

		if (currentPimpAni.Length > 0)
		{
			GameObject meshAni = characterModel.GetComponent<CharacterModel>().MeshAni;
			meshAni.animation.Stop(currentPimpAni);
			meshAni.animation.Rewind(currentPimpAni);
			currentPimpAni = string.Empty;
		}

		pimpCarSettings.objPimpOff.SetActive(true);
		pimpCarSettings.objPimpOn.SetActive(false);

		if (soundsCollection) soundsCollection.StopNitroSound(0.5f);
    }

	/// <summary>
	/// A stunt needs stuntKlicked plus more than minFlyTime (0.25 s) in the air. A stunt that ends
	/// in the air raises the multiplier, at most to 3, and awards score and the achievement stunts2
	/// + (multiplier - 1): the first stunt of a flight gives stunts2, the second the next kind.
	/// Landing mid-stunt cuts it short and forces a bag loss.
	/// </summary>
	private void HandleStunts()
	{
		if (groundedOnTerrain >= 0)
		{
			stuntMultiplier = 0;
		}

		if (currentStunt.Length == 0)
		{
			if (timeInAirTimer.GetTotalTime() > stuntSettings.minFlyTime && stuntKlicked)
			{
				currentStunt = stuntSettings.Anis[Random.Range(0, stuntSettings.Anis.Length)];
				GameObject meshAni = characterModel.GetComponent<CharacterModel>().MeshAni;
				meshAni.animation.Play(currentStunt);
				
				if (soundsCollection)
				{
					soundsCollection.PlaySoundFx(SoundsCollection.SoundType.Stunt);
				}
			}
		}
		else
		{
			GameObject meshAni = characterModel.GetComponent<CharacterModel>().MeshAni;
			bool finished = false;
		
			if (meshAni.animation.IsPlaying(currentStunt))
			{
				if (groundedOnTerrain >= 0)
				{
					// stunt is already finished, but not showed. stop it
					finished = true;

					// loose bag on stuning landing
					HandleBagsOnCollision(null, true);
				}
			}
			else
			{
				if (stuntMultiplier < 3)
				{
					stuntMultiplier++;
				}

				finished = true;
				
				HighscoreHandler highscoreHandler = FindObjectOfType(typeof(HighscoreHandler)) as HighscoreHandler;
				
				if (highscoreHandler != null)
				{
					float addPoints			= highscoreHandler.highscore.GetDestinedScorepoints(Highscore.AddScoreKind.stunts, stuntMultiplier);
					highscoreHandler.AddScore(Highscore.AddScoreKind.stunts, addPoints);
				}
				
				if (achievmentHandler != null)
				{
					achievmentHandler.MarkAchievmentAsDeserved(AchievmentList.Kind.stunts2 + (stuntMultiplier - 1));
				}
			}

			if (finished)
			{
				meshAni.animation.Rewind(currentStunt);
				meshAni.animation.Stop(currentStunt);
				currentStunt = string.Empty;
				// set invisible bags on the right orientation (hide it after stunting)
				meshAni.transform.localRotation = Quaternion.Euler(0.0f, 90.0f, 0.0f);
				meshAni.transform.localPosition = Vector3.zero;
			}
		}
		
		// The click is consumed every fixed step, so one that does not start a stunt at once is
		// dropped.
		stuntKlicked = false;
	}

	/// <summary>
	/// Raises power toward 1 while driving is allowed and lowers it toward 0 otherwise, at
	/// startEngineSpeed per second, then clamps to 0..1.
	/// </summary>
	private void HandleEngineStart()
	{
		float factor = autoDriveMode.startEngineSpeed * Time.deltaTime;

		if (scenarioHandler.CarCanDrive)
		{
			currentEnginePower += factor;
		}
		else
		{
			currentEnginePower -= factor;
		}

		if (currentEnginePower > 1.0f)
		{
			currentEnginePower = 1.0f;
		}
		else if (currentEnginePower < 0.0f)
		{
			currentEnginePower = 0.0f;
		}
	}

	private float GetCurrentHeightAboveTerrain()
	{
		return transform.position.y - GetHeightOnTerrain();
	}

	/// <summary>
	/// Records the highest point above the terrain, skipped on the last part. A new record above
	/// screamHeight while still rising arms the scream cue, which ControlSfxTrigger plays once the
	/// car falls.
	/// </summary>
	private void ControlMaxJumpHeight()
	{
		if (scenarioHandler.PlayerHasControl == false) return;
		if (terrainHandler.GetCurrentGroundedTerrainPartIndex() >= terrainHandler.generator.levelHandler.GetIndexOfLastPart()) return;

		float curJumpHeight = GetCurrentHeightAboveTerrain();

		if (curJumpHeight > maxJumpHeight)
		{
			maxJumpHeight = curJumpHeight;

			// sound fx scream
			if (curJumpHeight > soundFxSettings.screamHeight)
			{
				if (rigidbody.velocity.y > 0.1f)
				{
					screamSfxTrigger = true;
				}
			}

			// max jump height achievment
			if (achievmentHandler != null && curJumpHeight > achievmentHandler.achievmentList.GetUniversalNumberByKind(AchievmentList.Kind.jumpHeight))
			{
				achievmentHandler.MarkAchievmentAsDeserved(AchievmentList.Kind.jumpHeight);
			}
		}
	}

	/// <summary>
	/// The timer restarts each step while grounded, held in air, or without control, so it measures
	/// only the current free flight. The &gt;= keeps maxTimeInAir updated on ties.
	/// </summary>
	private void ControlMaxTimeInAir()
	{
		if (groundedOnTerrain >= 0 || holdCharacterInAir == true || scenarioHandler.PlayerHasControl == false)
		{
			timeInAirTimer.Restart();
		}

		float curTimeInAir = timeInAirTimer.GetTotalTime();

		if (curTimeInAir >= maxTimeInAir)
		{
			maxTimeInAir = curTimeInAir;

			// max time in air achievment
			if (achievmentHandler != null && curTimeInAir > achievmentHandler.achievmentList.GetUniversalNumberByKind(AchievmentList.Kind.timeInAir))
			{
				achievmentHandler.MarkAchievmentAsDeserved(AchievmentList.Kind.timeInAir);
			}
		}
	}

	private void ControlSfxTrigger()
	{
		if (scenarioHandler.PlayerHasControl == false) return;

		#region sound fx trigger scream

		if (screamSfxTrigger == true)
		{
			if (rigidbody.velocity.y < -0.1f)
			{
				screamSfxTrigger = false;

				if (soundsCollection)
				{
					soundsCollection.PlaySoundFx(SoundsCollection.SoundType.Screaming);
				}
			}
		}
		#endregion

		#region applause trigger

		// applauseLastContactX tracks the last grounded X. A flight longer than applauseJumpWidth
		// that also beats the best applauded distance arms the cue. On landing it plays only if
		// the pre-landing direction is more than applauseMaxAngle away from perpendicular to the
		// hill, and that distance becomes the new best.
		if (groundedOnTerrain >= 0)
		{
			if (applauseSfxTrigger == true)
			{
				applauseSfxTrigger = false;

				Vector3 terrainVec = terrainHandler.GetHillDirection(transform.position.x);
				Vector3 currentVec = lastDirection;
				float rotation = Vector3.Angle(terrainVec.normalized, currentVec.normalized) - 90.0f;
				
				if (Mathf.Abs(rotation) > soundFxSettings.applauseMaxAngle)
				{
					applauseMaxDist = transform.position.x - applauseLastContactX;

					if (soundsCollection)
					{
						soundsCollection.PlaySoundFx(SoundsCollection.SoundType.Applaus);
					}
				}
			}

			applauseLastContactX = transform.position.x;
		}
		else
		{
			float jumpWidth = transform.position.x - applauseLastContactX;

			if (jumpWidth > soundFxSettings.applauseJumpWidth && jumpWidth > applauseMaxDist)
			{
				applauseSfxTrigger = true;
			}
		}

		#endregion

		#region yippee trigger
		
		// yippee
		if (groundedOnTerrain >= 0)
		{
			yippeeDelayTimer = 0.0f;
		}
		else
		{
			if (yippeeDelayTimer > 0.0f)
			{
				yippeeDelayTimer -= Time.deltaTime;

				if (yippeeDelayTimer <= 0.0f)
				{
					// play yippee on way down
					if (rigidbody.velocity.y > 0.0f)
					{
						// If the car has stopped rising when the delay runs out, the timer stays
						// negative and nothing plays until landing sets it back to 0.
						yippeeDelayTimer = -1.0f;
						
						// play sound
						if (soundsCollection)
						{
							soundsCollection.PlaySoundFx(SoundsCollection.SoundType.Liftoff);
						}
					}
				}
			}
			else if (yippeeDelayTimer == 0.0f)
			{
				// The delay grows with launch speed: with the defaults, vy = 16 gives (16 - 12) /
				// 20 = 0.2 s. Outside 12..24 the cue is disabled for this flight.
				if (rigidbody.velocity.y >= soundFxSettings.yippeeMinVel && rigidbody.velocity.y <= soundFxSettings.yippeeMaxVel)
				{
					yippeeDelayTimer = (rigidbody.velocity.y - soundFxSettings.yippeeMinVel) / soundFxSettings.yippeeDelayDiv;
				}
				else
				{
					yippeeDelayTimer = -1.0f;
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// Runs once in Start, while every bag still has its hinge joint, since both the snapshot and
	/// later restores read these values.
	/// </summary>
	private void SaveBagInformations()
	{
		savedBags = new BagInfo[bagLifes.bags.Length];

		for (int i=0; i < bagLifes.bags.Length; ++i)
		{
			HingeJoint joint = bagLifes.bags[i].GetComponent<HingeJoint>();
			savedBags[i] = new BagInfo();
			savedBags[i].parent = joint.transform.parent;
			savedBags[i].position = joint.transform.localPosition;
			savedBags[i].rotation = joint.transform.localRotation;
			savedBags[i].scale = joint.transform.localScale;

			savedBags[i].connectedBody = joint.connectedBody;
			savedBags[i].anchor = joint.anchor;
			savedBags[i].axis = joint.axis;
			savedBags[i].useSpring = joint.useSpring;
			savedBags[i].spring = joint.spring;
			savedBags[i].useMotor = joint.useMotor;
			savedBags[i].motor = joint.motor;
			savedBags[i].useLimits = joint.useLimits;
			savedBags[i].limits = joint.limits;
			savedBags[i].breakForce = joint.breakForce;
			savedBags[i].breakTorque = joint.breakTorque;
		}
	}

	/// <summary>
	/// Restores every bag, including ones that are not lost. LooseBag destroyed the hinge, so a new
	/// joint is built from the snapshot; DestroyImmediate removes any remaining joint at once,
	/// before AddComponent adds the new one. The layer, parent, constraints and interpolation
	/// changed by LooseBag are set back, and any pending disable timer is aborted.
	/// </summary>
	private void ResetBags()
	{
		currentLifes = bagLifes.bags.Length;

		for (int i=0; i < bagLifes.bags.Length; ++i)
		{
			bagLifes.bags[i].layer = LayerMask.NameToLayer("Bags");
			bagLifes.bags[i].transform.parent = savedBags[i].parent;
			bagLifes.bags[i].transform.localPosition = savedBags[i].position;
			bagLifes.bags[i].transform.localRotation = savedBags[i].rotation;
			bagLifes.bags[i].transform.localScale = savedBags[i].scale;
			
			Rigidbody body = bagLifes.bags[i].rigidbody;
			body.constraints = RigidbodyConstraints.None;
			body.interpolation = RigidbodyInterpolation.None;
			
			DestroyImmediate(bagLifes.bags[i].GetComponent<HingeJoint>());
			HingeJoint joint = bagLifes.bags[i].AddComponent<HingeJoint>();
			
			joint.anchor = savedBags[i].anchor;
			joint.axis = savedBags[i].axis;
			joint.useSpring = savedBags[i].useSpring;
			joint.spring = savedBags[i].spring;
			joint.useMotor = savedBags[i].useMotor;
			joint.motor = savedBags[i].motor;
			joint.useLimits = savedBags[i].useLimits;
			joint.limits = savedBags[i].limits;
			joint.breakForce = savedBags[i].breakForce;
			joint.breakTorque = savedBags[i].breakTorque;
			joint.connectedBody = savedBags[i].connectedBody;
			
			bagLifes.bags[i].GetComponent<DisableWithTimer>().AbortTimer();

			bagLifes.bags[i].SetActiveRecursively(true);
		}
	}

	private void UpdateCurrentTrafficJam()
	{
		if (trafficJamSettings.active == true)
		{
			currentTrafficJam = GetCurrentTrafficJam();
        }
		else
		{
			currentTrafficJam = null;
		}
	}

	/// <summary>
	/// A null collision gives angle 0 and strength 0. The angle is the hill-to-direction angle
	/// minus 90, so a head-on impact onto the slope is 0. A bag is lost for |angle| &lt;= 15 and
	/// strength &gt;= 40, or whenever force is set (&amp;&amp; binds before ||). The landing sound
	/// plays for strength &gt;= 10 in that window unless a bag was just lost; a forced call with no
	/// bag left to lose therefore plays it.
	/// </summary>
	private void HandleBagsOnCollision(Collision collision, bool force = false)
	{
		if (bagLifes.active == false) return;
		
		float collisionAngle = 0.0f;
		float collisionStrength = 0.0f;

		if (collision != null)
		{
			Vector3 terrainVec = terrainHandler.GetHillDirection(collision.transform.position.x);
			Vector3 currentVec = lastDirection;
			
			collisionStrength = collision.relativeVelocity.magnitude;
			collisionAngle = Vector3.Angle(terrainVec.normalized, currentVec.normalized) - 90.0f;
		}

		// play fall sound when character is in angle range and had a big enought collision
		bool playFallSound = (collisionAngle <= bagLifes.angle) && (collisionAngle >= -bagLifes.angle) && collisionStrength >= soundFxSettings.impactStrength;

		// the main loose bag routine
		if ((collisionAngle <= bagLifes.angle) && (collisionAngle >= -bagLifes.angle) && (collisionStrength >= bagLifes.impactStrength) || force == true)
		{
			if (optionState == null)
			{
				optionState = FindObjectOfType(typeof(OptionState)) as OptionState;
			}
			
			if (optionState != null)
			{
				if (optionState.options.vibration == true)
				{
					Handheld.Vibrate();
				}
			}
			
			// start hard collision particle
			if (particleSystems.active == true && particleSystems.hardCollisionPS != null && pimpMode == false)
			{
				particleSystems.hardCollisionPS.Play(true);
			}
			
			// loose bag and disable play fall sound when there is no bag to loose
			playFallSound = !LooseBag();
		}

		if (playFallSound == true && soundsCollection)
		{
			soundsCollection.PlaySoundFx(SoundsCollection.SoundType.Landing);
		}
	}

	/// <summary>
	/// Removes the highest-index remaining bag: it detaches the hinge, keeps the bag in the Z
	/// plane, gives it the car's velocity and moves it under fallingBagsObject. Returns false,
	/// changing nothing, with no lives left or while pimp-invulnerable.
	/// </summary>
	private bool LooseBag()
	{
		if (currentLifes < 1 || pimpInvulnerable == true)
		{
			return false;
		}
		
		// lose sound play
		if (soundsCollection)
		{
			soundsCollection.PlaySoundFx(SoundsCollection.SoundType.LooseBag);
		}
		
		int i = currentLifes - 1;
		Rigidbody body = bagLifes.bags[i].rigidbody;
		
		Destroy(bagLifes.bags[i].GetComponent<HingeJoint>());
		body.constraints = RigidbodyConstraints.FreezePositionZ;
		body.velocity = rigidbody.velocity;
		body.interpolation = RigidbodyInterpolation.Interpolate;
		
		bagLifes.bags[i].layer = LayerMask.NameToLayer("FallingBags");
		bagLifes.bags[i].transform.parent = bagLifes.fallingBagsObject.transform;
		
		DisableWithTimer disWithTimer = bagLifes.bags[i].GetComponent<DisableWithTimer>();
		
		if (disWithTimer != null)
		{
			disWithTimer.StartTimer();
		}
		
		currentLifes--;

		return true;
	}

	/// <summary>
	/// The share of speed removed grows with how far the pre-impact direction departs from the hill
	/// direction beyond degreeOfEfficiency. With 90: 135 degrees gives (135 - 90) / 90 / 1 = 0.5,
	/// so speed halves; 90 or less gives 0; 180 gives 1. SetCharacterSpeed may still refuse the
	/// result, as it does for 0.
	/// </summary>
	private void HandleSpeedOnTerrainCollision(Collision collision)
	{
		if (speedOnTerrainCollision.active == false) return;

		Vector3 terrainVec = terrainHandler.GetHillDirection(collision.transform.position.x);
		Vector3 currentVec = lastDirection;
		float abweichung = Vector3.Angle(terrainVec.normalized, currentVec.normalized);
		if (abweichung < 0) abweichung *= -1.0f;
		
		float eff = (abweichung - speedOnTerrainCollision.degreeOfEfficiency) / 90.0f / (90.0f / speedOnTerrainCollision.degreeOfEfficiency);
		
		if (eff < 0.0f)
		{
			eff = 0.0f;
		}
		else if (eff > 1.0f)
		{
			eff = 1.0f;
		}
		
		float speed = rigidbody.velocity.magnitude;
		speed = speed - speed * eff;
		
		SetCharacterSpeed(speed);
	}

	/// <summary>
	/// dragOnPush applies whenever the push button is held, even in the air, and defaults to 0.
	/// Otherwise airborne and grounded drag apply.
	/// </summary>
	private void HandleSlowDownEffect()
	{
		if (slowDownEffect.active == false)
		{
			rigidbody.drag = 0.0f;
			return;
		}

		if (Input.GetMouseButton(keys.pushMouseIndex))
		{
			rigidbody.drag = slowDownEffect.dragOnPush;
		}
		else if (groundedOnTerrain < 0)
		{
			rigidbody.drag = slowDownEffect.dragInAir;
		}
		else
		{
			rigidbody.drag = slowDownEffect.dragOnDefault;
		}
	}

	private Vector3 GetNewModelPosition()
	{
		return transform.position + modelDeltaPosition + currentTrafficJamPos;
	}

	private Vector3 GetNewModelRotation()
	{
		return new Vector3(0.0f, 0.0f, -currentZRotation) + modelDefaultRotation + currentTrafficJamRot;
	}

	private void HandleDontDriveBack()
	{
		Vector3 velocity = rigidbody.velocity;

		if (velocity.x <= 0)
		{
			velocity.x = 0;
			rigidbody.velocity = velocity;
		}
	}

	/// <summary>
	/// Backward X is removed. Below minVelocities, X is replaced by the slope direction times that
	/// minimum, and when grounded on an upward slope Y is set likewise plus one step of gravity to
	/// cancel its pull. The whole velocity is then scaled by engine power, so at power 0 the car
	/// stops dead and during the start ramp it creeps up to speed.
	/// </summary>
	private void HandleAutoMovement()
	{
		if (autoDriveMode.active == false) return;

		Vector3 velocity	= rigidbody.velocity;
		Vector3 terrainDir	= terrainHandler.GetCurrentPlayerHillDirection().normalized;

		Vector3 grav = Physics.gravity * Time.deltaTime;

		if (velocity.x < 0)
		{
			velocity.x = 0;
		}

		if (velocity.x < autoDriveMode.minVelocities)
		{
			velocity.x = terrainDir.x * autoDriveMode.minVelocities + grav.x;
		}

		// grav control
		if (groundedOnTerrain >= 0 && velocity.x < autoDriveMode.minVelocities)
		{
			if (terrainDir.y >= 0.0f)
			{
				velocity.y = terrainDir.y * autoDriveMode.minVelocities - grav.y;
			}
		}

		rigidbody.velocity = velocity * currentEnginePower;

		Debug.DrawRay(transform.position, rigidbody.velocity);
	}

	/// <summary>
	/// Scales the whole vector, keeping its direction: 75 against a cap of 60 gives a factor of
	/// 0.8.
	/// </summary>
	private void HandleMaxSpeed()
	{
		if (maxSpeed.active == false) return;

		Vector3		vel			= rigidbody.velocity;
		float		velMag		= vel.magnitude;

		if (velMag <= maxSpeed.maxSpeed) return;

		// The factor that brings the speed down to maxSpeed
		float scale					= (maxSpeed.maxSpeed / velMag);
		Vector3		newVel			= new Vector3(vel.x * scale, vel.y * scale, vel.z * scale);

		rigidbody.velocity			= newVel;
	}

	/// <summary>
	/// currentPos maps X across the jam into car units, so sin(currentPos * PI) yaws the car one
	/// way and then back once per car. The yaw is full maxCarRotate at minVelocities (4) and zero
	/// at maxFadeSpeed (20) or above; at 12 it is (12 - 4) / 16 = 0.5, giving 10 degrees. Inside
	/// FixedUpdate, Time.deltaTime is the fixed step, so speed drops by speedDecreasing * step each
	/// step, 2 at 0.02 s.
	/// </summary>
	private void HandleTrafficJamMovements()
	{
		if (currentTrafficJam != null)
		{
			destTrafficJamPos = new Vector3(0.0f, 0.0f, trafficJamSettings.doudgeZPosition);
			
			TrafficJam.Interval interval = currentTrafficJam.GetInterval();
			float currentPos = (transform.position.x - interval.beginX) / (interval.endX - interval.beginX);
			currentPos *= currentTrafficJam.numCars;
			
			float minSpeed = autoDriveMode.minVelocities;
			float intensity = (rigidbody.velocity.x - minSpeed) / (trafficJamSettings.maxFadeSpeed - minSpeed);
			intensity = 1.0f - Mathf.Clamp(intensity, 0.0f, 1.0f);
			intensity *= trafficJamSettings.maxCarRotate;
			
			destTrafficJamRot = new Vector3(0.0f, Mathf.Sin(currentPos * Mathf.PI) * intensity, 0.0f);
			
			SetRelCharacterSpeed(trafficJamSettings.speedDecreasing * Time.deltaTime);

			hasTouchedTrafficJam = true;

			// sound fx brake
			if (jamSfxTrigger == false)
			{
				if (rigidbody.velocity.x > trafficJamSettings.maxFadeSpeed && soundsCollection != null)
				{
					soundsCollection.PlaySoundFx(SoundsCollection.SoundType.JamBrake);
				}

				jamSfxTrigger = true;
			}

			// sound fx honk repeat
			if (honkSfxDelay > 0.0f)
			{
				honkSfxDelay -= Time.deltaTime;
			
				if (honkSfxDelay <= 0.0f)
				{
					if(soundsCollection != null)
					{
						soundsCollection.PlaySoundFx(SoundsCollection.SoundType.JamHonk);
					}
				}
			}

			// A finished or unset countdown picks a new random delay, so honks repeat every 0.2 to
			// 1.0 s while in the jam.
			if (honkSfxDelay <= 0.0f)
			{
				honkSfxDelay = Random.Range(soundFxSettings.jamHonkDelayMin, soundFxSettings.jamHonkDelayMax);
			}
            
        }
		else
		{
			jamSfxTrigger = false;
			honkSfxDelay = -1.0f;
			destTrafficJamPos = Vector3.zero;
			destTrafficJamRot = Vector3.zero;
		}
		
		// Position eases toward the dodge offset, but rotation jumps straight to its target each
		// step.
		currentTrafficJamPos += (destTrafficJamPos - currentTrafficJamPos) * trafficJamSettings.smoothPosSpeed * Time.deltaTime;
		
		currentTrafficJamRot = destTrafficJamRot;
    }

	/// <summary>
	/// Takes the first active jam whose collider bounds cover the car's X. It counts only if the
	/// car is no more than TrafficJamHeight above the hill there, so jumping over a jam skips it.
	/// </summary>
	private TrafficJam GetCurrentTrafficJam()
	{
		int index = -1;
		Vector3 pos = transform.position;
		
		for (int i=0; i < trafficJamHandler.TrafficJams.Length; ++i)
		{
			if (trafficJamHandler.TrafficJams[i].gameObject.active == false) continue;
			
			Bounds bounds = trafficJamHandler.TrafficJams[i].collider.bounds;
			
			if (pos.x >= bounds.min.x && pos.x <= bounds.max.x)
			{
				index = i;
				break;
			}
		}
		
		if (index < 0) return null;
		
		float heightOnHill = terrainHandler.GetHillHeightOnPosition(pos);
		
		if (pos.y <= heightOnHill + trafficJamSettings.TrafficJamHeight)
		{
			return trafficJamHandler.TrafficJams[index];
		}
		
		return null;
	}

	/// <summary>
	/// Rescales the velocity to the given magnitude without changing direction. The change is
	/// applied only while auto-drive is active and the result is at least minVelocities, so braking
	/// can never push the car below the auto-drive floor.
	/// </summary>
	private void SetCharacterSpeed(float speed)
	{
		Vector3		vel			= rigidbody.velocity;
		float		velMag		= vel.magnitude;
		float		scale		= (speed / velMag);
		Vector3		newVel		= new Vector3(vel.x * scale, vel.y * scale, vel.z * scale);

		if (autoDriveMode.active == true && newVel.magnitude >= autoDriveMode.minVelocities)
		{
			rigidbody.velocity = newVel;
		}
	}

	private void SetRelCharacterSpeed(float speed)
	{
		SetCharacterSpeed(rigidbody.velocity.magnitude - speed);
	}

	/// <summary>
	/// With backwardVectorStrength 1, vy becomes -g.y * dt (0.196 at 0.02 s), which cancels the
	/// gravity added in that physics step, so the car hovers. X closes hasFlySpeedAfterSec * dt of
	/// its gap to speedOnFly each step.
	/// </summary>
	private void HandleCharacterHoldingInAir()
	{
		if (holdCharacterInAir == false) return;
		
		Vector3 vel = rigidbody.velocity;
		
		vel.x += (holdInAir.speedOnFly - rigidbody.velocity.x) * holdInAir.hasFlySpeedAfterSec * Time.deltaTime;
		vel.y += vel.y * -holdInAir.backwardVectorStrength - Physics.gravity.y * Time.deltaTime;
		
		rigidbody.velocity = vel;
	}

	/// <summary>
	/// Pulls down in proportion to height above the ray hit: 10 units above with pushFactor 1 and a
	/// 0.02 s step lowers vy by 0.2.
	/// </summary>
	private void HandlePushDownToGround()
	{
		if (pushDownToGround == false || pushDown.active == false) return;

		Vector3 velocity = rigidbody.velocity;
	
		float carHeight = transform.position.y;
		float terrainHeight = GetHeightOnTerrain();

		float heightDif = carHeight - terrainHeight;
		velocity.y += heightDif * pushDown.pushFactor * -Time.deltaTime;
		rigidbody.velocity = velocity;
	}
	#endregion
}
