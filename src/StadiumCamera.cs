/*
 * Drives the stadium's main camera. Init caches the Camera, adds a SmoothLookAt, reads the
 * batter's handedness and puts the follow marker on the mirrored side. The other methods use what
 * Init caches, so it must run first. Each frame LateUpdate picks one behaviour in priority order:
 * scripted onboarding drift, finding the ball and player, facing the follow marker during the
 * start-up flight, chasing or orbiting a follow target, or snapping back to the stored look
 * rotation. Public methods switch between these modes through the shared follow target,
 * slow-motion type, onboarding mode and start-up flag, while iTween moves the camera between
 * poses.
 */
using UnityEngine;
using CYVERA.Analytics;

public class StadiumCamera : MonoBehaviour {
    // Public Vars
    public GameObject m_pitchersCage, m_stadium, m_bounting, m_jumboScreen, m_cameraFollowObject;

    // Private 
    private Vector3 m_playerPosition;

    /// <summary>
    /// Local position captured by Init or UpdateCameraPosition; SetFollowingTarget tweens back here
    /// when the follow target is cleared.
    /// </summary>
    private Vector3 m_startPosition = Vector3.zero;
    /// <summary>
    /// One unit above m_startPosition and kept in step with it; SetFollowingTarget tweens here when
    /// a target is set.
    /// </summary>
    private Vector3 m_lookPosition = Vector3.zero;
    /// <summary>
    /// LateUpdate restores this rotation whenever nothing is followed and the start-up flag is
    /// clear; it stays identity until an UpdateCameraRotation overload stores one.
    /// </summary>
    private Quaternion m_lookRotation = Quaternion.identity;
    /// <summary>
    /// m_lookTime is how many seconds the follow tween takes; the return tween takes half of it.
    /// </summary>
    private float m_lookTime = 1.0f, m_startFov = 90.0f, m_targetFov, m_fovTime;

    private float m_fovTimeOriginal = 4.0f, m_targetFovOriginal = 30.0f;
    /// <summary>
    /// m_leftHanded is set only in Init and chooses the mirrored paths, positions and orbit
    /// direction everywhere else.
    /// </summary>
    private bool m_didSetBallReference, m_didSetPlayerReference, m_needStartUpCamera, m_slowMotionEnabled, m_ballCamEnabled, m_leftHanded;
    /// <summary>
    /// m_followingTarget drives the chase in LateUpdate; m_rotateAroundTarget is set only for the
    /// orbit shot and cleared by SlowMotionCameraStop.
    /// </summary>
    private GameObject m_followingTarget, m_rotateAroundTarget, m_focusDistanceMarker;

    private Camera m_camera;
    private eGameMode m_gameMode;
    private BallBase m_ball;
    private PlayerDB m_playerDB;
    private StayAboveParent m_stayAboveParent;
    private StayAboveParentBar m_stayAboveParentBar;
    private SmoothLookAt m_smoothLookAt;
    private eSlowMotionCameraType m_slowMotionCamType;
    private eOnboardingMode m_onboardingMode;

    // Accessor
    public Vector3 PlayerPosition {
        get { return m_playerPosition; } set { m_playerPosition = value; }
    }
    public bool NeedStartUpCamera {
        get { return m_needStartUpCamera; } set { m_needStartUpCamera = value; }
    }
    public bool SlowMotionEnabled {
        get { return m_slowMotionEnabled; } set { m_slowMotionEnabled = value; }
    }

    // Setup
    //
    public GameObject FollowTarget {
        // A non-null target points SmoothLookAt at it and turns the camera to face it at once, so
        // the first frame does not wait for smoothing. Null clears SmoothLookAt, which lets
        // LateUpdate's own LookAt take over.
        set {
            m_followingTarget = value;

            if (m_followingTarget != null) {
                m_smoothLookAt.target = m_followingTarget.transform;
                transform.LookAt(m_followingTarget.transform);
            }
            else
                m_smoothLookAt.target = null;
        }
        get { return m_followingTarget; }
    }

    public eOnboardingMode OnboardingMode { get { return m_onboardingMode; } }

    /// <summary>
    /// Must run before the other public methods and before LateUpdate matters, because m_camera,
    /// m_smoothLookAt, m_gameMode and m_leftHanded are set only here.
    /// </summary>
    public void Init() {
        m_onboardingMode = eOnboardingMode.None;

        m_gameMode = GameMode.GetGameMode();        // Needed

        m_camera = GetComponent<Camera>();
        m_smoothLookAt = gameObject.AddMissingComponent<SmoothLookAt>();

        // Clears the Ball layer's bit from the culling mask, so this camera does not render
        // objects on that layer.
        m_camera.cullingMask &= ~(1 << LayerMask.NameToLayer("Ball"));                  // Camera on start, so cuold be issue with race conditions

        // Records the starting pose; the look position sits one unit above it, e.g. a start of (0,
        // 2, -5) gives (0, 3, -5).
        m_startPosition = transform.localPosition;
        m_lookPosition = m_startPosition + new Vector3(0, 1.0f, 0);

        // NOTE: right now, the player db doesn't get initialized right
        // away on start, so keep the conditional.
        if (DatabaseManager.Instance != null) {
            m_playerDB = DatabaseManager.PlayerDb;
        }

        m_startFov = m_camera.fieldOfView;
        
        PlayerDB db = DatabaseManager.PlayerDb;
        ObjectPersistence.Player playerData = db.GetPlayer(DatabaseManager.ActiveUser.PlayerUsed);
        // Left-handed batters get the follow marker at x = -53 and right-handed at x = 53,
        // mirroring the start-up view across the x axis with the same height and depth.
        if (playerData.ShouldBatLeft) {
            m_cameraFollowObject.transform.position = new Vector3(-53.0f, 11.0f, 85.0f);
            m_leftHanded = true;
        }
        else {
            m_cameraFollowObject.transform.position = new Vector3(53.0f, 11.0f, 85.0f);
        }

        // On low-spec devices, finds the FlareLayer behaviour on Camera.main by type name and
        // disables it if present.
        if (SetRenderQuality.IsLowSpecDevice()) {
            Behaviour halo = (Behaviour)Camera.main.GetComponent("FlareLayer");
            if (halo != null) {
                halo.enabled = false;
            }
        }
    }

    // Public Methods
    //
    public void UpdateCameraPosition(Vector3 Position) {
        // Sets the position in world space but reads the start back as local position, the space
        // the islocal tweens in SetFollowingTarget use.
        gameObject.transform.position = Position;
        m_startPosition = transform.localPosition;
        m_lookPosition = m_startPosition + new Vector3(0, 1.0f, 0);
    }
    /// <summary>
    /// Both overloads store the rotation as well as applying it, so LateUpdate keeps holding it
    /// when nothing is followed.
    /// </summary>
    public void UpdateCameraRotation(Vector3 Rotation) {
        m_lookRotation = Quaternion.Euler(Rotation);
        transform.rotation = m_lookRotation;
    }
    public void UpdateCameraRotation(Quaternion Rotation) {
        m_lookRotation = Rotation;
        transform.rotation = m_lookRotation;
    }
    /// <summary>
    /// Also resets m_startFov to the new value.
    /// </summary>
    public void UpdateCameraFieldOfView(float fieldOfView) {
        gameObject.GetComponent<Camera>().fieldOfView = fieldOfView;
        m_startFov = m_camera.fieldOfView;
    }
    public void DisablePitchersCage() {
        m_pitchersCage.SetActive(false);
        m_bounting.SetActive(false);
    }
    public void EnablePitchersCage() {
        m_pitchersCage.SetActive(true);
        m_bounting.SetActive(true);
    }
    /// <summary>
    /// Passing the current target again returns early, so a tween already running is not restarted.
    /// A target narrows the field of view to 50 and tweens to the look position over m_lookTime (1
    /// second by default). Null sets 40 and tweens back to the start in half that time.
    /// </summary>
    public void SetFollowingTarget(GameObject target) {
        if (m_followingTarget == target) return;

        FollowTarget = target;

        if (m_followingTarget != null) {
            m_camera.fieldOfView = 50.0f;
            // Stopping all tweens on the camera first keeps an earlier move, such as the start-up
            // path, from running against the new one.
            iTween.Stop(gameObject);
            iTween.MoveTo(gameObject, iTween.Hash("name", "cameraFollow", "position", m_lookPosition, "islocal", true, "time", m_lookTime, "easetype", "easeInOutQuad"));
        }
        else {
            m_camera.fieldOfView = 40.0f;
            iTween.Stop(gameObject);
            iTween.MoveTo(gameObject, iTween.Hash("name", "cameraFollow", "position", m_startPosition, "islocal", true, "time", m_lookTime / 2.0f, "easetype", "easeInOutQuad"));
        }
    }
    /// <summary>
    /// Flies the camera and the follow marker along the iTween paths for the batter's side over 9
    /// seconds, with the marker easing out more sharply than the camera. LateUpdate keeps the
    /// camera facing the marker only while NeedStartUpCamera is true.
    /// </summary>
    public void StartingCamera() {
        int time = 9;
        if (m_leftHanded) {
            iTween.MoveTo(gameObject, iTween.Hash("path", iTweenPath.GetPath("CameraPathLH"), "time", time, "easetype", iTween.EaseType.easeOutQuad));
            iTween.MoveTo(m_cameraFollowObject, iTween.Hash("path", iTweenPath.GetPath("CameraFollowPathLH"), "time", time, "easetype", iTween.EaseType.easeOutCubic));
        }
        else {
            iTween.MoveTo(gameObject, iTween.Hash("path", iTweenPath.GetPath("CameraPathRH"), "time", time, "easetype", iTween.EaseType.easeOutQuad));
            iTween.MoveTo(m_cameraFollowObject, iTween.Hash("path", iTweenPath.GetPath("CameraFollowPathRH"), "time", time, "easetype", iTween.EaseType.easeOutCubic));
        }
    }
    /// <summary>
    /// The int maps to eSlowMotionCameraType by position: 0 None, 1 OrbitAround, 2
    /// SideShotPullingAway, 3 AboveAndBehind. It uses m_ball, which LateUpdate finds lazily, so a
    /// BallBase must already have been found. The follow field is set directly, not through
    /// FollowTarget, so SmoothLookAt keeps whatever target it had. With type 0 the bat becomes the
    /// target and LateUpdate uses the ordinary distance-based chase.
    /// </summary>
    public void SlowMotionCamera(int type) {
        m_slowMotionCamType = (eSlowMotionCameraType)type;
        m_followingTarget = m_ball.tweakables.m_bat;

        if (m_slowMotionCamType == eSlowMotionCameraType.OrbitAround)
            m_rotateAroundTarget = m_ball.tweakables.m_bat;
        else if (m_slowMotionCamType == eSlowMotionCameraType.SideShotPullingAway) {
            // Puts the camera beside the batter, with x mirrored by handedness, before the
            // pull-away drift starts.
            transform.position = new Vector3(m_leftHanded ? -2.677f : 2.677f, 1.89f, -2.932f);
            transform.LookAt(m_followingTarget.transform);
        }
        else if (m_slowMotionCamType == eSlowMotionCameraType.AboveAndBehind) {
            m_followingTarget = m_ball.gameObject;
            // Starts 0.35 above the ball and 1.65 back along z from the camera's current depth.
            Vector3 pos = new Vector3(m_followingTarget.transform.position.x, m_followingTarget.transform.position.y + 0.35f, transform.position.z - 1.65f);
            transform.position = pos;
            transform.LookAt(m_followingTarget.transform);
        }

        // Hides the ball tweakables panel for the shot; SlowMotionCameraStop shows it again.
        m_ball.tweakables.m_panel.SetActive(false);
        m_slowMotionEnabled = true;
    }
    public void SlowMotionCameraStop() {
        m_slowMotionCamType = eSlowMotionCameraType.None;

        // Resets the time scale to normal speed.
        Time.timeScale = 1.0f;
        m_followingTarget = null;
        m_rotateAroundTarget = null;

        m_ball.tweakables.m_panel.SetActive(true);
        m_slowMotionEnabled = false;
    }

    private void OnFovUpdate(float fov) {
        m_camera.fieldOfView = fov;
    }

    // Enumerated Types
    //
    public enum eSlowMotionCameraType { None, OrbitAround, SideShotPullingAway, AboveAndBehind }
    public enum eOnboardingMode { None, StadiumShot, WalkupShotLeftHanded, WalkupShotRightHanded, Intro }

    // Private Methods
    //
    void LateUpdate() {
        // Onboarding
        //
        if (m_gameMode == eGameMode.Onboarding && m_onboardingMode != eOnboardingMode.None) {
            // Onboarding shots move a fixed amount per frame, not per second, so their speed
            // depends on frame rate. For example, the stadium shot yaws 0.065 degrees a frame,
            // about 3.9 degrees a second at 60 fps. The return below skips all other logic while a
            // shot is active.
            if (m_onboardingMode == eOnboardingMode.StadiumShot) {
                Vector3 rotation = transform.eulerAngles;
                UpdateCameraRotation(new Vector3(rotation.x, rotation.y + 0.065f, rotation.z));
            }
            else if (m_onboardingMode == eOnboardingMode.WalkupShotLeftHanded) {
                Vector3 position = transform.position;
                // Because this goes through UpdateCameraPosition, m_startPosition and
                // m_lookPosition move with the camera every frame.
                UpdateCameraPosition(new Vector3(position.x - 0.001f, position.y + 0.00005f, position.z + 0.0005f));
            }
            else if (m_onboardingMode == eOnboardingMode.WalkupShotRightHanded) {
                Vector3 position = transform.position;
                UpdateCameraPosition(new Vector3(position.x + 0.001f, position.y + 0.00005f, position.z + 0.0005f));
            }

            return;
        }

        // The ball and player are searched for every frame until found, and this camera registers
        // itself on each one.
        if(!m_didSetBallReference) {
            m_ball = FindObjectOfType(typeof(BallBase)) as BallBase;
            if (m_ball != null) {
               m_ball.StadiumCamera = this;
               m_didSetBallReference = true;
            }
        } 	
        // The rest of the chain hangs off this else, so no start-up, follow or rotation-restore
        // logic runs until the player has been found, including on the frame it is found.
        if(!m_didSetPlayerReference) {
            PlayerModel player = FindObjectOfType(typeof(PlayerModel)) as PlayerModel;

            if (player != null) {
                player.m_stadiumCamera = this;
                m_didSetPlayerReference = true;
            }
        } else if (m_needStartUpCamera) {
            // During the start-up flight the camera keeps facing the follow marker as the marker
            // moves along its own path.
            transform.LookAt(m_cameraFollowObject.transform.position);
        } else if(m_followingTarget != null) {
		    if ( m_slowMotionCamType == eSlowMotionCameraType.OrbitAround) {
                if(m_rotateAroundTarget != null) {
                    int rotationSpeed = m_leftHanded ? 22 : -22;
				    // Dividing by Time.timeScale cancels the slow motion in deltaTime, so the
				    // orbit runs at 22 degrees per real second. For example, at timeScale 0.25 a
				    // deltaTime of 0.004 s turns as much as 0.016 s would. Left-handed orbits one
				    // way and right-handed the other.
				    transform.RotateAround(m_rotateAroundTarget.transform.position, Vector3.up, rotationSpeed * (1/(Time.timeScale)) * Time.deltaTime);
                }
		    } else if(m_slowMotionCamType == eSlowMotionCameraType.SideShotPullingAway) {
			    // The target is a fixed offset (-0.05, -0.1, -0.2) from the current position,
			    // about 0.23 units away. Each frame moves the smaller of that distance and 12 ×
			    // deltaTime, giving a steady drift away and down.
			    float step = 12.0f * Time.deltaTime;
			    Vector3 targetDir = new Vector3(transform.position.x - 0.05F, transform.position.y - 0.1F, transform.position.z - 0.2F);
                transform.position = Vector3.MoveTowards(transform.position, targetDir, step);
            } else if(m_slowMotionCamType == eSlowMotionCameraType.AboveAndBehind) {
                float step = 16.0f * Time.deltaTime;
                // Chases a point 0.125 above the ball and 0.5 further along z, at up to 16 units
                // per second.
                Vector3 targetDir = new Vector3(m_followingTarget.transform.position.x, m_followingTarget.transform.position.y + 0.125F, m_followingTarget.transform.position.z + 0.5F);
                transform.position = Vector3.MoveTowards(transform.position,targetDir, step);
            } else {
    		    // NOTE: This is the distance, the higher the number the sooner the cam speeds up to the target
                float distance = Mathf.Max(0, 140.0f - Vector3.Distance(transform.position, m_followingTarget.transform.position));
                // Max speed is the *, the higher the number the faster the camera can move
    		    float speed = Mathf.Min(8.0f, Mathf.Pow(Mathf.Abs(distance), 2) / 1000.0f);
    	
    		    // Speed is (140 − distance)² / 1000, capped at 8. At 100 units away: 40² / 1000 =
    		    // 1.6 units/s. At 60 away: 80² / 1000 = 6.4. At about 50.6 or closer the cap of 8
    		    // applies. At 140 or more the speed is 0 and the camera holds still.
    		    float step = Time.deltaTime * speed;
                transform.position = Vector3.MoveTowards(transform.position, m_followingTarget.transform.position, step);
            }
	
            // When SmoothLookAt has no target, as when the follow field was set directly instead
            // of through FollowTarget, the camera turns to the target here.
            if(m_smoothLookAt.target == null)
                transform.LookAt(m_followingTarget.transform);
        }
        else if (transform.rotation != m_lookRotation) {
            // With nothing followed, any rotation left by tweens or LookAt is replaced by the
            // stored look rotation.
            transform.rotation = m_lookRotation;
        }
    }

    // Onboarding Methods
    //
    public void StartOnboardingSequence() {
        // Moves to a fixed high view of the stadium and extends the far clip plane to 2000 for the
        // wide shot. If a target was being followed, SetFollowingTarget(null) then sets the field
        // of view to 40 and tweens back to the start just stored. If no target was set, it returns
        // early and 50 remains.
        Debug.Log("----- StartOnboardingSequence called");
        m_onboardingMode = eOnboardingMode.StadiumShot;
        UpdateCameraPosition(new Vector3(-15.0f, 40.0f, 120.0f));
        UpdateCameraRotation(new Vector3(17.0f, 165.0f, 0.0f));
        m_camera.farClipPlane = 2000.0f;
        m_camera.fieldOfView = 50.0f;
        SetFollowingTarget(null);
    }
    /// <summary>
    /// Moves to the walk-up pose for the batter's side and switches LateUpdate to the matching
    /// drift; right-handed uses the default pose.
    /// </summary>
    public void AdvanceOnboardingSequence() {
        Vector3 position = new Vector3(0.4f, 0.6f, -1.8f);
        Vector3 rotation = new Vector3(350.0f, 316.0f, 0.0f);

        if (m_leftHanded) {
            position = new Vector3(-0.5f, 0.8f, -0.51f);
            rotation = new Vector3(348.0f, 66.0f, 0.0f);
            m_onboardingMode = eOnboardingMode.WalkupShotLeftHanded;
        }
        else {
            m_onboardingMode = eOnboardingMode.WalkupShotRightHanded;
        }

        UpdateCameraPosition(position);
        UpdateCameraRotation(rotation);
    }
    public void EndOnboardingSequence() {
        // Lets LateUpdate resume its normal modes and restores the far clip plane to 1000 and the
        // field of view to 40.
        m_onboardingMode = eOnboardingMode.None;
        m_camera.farClipPlane = 1000.0f;
        m_camera.fieldOfView = 40.0f;
    }
}

public static class StadiumCameraExtensions {
    /// <summary>
    /// Runs the same flights as StadiumCamera.StartingCamera but with a caller-chosen duration, and
    /// reads handedness from the active user's player record instead of a cached flag.
    /// </summary>
    public static void StartingCamera(float time, GameObject camera, GameObject followObject) {
        PlayerDB db = DatabaseManager.PlayerDb;
        ObjectPersistence.Player playerData = db.GetPlayer(DatabaseManager.ActiveUser.PlayerUsed);
        if (playerData.ShouldBatLeft) {
            iTween.MoveTo(camera, iTween.Hash("path", iTweenPath.GetPath("CameraPathLH"), "time", time, "easetype", iTween.EaseType.easeOutQuad));
            iTween.MoveTo(followObject, iTween.Hash("path", iTweenPath.GetPath("CameraFollowPathLH"), "time", time, "easetype", iTween.EaseType.easeOutCubic));
        }
        else {
            iTween.MoveTo(camera, iTween.Hash("path", iTweenPath.GetPath("CameraPathRH"), "time", time, "easetype", iTween.EaseType.easeOutQuad));
            iTween.MoveTo(followObject, iTween.Hash("path", iTweenPath.GetPath("CameraFollowPathRH"), "time", time, "easetype", iTween.EaseType.easeOutCubic));
        }
    }
}
