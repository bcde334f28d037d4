// MainScene: the play in the stadium - camera, batter, pitcher, the pitches' paths, the strike zone and its bat,
// the game manager and clock, and each game mode's ball (GameModes holds them; the loading screen wakes one).
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Builds the stadium in an order the later steps rely on: the balls are made before the pitch
	/// paths, because PitchPaths stores the authentic and arcade ball objects, and the authentic
	/// ball exists before Jumbotron, which follows it.
	/// </summary>
	private static void MainScene()
	{
		GameObject cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
		cameraObject.AddComponent<Camera>();
		cameraObject.AddComponent<AudioListener>();
		StadiumCamera stadiumCamera = cameraObject.AddComponent<StadiumCamera>();
		MoveCamera moveCamera = cameraObject.AddComponent<MoveCamera>();
		// CameraSpots builds a new Tweakables on each call, so the authentic and arcade camera
		// settings are separate objects and changing one leaves the other as it is.
		moveCamera.tweakablesAuth = CameraSpots();
		moveCamera.tweakablesArcade = CameraSpots();
		// The right- and left-handed paths mirror each other across x (8 against -8) and end at
		// (0, 1, -3), the batter's view that CameraSpots uses for its start and game positions.
		CameraPath("CameraPathRH", new Vector3(8f, 6f, -12f), new Vector3(0f, 1f, -3f));
		CameraPath("CameraPathLH", new Vector3(-8f, 6f, -12f), new Vector3(0f, 1f, -3f));
		CameraPath("CameraFollowPathRH", new Vector3(53f, 11f, 85f), new Vector3(0f, 1f, 0f));
		CameraPath("CameraFollowPathLH", new Vector3(-53f, 11f, 85f), new Vector3(0f, 1f, 0f));

		GameObject uiCameraObject = new GameObject("UICamera");
		// UICameraRef and the touch tweakables' m_NGUICamera point to the same Camera component on
		// this object.
		uiCameraObject.AddComponent<UICameraRef>().m_UICamera = uiCameraObject.AddComponent<Camera>();

		TouchManager touch = new GameObject("TouchManager").AddComponent<TouchManager>();
		UISprite bat = new GameObject("Bat").AddComponent<UISprite>();
		bat.transform.position = new Vector3(0f, 0.8f, 0f);
		// The two strike zones share a centre and size, and the reticule is a 0.08 square at that
		// same centre, at the bat's height of 0.8.
		touch.tweakables = new TouchManager.Tweakables
		{
			m_strikeZoneDecreasePercentage = 100f,
			m_strikeZone = Box("StrikeZone", new Vector3(0f, 0.8f, 0f), new Vector3(0.5f, 0.6f, 0.05f)),
			m_strikeZone2 = Box("StrikeZone2", new Vector3(0f, 0.8f, 0f), new Vector3(0.5f, 0.6f, 0.05f)),
			m_reticule = Box("Reticule", new Vector3(0f, 0.8f, 0f), new Vector3(0.08f, 0.08f, 0.05f)),
			m_bat = bat,
			m_NGUICamera = uiCameraObject.GetComponent<Camera>()
		};

		GameObject batter = new GameObject("Batter");
		// The cast throws InvalidCastException if PlayerModelRig returns anything other than a
		// PlayerModel.
		PlayerModel model = (PlayerModel)PlayerModelRig(batter);
		model.m_animator.avatar = new Avatar();
		model.m_stadiumCamera = stadiumCamera;

		GameObject pitcherObject = new GameObject("Pitcher");
		// The pitcher stands at z 18.4, just behind the balls' start point at z 17 and height 1.8
		// that AddBall and the pitch paths' first node use.
		pitcherObject.transform.position = new Vector3(0f, 0f, 18.4f);
		pitcherObject.AddComponent<Pitcher>().m_animator = pitcherObject.AddComponent<Animator>();

		GameObject modes = new GameObject("GameModes");
		GetGameObjectForMode forMode = modes.AddComponent<GetGameObjectForMode>();
		GameObject authentic = Child(modes, "Authentic");
		// Authentic and head-to-head both use Ball, arcade uses BallArcade, and only the authentic
		// holder gets AuthenticAI.
		BallBase authenticBall = AddBall<Ball>(authentic);
		authentic.AddComponent<AuthenticAI>();
		GameObject arcade = Child(modes, "Arcade");
		BallBase arcadeBall = AddBall<BallArcade>(arcade);
		GameObject headToHead = Child(modes, "HeadToHead");
		AddBall<Ball>(headToHead);
		// All three holders are made inactive, so no mode's ball runs until its holder is turned
		// on through the GetGameObjectForMode fields set below.
		foreach (GameObject holder in new[] { authentic, arcade, headToHead })
			holder.SetActive(false);
		Set(forMode, "m_authentic", authentic);
		Set(forMode, "m_arcade", arcade);
		Set(forMode, "m_headToHead", headToHead);

		GameObject pathsObject = new GameObject("PitchPaths");
		Paths paths = pathsObject.AddComponent<Paths>();
		paths.speedRange = new Paths.SpeedRange { m_FourSeamFastballMin = 78, m_FourSeamFastballMax = 86 };
		PathsArcade arcadePaths = pathsObject.AddComponent<PathsArcade>();
		arcadePaths.speedRange = new PathsArcade.SpeedRange { m_SpeedMin = 70, m_SpeedMax = 90 };
		// SetPaths is called before the names and crossings are read, and the loop indexes
		// crossings by the names' index, so both arrays must be the same length.
		arcadePaths.SetPaths();
		string[] names = arcadePaths.GetPaths();
		Vector2[] crossings = arcadePaths.GetPathsVector();
		var pitchPaths = new List<iTweenPath>();
		for (int i = 0; i < names.Length; i++)
		{
			iTweenPath path = Child(pathsObject, names[i]).AddComponent<iTweenPath>();
			path.pathName = names[i];
			Vector2 c = crossings[i];
			// There are four nodes: the release point, a midpoint at z 8.5, the plate crossing at
			// z 0, and a point 1.5 past the plate that is 0.1 lower. For example, a crossing of
			// (0.2, 0.7) gives a midpoint of (0.1, 1.35, 8.5), because (1.8 + 0.7) * 0.5 + 0.1 =
			// 1.35, and an end point of (0.2, 0.6, -1.5).
			path.nodes = new List<Vector3> { new Vector3(0f, 1.8f, 17f), new Vector3(c.x * 0.5f, (1.8f + c.y) * 0.5f + 0.1f, 8.5f), new Vector3(c.x, c.y, 0f), new Vector3(c.x, c.y - 0.1f, -1.5f) };
			pitchPaths.Add(path);
		}
		PitchPaths pitches = pathsObject.AddComponent<PitchPaths>();
		Set(pitches, "m_paths", pitchPaths.ToArray());
		Set(pitches, "m_ballAuthentic", authenticBall.gameObject);
		Set(pitches, "m_ballArcade", arcadeBall.gameObject);

		GameObject manager = new GameObject("GameManager");
		manager.AddComponent<GameManagerBase>();
		Set(manager.AddComponent<Timer>(), "m_countDownSeconds", 120f);

		// The field's centre is at y -0.5 and its height is 1, so its top face lies at y 0. The
		// crowd wall rises from 0 to 20 at z 140.
		Box("Field", new Vector3(0f, -0.5f, 60f), new Vector3(150f, 1f, 150f)).AddComponent<FieldCollider>();
		Box("Crowd", new Vector3(0f, 10f, 140f), new Vector3(250f, 20f, 10f)).AddComponent<CrowdCollider>();
		Jumbotron(authenticBall);
		SprayChart();
	}

	/// <summary>The spray chart of the balls in play, and the line prefab it loads for each.</summary>
	private static void SprayChart()
	{
		new GameObject("SprayChart").AddComponent<SprayChart>();
		GameObject prefabs = new GameObject("SprayChartPrefabs");
		// The prefab holder is inactive, so the line template does not render. The lambda captures
		// line, so each lookup of "SprayChartLine" yields this same template object.
		prefabs.SetActive(false);
		SprayChartLine line = Child(prefabs, "SprayChartLine").AddComponent<SprayChartLine>();
		line.lineRenderer = line.gameObject.AddComponent<LineRenderer>();
		Resources.Register("SprayChartLine", () => line.gameObject);
	}

	private static T AddBall<T>(GameObject holder) where T : BallBase
	{
		GameObject ball = Child(holder, "Ball");
		ball.transform.position = new Vector3(0f, 1.8f, 17f);
		// Unity runs Awake when a component is added, so the Rigidbody and SphereCollider already
		// exist when the ball component T is added last.
		ball.AddComponent<Rigidbody>();
		ball.AddComponent<SphereCollider>().radius = 0.037f;
		return ball.AddComponent<T>();
	}

	private static GameObject Box(string name, Vector3 position, Vector3 size)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		go.AddComponent<BoxCollider>().size = size;
		return go;
	}

	private static void CameraPath(string name, Vector3 from, Vector3 to)
	{
		iTweenPath path = new GameObject(name).AddComponent<iTweenPath>();
		path.pathName = name;
		// The middle node sits halfway along the path and is raised by 2. For CameraPathRH this is
		// (4, 3.5, -7.5) + (0, 2, 0) = (4, 5.5, -7.5).
		path.nodes = new List<Vector3> { from, Vector3.Lerp(from, to, 0.5f) + Vector3.up * 2f, to };
	}

	// The batter's view from behind the plate (start and game), and the views of left, center and right field.
	private static MoveCamera.Tweakables CameraSpots()
	{
		// The start and game views are identical. The left and right field cameras mirror each
		// other (x -40 with yaw 45, x 40 with yaw -45), and the centre one sits 25 up and 10
		// behind the plate.
		return new MoveCamera.Tweakables
		{
			m_cameraPosStart = new Vector3(0f, 1f, -3f), m_cameraRotStart = Vector3.zero, m_fieldOfViewStart = 40f,
			m_cameraPosGame = new Vector3(0f, 1f, -3f), m_cameraRotGame = Vector3.zero, m_fieldOfViewGame = 40f,
			tweakableCameras = new[]
			{
				new MoveCamera.TweakableCamera { cameraPos = new Vector3(-40f, 20f, 20f), cameraRot = new Vector3(15f, 45f, 0f), fieldOfView = 50f },
				new MoveCamera.TweakableCamera { cameraPos = new Vector3(0f, 25f, -10f), cameraRot = new Vector3(15f, 0f, 0f), fieldOfView = 50f },
				new MoveCamera.TweakableCamera { cameraPos = new Vector3(40f, 20f, 20f), cameraRot = new Vector3(15f, -45f, 0f), fieldOfView = 50f }
			}
		};
	}
}
