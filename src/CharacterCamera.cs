/*
 * Positions the attached Unity camera each frame by following the character in one of five modes:
 * start, first, main, end and fly. Each mode turns the character's position plus configured
 * offsets into a camera position and a look-at point. ChangeCameraMode stores the previous mode
 * and restarts a blend. LateUpdate advances that blend and the first mode's own ground/fly blend,
 * then computes the transforms of both modes and SmoothSteps between them. The first and end modes
 * share lastEndCameraZeroHeight, so the ground height saved by one carries over to the other. The
 * resulting camera height is then passed to the background handler, if one is assigned.
 */
using UnityEngine;
using System;

public class CharacterCamera : MonoBehaviour {
	public ScenarioHandler scenarioHandler;
  public CharacterController characterController;
  public TerrainHandler terrainHandler;
  public TerrainBackgroundHandler terrainBackgroundHandler;
  /// <summary>
  /// When true, LateUpdate returns before any fading or positioning, so the camera holds its last
  /// pose and both blends pause.
  /// </summary>
  public bool freeze;
  // start Camera
  public SimpleCamera startCamera = new SimpleCamera();
  // longRide Camera
	public ZoomOnHeightCamera firstCamera = new ZoomOnHeightCamera();
	// short Zoom Camera
	public ZoomCamera mainCamera = new ZoomCamera();
  // last Zoom Camera
	public SimpleCamera endCamera = new SimpleCamera();
  // flying Camera
	public SimpleCamera flyCamera = new SimpleCamera();
  // fading
  public CameraFadeSpeeds fadeSpeeds = new CameraFadeSpeeds();

  // global camera state
  private CameraMode currentCameraMode;
  private CameraMode prevCameraMode;
	/// <summary>
	/// Blend factor from prevCameraMode (0) to currentCameraMode (1). It starts at 1, so the
	/// previous mode is not sampled until a mode change.
	/// </summary>
	private float currentCameraFade = 1.0f;
	private float currentFadeSpeed = 1.0f;
  private bool isFadingCameraMode;
	/// <summary>
	/// Ground height last used by the end or first camera. It is reused whenever those modes are
	/// not sampling the terrain live, such as while blending away from end mode.
	/// </summary>
	private float lastEndCameraZeroHeight;


  [Serializable]
  public class CameraFadeSpeeds {
    /// <summary>
    /// Blend progress per second. A value of 1 finishes a transition in one second and 0.5 takes
    /// two seconds.
    /// </summary>
    public float startToMain = 1;
    public float mainToLast = 1;
    public float lastToFly = 1;
    public float flyToMain = 1;
    public float flyToFirst = 1;
  }

	[Serializable]
	public class ZoomCamera {
		/// <summary>
		/// Character heights over which the main camera moves from the begin offsets to the end
		/// offsets.
		/// </summary>
		public float minHeight = 6.0f;
		public float maxHeight = 10.0f;
		public Vector3 beginPos = new Vector3();
		public Vector3 endPos = new Vector3();
		public Vector3 beginLookAt = new Vector3();
		public Vector3 endLookAt = new Vector3();
	}

  [Serializable]
  public class SimpleCamera {
    public Vector3 pos = new Vector3();
    public Vector3 lookAt = new Vector3();
  }

  [Serializable]
  public class ZoomOnHeightCamera {
    [NonSerialized]
    public CameraMode cameraMode;
    /// <summary>
    /// Height on terrain at or above which the first camera switches to its fly frame, but only
    /// while the character is on a part before the main part.
    /// </summary>
    public float groundHeight = 10.0f;

    public Vector3 groundPos = new Vector3();
    public Vector3 groundLookAt = new Vector3();
    public Vector3 flyPos = new Vector3();
    public Vector3 flyLookAt = new Vector3();

    public enum CameraMode { fly, grounded };
    [NonSerialized]
    public float currentFade = 0.0f;

    public float fadeSpeed = 1.0f;
  }

  public enum CameraMode { start, first, main, end, fly };

	void Start () {
    // Orthographic sorting orders transparent objects by distance along the view direction rather
    // than from the camera position.
    GetComponent<Camera>().transparencySortMode = TransparencySortMode.Orthographic;
	}

	void LateUpdate () {
    if (Input.GetKeyDown(KeyCode.M) && HillrideDebugMode.isDebug) {
      freeze = freeze ? false : true;
    }
    if (freeze) {
      return;
    }

    // Both fade values are advanced before positioning, so this frame's pose uses the updated
    // blends.
    HandleCameraFading();
    HandleFirstCameraFading();

    UpdateCameraPosition();
    TransferCameraPositionToBackground();
	}

	public void ChangeCameraMode(CameraMode newCameraMode, bool force = false) {
    // Forcing sets the fade to 1, so the new mode shows at once. isFadingCameraMode is still set
    // and is cleared on the next HandleCameraFading.
    currentCameraFade = force ? 1.0f : 0.0f;
    isFadingCameraMode = true;

    if (currentCameraMode == CameraMode.start && newCameraMode == CameraMode.main) {
      currentFadeSpeed = fadeSpeeds.startToMain;
    } else if (currentCameraMode == CameraMode.fly && newCameraMode == CameraMode.first) {
      currentFadeSpeed = fadeSpeeds.flyToFirst;
    } else if (currentCameraMode == CameraMode.main && newCameraMode == CameraMode.end) {
      currentFadeSpeed = fadeSpeeds.mainToLast;
    } else if (currentCameraMode == CameraMode.end && newCameraMode == CameraMode.fly) {
      currentFadeSpeed = fadeSpeeds.lastToFly;
    } else if (currentCameraMode == CameraMode.fly && newCameraMode == CameraMode.main) {
      currentFadeSpeed = fadeSpeeds.flyToMain;
    }

    // Changing to the mode that is already current makes prev equal to current, so the blend has
    // no visible effect.
    prevCameraMode = currentCameraMode;
    currentCameraMode = newCameraMode;
	}

  public void ResetForNewLevel () {
    // A new level starts the first camera fully in its fly frame.
    this.firstCamera.cameraMode = ZoomOnHeightCamera.CameraMode.fly;
    this.firstCamera.currentFade = 0.0f;
  }

	public void UpdateCameraPosition () {
		Vector3 prevPos = new Vector3();
		Vector3 prevLookAt = new Vector3();
		Vector3 targetPos = new Vector3();
		Vector3 targetLookAt = new Vector3();
		Vector3 finalPos = new Vector3();
		Vector3 finalLookAt = new Vector3();

		GetCameraTransformByMode(currentCameraMode, ref targetPos, ref targetLookAt);

	  if (currentCameraFade < 1.0f) {
			// The previous mode is evaluated only while blending. This matters because the first
			// and end getters also rewrite lastEndCameraZeroHeight.
			GetCameraTransformByMode(prevCameraMode, ref prevPos, ref prevLookAt);
	  }

		if (currentCameraFade >= 1.0f) {
			finalPos = targetPos;
			finalLookAt = targetLookAt;
		} else {
			// Per-component SmoothStep eases in and out; at fade 0.5 the camera is exactly midway.
			finalPos.x = Mathf.SmoothStep(prevPos.x, targetPos.x, currentCameraFade);
			finalPos.y = Mathf.SmoothStep(prevPos.y, targetPos.y, currentCameraFade);
			finalPos.z = Mathf.SmoothStep(prevPos.z, targetPos.z, currentCameraFade);

			finalLookAt.x = Mathf.SmoothStep(prevLookAt.x, targetLookAt.x, currentCameraFade);
			finalLookAt.y = Mathf.SmoothStep(prevLookAt.y, targetLookAt.y, currentCameraFade);
			finalLookAt.z = Mathf.SmoothStep(prevLookAt.z, targetLookAt.z, currentCameraFade);
		}

		transform.position = finalPos;
		transform.LookAt(finalLookAt);
	}

    private void TransferCameraPositionToBackground() {
        if (terrainBackgroundHandler == null) {
            return;
        }
        // Only the camera's y coordinate is passed on.
        terrainBackgroundHandler.UpdatePositons(transform.position.y);
    }

  private void HandleCameraFading () {
    if (!isFadingCameraMode) {
      return;
    }

    // Example: with speed 2 and a deltaTime of 0.1, the fade rises 0.2 per frame and reaches 1
    // after five frames.
    currentCameraFade += currentFadeSpeed * Time.deltaTime;
    if (currentCameraFade >= 1.0f) {
      currentCameraFade = 1.0f;
    }

    if (currentCameraFade >= 1) {
      isFadingCameraMode = false;
    }
  }

  private void HandleFirstCameraFading () {
    if (currentCameraMode != CameraMode.first) {
      return;
    }

    var partIndex = terrainHandler.GetCurrentGroundedTerrainPartIndex();
    var height = characterController.GetHeightOnTerrain();
    // A negative index, or one at or past the main part, leaves the frame choice unchanged. A
    // single threshold decides in both directions.
    if (partIndex >= 0 && partIndex < terrainHandler.generator.levelHandler.GetIndexOfMainPart()) { // On start part
      if (height >= firstCamera.groundHeight && firstCamera.cameraMode == ZoomOnHeightCamera.CameraMode.grounded) {
        firstCamera.cameraMode = ZoomOnHeightCamera.CameraMode.fly;
      } else if (height < firstCamera.groundHeight && firstCamera.cameraMode == ZoomOnHeightCamera.CameraMode.fly) {
        firstCamera.cameraMode = ZoomOnHeightCamera.CameraMode.grounded;
      }
    }

    // The fade moves toward 1 when grounded and toward 0 when flying. With fadeSpeed 1 at 50
    // frames per second, a full switch takes 50 frames.
    firstCamera.currentFade += firstCamera.fadeSpeed * Time.deltaTime * (firstCamera.cameraMode == ZoomOnHeightCamera.CameraMode.grounded ? 1f : -1f);
    if (firstCamera.currentFade > 1.0f) {
      firstCamera.currentFade = 1.0f;
    } else if (firstCamera.currentFade < 0.0f) {
      firstCamera.currentFade = 0.0f;
    }
  }

  /// <summary>
  /// Each case overwrites both outputs. A value that matches no case leaves the caller's vectors
  /// untouched.
  /// </summary>
  private void GetCameraTransformByMode (CameraMode cameraMode, ref Vector3 destPos, ref Vector3 destLookAt) {
    switch (cameraMode) {
    case CameraMode.start:
      GetStartCameraTransform(out destPos, out destLookAt);
      break;
    case CameraMode.first:
      GetFirstCameraTransform(out destPos, out destLookAt);
      break;
    case CameraMode.main:
      GetMainCameraTransform(out destPos, out destLookAt);
      break;
    case CameraMode.end:
      GetEndCameraTransform(out destPos, out destLookAt);
      break;
    case CameraMode.fly:
      GetFlyCameraTransform(out destPos, out destLookAt);
      break;
    }
  }

  private void GetStartCameraTransform (out Vector3 destPos, out Vector3 destLookAt) {
    destPos = characterController.transform.position + this.startCamera.pos;
    destLookAt = characterController.transform.position + this.startCamera.lookAt;
  }

  private void GetFirstCameraTransform (out Vector3 destPos, out Vector3 destLookAt) {
    var partIndex = terrainHandler.GetCurrentGroundedTerrainPartIndex();
    var playerPosition = characterController.transform.position;

    // The ground height is sampled live only in first mode, on a start part, in the grounded
    // frame. Otherwise the ground frame stays anchored at the saved height.
    var groundLocalHeight = lastEndCameraZeroHeight;
    if (currentCameraMode == CameraMode.first && partIndex >= 0 && partIndex < terrainHandler.generator.levelHandler.GetIndexOfMainPart() && firstCamera.cameraMode == ZoomOnHeightCamera.CameraMode.grounded) {
      groundLocalHeight = terrainHandler.GetHillZeroHeightOnPosition(playerPosition.x);
    }
    // Saving the height lets the end camera and later first-camera calls continue from it without
    // a jump.
    this.lastEndCameraZeroHeight = groundLocalHeight;
    // The ground frame sits in the z = 0 plane and does not follow the character's z.
    var onLocalGround = new Vector3(playerPosition.x, groundLocalHeight, 0);

    // The fly frame follows the full character position, including height.
    var flyFramePos = characterController.transform.position + firstCamera.flyPos;
    var flyFrameLookAt = characterController.transform.position + firstCamera.flyLookAt;

    var groundFramePos = onLocalGround + this.firstCamera.groundPos;
    var groundFrameLookAt = onLocalGround + this.firstCamera.groundLookAt;

    var cameraPos = new Vector3();
    var cameraLookAt = new Vector3();

    cameraPos.x = Mathf.SmoothStep(flyFramePos.x, groundFramePos.x, firstCamera.currentFade);
    cameraPos.y = Mathf.SmoothStep(flyFramePos.y, groundFramePos.y, firstCamera.currentFade);
    cameraPos.z = Mathf.SmoothStep(flyFramePos.z, groundFramePos.z, firstCamera.currentFade);

    cameraLookAt.x = Mathf.SmoothStep(flyFrameLookAt.x, groundFrameLookAt.x, firstCamera.currentFade);
    cameraLookAt.y = Mathf.SmoothStep(flyFrameLookAt.y, groundFrameLookAt.y, firstCamera.currentFade);
    cameraLookAt.z = Mathf.SmoothStep(flyFrameLookAt.z, groundFrameLookAt.z, firstCamera.currentFade);

    // not smooth camera, since this is already smoothed
    destPos = cameraPos;
    destLookAt = cameraLookAt;
  }

  private void GetEndCameraTransform (out Vector3 destPos, out Vector3 destLookAt) {
    var playerPosition = characterController.transform.position;
    // When end is only the previous mode during a blend, its height is frozen at the saved value
    // instead of resampling the terrain.
    var groundLocalHeight = currentCameraMode == CameraMode.end ? terrainHandler.GetHillZeroHeightOnPosition(playerPosition.x) : lastEndCameraZeroHeight;
    this.lastEndCameraZeroHeight = groundLocalHeight; // Save for later use
    var onGround = new Vector3(playerPosition.x, groundLocalHeight, 0);

    destPos = onGround + this.endCamera.pos;
    destLookAt = onGround + this.endCamera.lookAt;
  }

  private void GetFlyCameraTransform (out Vector3 destPos, out Vector3 destLookAt) {
    destPos = characterController.transform.position + this.flyCamera.pos;
    destLookAt = characterController.transform.position + this.flyCamera.lookAt;
  }

	private void GetMainCameraTransform (out Vector3 destPos, out Vector3 destLookAt) {
		float height = characterController.transform.position.y;
		// Example: with minHeight 6, maxHeight 10 and height 8, this gives 0.5, which becomes 50
		// and adds half the end-minus-begin difference to each offset.
		float zoomPercent = (height - mainCamera.minHeight) / (mainCamera.maxHeight - mainCamera.minHeight);

		zoomPercent = zoomPercent * 100;

		Vector3 posResult = new Vector3(characterController.transform.position.x + mainCamera.beginPos.x, characterController.transform.position.y + mainCamera.beginPos.y, characterController.transform.position.z + mainCamera.beginPos.z);
		Vector3 lookAtResult = new Vector3(characterController.transform.position.x + mainCamera.beginLookAt.x, characterController.transform.position.y + mainCamera.beginLookAt.y, characterController.transform.position.z + mainCamera.beginLookAt.z);

		// Clamping to 0..100 stops the zoom from overshooting the begin or end offsets.
		if (zoomPercent < 0) {
			zoomPercent = 0;
		} else if (zoomPercent > 100) {
			zoomPercent = 100;
		}

		posResult.x += (mainCamera.endPos.x - mainCamera.beginPos.x) / 100 * zoomPercent;
		posResult.y += (mainCamera.endPos.y - mainCamera.beginPos.y) / 100 * zoomPercent;
		posResult.z += (mainCamera.endPos.z - mainCamera.beginPos.z) / 100 * zoomPercent;

		lookAtResult.x += (mainCamera.endLookAt.x - mainCamera.beginLookAt.x) / 100 * zoomPercent;
		lookAtResult.y += (mainCamera.endLookAt.y - mainCamera.beginLookAt.y) / 100 * zoomPercent;
		lookAtResult.z += (mainCamera.endLookAt.z - mainCamera.beginLookAt.z) / 100 * zoomPercent;

		// Above maxHeight, y becomes maxHeight plus the end offset, so the camera stops rising
		// with the character while x and z keep following.
		if (height > mainCamera.maxHeight) {
			posResult.y = mainCamera.maxHeight + mainCamera.beginPos.y + (mainCamera.endPos.y - mainCamera.beginPos.y);
			lookAtResult.y = mainCamera.maxHeight + mainCamera.beginLookAt.y + (mainCamera.endLookAt.y - mainCamera.beginLookAt.y);
		}

		destPos = posResult;
		destLookAt = lookAtResult;
	}
}
