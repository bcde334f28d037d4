/*
 * Builds and drives the batter model for both a UI preview and the in-game batter. Start or
 * SetPlayer reads the player record, and SetupPlayer applies body, skin, shoes, gloves, bat,
 * sprites, head and jersey. The m_loaded* fields cache what is already applied, so repeat calls
 * skip unchanged parts unless a force flag is passed. For bundle players, the CMS bundle is
 * requested and the result is finished in CMSLoadComplete, which applies head materials, animation
 * clip overrides, the jumbotron image and intro audio. Each frame, Update positions the model,
 * turns touch input into swings, clears animator flags by state and starts the walk-up camera.
 * LateUpdate then mirrors the bat joints for left-handed batters.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using OP = ObjectPersistence;
using ContentManagementSystem;
using DG.Tweening;

using Random = UnityEngine.Random;

public class PlayerModel : MonoBehaviour
{
    /// <summary>
    /// Public shared value. UpdateBlendShapeValues separately treats a body size of 50 as neutral.
    /// </summary>
    public static int averageWeightValue = 50;
    public enum eBodyType
    {
        Average,
        Heavy
    }
    /// <summary>
    /// Start fills this from GetComponent when it is left unassigned. Every animator call below is
    /// gated on the avatar and controller being valid.
    /// </summary>
    public Animator			m_animator;
	/// <summary>
	/// For plain bats, LH is shown for right-handed batters and RH for left-handed ones. The Year
	/// pair follows the same rule for bats that have a Year.
	/// </summary>
	public GameObject		m_BatLH;
	public GameObject		m_BatRH;
	public GameObject		m_BatYearLH;
	public GameObject		m_BatYearRH;
    /// <summary>
    /// Head, helmet, body shape and animator setup use entry 0 only. Skin, glove, cleat and
    /// default-head textures walk every entry.
    /// </summary>
    public PlayerModelBodyType[] m_bodyTypes;
    public PlayerHeadModel	m_headModelController;


    /// <summary>
    /// Used by Update for the walk-up start, the startup camera flag and onboarding steps.
    /// </summary>
    public StadiumCamera m_stadiumCamera;
	/// <summary>
	/// Cleared the first time the pregame click is handled, so the camera start sequence runs once
	/// per instance.
	/// </summary>
	private bool				m_startingCamera = true;

	// Add an event to register a callback that will fire when the player's bundle had loaded
	public event System.Action<OP.Player> PlayerSetupCompleteCallback;

	// Add an event to register a callback that will fire when any CMS content for the player is done loading
	public event System.Action<OP.Player> CMSLoadCompleteCallback;
	
	/// <summary>
	/// Selects the preview path. Start does not set it up, it is hidden while its bundle loads, it
	/// gets a fixed pose and it plays idle. Otherwise the gameplay path with touch handling runs.
	/// </summary>
	[SerializeField]
	private bool m_UIPlayer			= false;

	protected OP.Player			m_player;
	
	/// <summary>
	/// True from the moment Update turns a touch into a swing until ResetAnimation or Reset clears
	/// it. This allows one swing per cycle.
	/// </summary>
	private bool				m_swinged = false;
	[SerializeField]
	private bool				m_swingContactPointMade = false;

	/// <summary>
	/// Set by Update once the batter reaches idle after a walk-up, or enters a swing state.
	/// </summary>
	private bool				m_playerWalkUpFinished	= false;

	/// <summary>
	/// Set when any walk-up state is seen. It gates re-enabling touch when idle is reached.
	/// </summary>
	private bool				m_gameStarted = false;
	public bool PlayerWalkUpFinished
	{
		get { return m_playerWalkUpFinished; }
		set { this.m_playerWalkUpFinished = value; }
	}

	/// <summary>
	/// Update writes m_position to the transform every frame. The rotation is applied only when the
	/// player changes in SetupPlayer.
	/// </summary>
	private Vector3				m_position;
	private Vector3				m_rotation;
	private Quaternion			m_rotation_quaternion;

	/// <summary>
	/// Set by any setter that reloads textures. SetupPlayer clears it and unloads unused resources
	/// for non-bundle players.
	/// </summary>
	private bool				m_dirty		= false;
	/// <summary>
	/// True for a UI player between the bundle request in SetupPlayer and CMSLoadComplete.
	/// LoadingCMSPlayer polls it.
	/// </summary>
	private bool                isLoadingPlayer = false;

	// Don't bother doing any updates if a new one is not required
	private int					m_loadedPlayer = -1;
	private int					m_loadedPlayerYear = 2015;
	/// <summary>
	/// -1 means nothing is applied yet, so the first setter call always does work. For gloves and
	/// cleats, -1 is also the fallback id when the database has no record.
	/// </summary>
	private int					m_loadedBat = -1;
	private int					m_loadedGlove = -1;
	private int					m_loadedCleat = -1;
	private int					m_loadedSkinTone = -1;
	/// <summary>
	/// Holds the skin tone whose head texture was last applied to the default heads, so SetHead
	/// reloads it only when the tone changes.
	/// </summary>
	private int					m_loadedDefaultHead = -1;
	/// <summary>
	/// Raised by every Swinged call, whether the value is true or false.
	/// </summary>
	public event System.Action OnPlayerModelSwing;

	public string UsedBatName
	{
		// For example, m_loadedBat 3 gives "Bat3". The glove and cleat names below follow the same
		// pattern with their own prefixes.
		get { return "Bat" + m_loadedBat.ToString(); }
	}

	public string UsedCleatsName
	{
		get { return "Shoes_" + m_loadedCleat.ToString(); }
	}

	public string UsedGlovesName
	{
		get { return "BattingGlove_" + m_loadedGlove.ToString(); }
	}

	private UniformTexture		m_uniformTexture;


	/// <summary>
	/// Replaced by SetSprite or CMSLoadComplete. The previous texture is unloaded with
	/// Resources.UnloadAsset first.
	/// </summary>
	private Texture2D			m_uiHeadSprite;
	public Texture2D UIHeadSprite
	{
		get { return this.m_uiHeadSprite; }
	}

	private Texture2D			m_uiTeamSprite;
	public Texture2D UITeamSprite
	{
		get { return this.m_uiTeamSprite; }
	}

	/// <summary>
	/// Intro voice item registered by CMSLoadComplete. OnDestroy removes it from AudioController
	/// and unloads its clip.
	/// </summary>
	private AudioItem           m_cmsAudioIntro = null;
	/// <summary>
	/// PlayerData found under the CMS bundle root. It supplies textures, facial hair, signature
	/// clips, intro audio and the jumbotron image.
	/// </summary>
	private PlayerData			m_playerMetaData;
	public PlayerData PlayerMetaData
	{
		get { return this.m_playerMetaData; }
	}


	/// <summary>
	/// Points to the last instance that ran SetupPlayer. The static activate and deactivate
	/// methods, and CMSLoadComplete on UI players, act on it.
	/// </summary>
	private static PlayerModel	m_playerModel;

	public OP.Player Player
	{
		get { return m_player; }
	}

	public bool IsLoadingPlayer
	{
		get { return isLoadingPlayer; }
	}

    /// <summary>
    /// Hashed lazily into _idleAnimHash, in Start's animator callback or the first ready Update.
    /// </summary>
    private string _idleAnimationName = "Base.batter_idleReady01";
    /// <summary>
    /// Found by FindObjectOfType in Start. Update keeps retrying while it is null.
    /// </summary>
    private TouchManager m_touchManager;

    private int mainLeanValue;
    private int mainHeavyValue;

    /// <summary>
    /// BatTriggerPosition and BatTriggerZPosition use the R point for left-handed batters and the L
    /// point otherwise.
    /// </summary>
    public Transform batLContactPoint;
    public Transform batRContactPoint;

    /// <summary>
    /// The body is empty, so every DebugPrint call produces no output. Debug.Log calls still log.
    /// </summary>
    public static void DebugPrint(string str)
	{
	}

	// Use this for initialization
	private void Start()
	{
		// A missing TouchManager here is retried each frame in Update.
		m_touchManager = FindObjectOfType(typeof(TouchManager)) as TouchManager;

		// Only when the database is up does this instance load the active user's chosen player.
		if (DatabaseManager.Instance != null)
		{
			this.m_player = DatabaseManager.PlayerDb.GetPlayer(DatabaseManager.ActiveUser.PlayerUsed);
		}

		// UI players are not set up here. A caller must use SetPlayer or Refresh.
		if (this.m_player != null && !this.m_UIPlayer)
		{
			this.SetupPlayer();
		}

		if (m_animator == null) m_animator = GetComponent<Animator>();
		// Waits until the animator has a valid avatar and a controller, because hashing and
		// playing idle before that has no effect.
		StartCoroutine(WaitForAnimatorCallback(() =>
		{
			_idleAnimHash = Animator.StringToHash(_idleAnimationName);
			if (this.m_UIPlayer) m_animator.Play(_idleAnimHash);
		}));
	}

    private void OnDestroy()
    {
        // Releases the intro item registered for this player. The name check guards the removal by
        // name.
        if (this.m_cmsAudioIntro != null)
        {
            if (this.m_cmsAudioIntro.Name != null)
            {
                AudioController.RemoveAudioItem(this.m_cmsAudioIntro.Name);
            }
            this.m_cmsAudioIntro.UnloadAudioClip();
            this.m_cmsAudioIntro = null;
        }
    }

    /// <summary>
    /// Reapplies the current m_player. Each setter still skips the parts its cache says are
    /// unchanged.
    /// </summary>
    public void SetPlayer()
	{
		this.SetupPlayer();
	}

	public void SetPlayer(int id)
	{
		// If the lookup yields null, SetupPlayer returns without changing anything.
		this.m_player = DatabaseManager.PlayerDb.GetPlayer(id);
		this.SetupPlayer();
	}

	public void ForceRefresh()
	{
		// Resetting the player cache makes SetupPlayer treat the same player as new: it reloads
		// the bundle, sprite, head and jersey and reapplies pose and handedness. Skin and
		// equipment still reload only when their own ids differ.
		this.m_loadedPlayer = -1;
		Refresh();
	}

	public void Refresh()
	{
        this.SetupPlayer();
    }

    /// <summary>
    /// Runs on ScreenManager, because SetupPlayer deactivates this GameObject while the bundle
    /// loads. It shows a blocker except during the first screen load, and waits until
    /// CMSLoadComplete clears isLoadingPlayer.
    /// </summary>
    private IEnumerator LoadingCMSPlayer()
    {
        LabelPopup loadingCMSPlayerBlocker = null;

        if (!ScreenManager.Instance.isLoadingForTheFirstTime)
        {
            loadingCMSPlayerBlocker = PopupFactory.CreateLoadingBlocker(string.Empty, 5f, false);
        }

        while (isLoadingPlayer)
        {
            yield return null;
        }

        if (loadingCMSPlayerBlocker != null)
        {
            Destroy(loadingCMSPlayerBlocker.gameObject);
        }
    }

	private void CMSLoadComplete(GameObject playerRoot, OP.Player player)
	{
		DebugPrint("CMSLoadComplete");
		if (playerRoot == null)
		{
			DebugPrint("playerRoot == null");
		}
		else
		{
			DebugPrint("playerRoot: " + playerRoot.ToString());
		}

		if(player == null)
		{
			DebugPrint("player == null");
		}
		else
		{
			DebugPrint("player: " + player.ToString());
		}

		// Runs before the id check, so a stale result still ends the UI wait and shows the model
		// again.
		if (m_UIPlayer)
		{
			this.isLoadingPlayer = false;
            m_playerModel.gameObject.SetActive(true);
		}

		// The player changed while this bundle was loading. The stale root is destroyed and
		// nothing else is applied, including the completion callback.
		if (player.Id != this.m_player.Id)
		{
			DebugPrint("CMSLoadComplete: Mismatching playerId, aborting");

			if (playerRoot != null)
			{
				GameObject.Destroy(playerRoot);
			}
			return;
		}

		// The bundle root is only a carrier. Its textures, clips and audio are taken out below,
		// and the root is destroyed at the end.
		if (playerRoot != null)
		{
			Debug.Log("!!--> CMSLoadComplete: Loading player from CMS GameObject");

			var t = playerRoot.transform;
			m_playerMetaData = t.GetComponentInChildren<PlayerData>();

			// Loading a player from CMS
			if (!string.IsNullOrEmpty(player.Head))
			{
				// If we have a head override we need to load that
				bool usedDefaultHead = this.m_headModelController.ProcessCMSHead(playerRoot, player, m_bodyTypes[0].LODCollection);

				// Hack to swap materials on the CMS player
				SkinnedMeshRenderer[] skins = GetComponentsInChildren<SkinnedMeshRenderer>(true);
				// The first renderer whose name contains "arms", in any case, decides whether the
				// material swap runs at all.
				SkinnedMeshRenderer filteredSkins = skins.FirstOrDefault(Mesh => { return Mesh.name.ToLower().Contains("arms"); });

				if (filteredSkins != null)
				{
					// The arms' shared material is captured once and reused for later players.
					// Setting textures on it changes every renderer that shares it.
					if (this.defaultMaterial == null) this.defaultMaterial = filteredSkins.sharedMaterial;
					this.defaultMaterial.SetTexture("_MainTex", this.m_playerMetaData.Albedo);
					this.defaultMaterial.SetTexture("_BumpMap", this.m_playerMetaData.Normal);
					this.defaultMaterial.SetTexture("_OcclusionMap", this.m_playerMetaData.AO);

					// Head meshes named after player.Head, and any eyes mesh, are switched to the
					// same textured material.
					for (int i = 0; i < skins.Length; i++)
					{
						if (skins[i].gameObject.name.Contains(player.Head) || skins[i].gameObject.name.ToLower().Contains("eyes"))
						{
							skins[i].sharedMaterial = this.defaultMaterial;
						}
					}

					// Legacy arms get a fresh copy of legacyArmMaterial with the skin-tone arm
					// texture from Skin_RBI. If that texture is missing, the arms keep their
					// material. The beard is always cleared here.
					if (this.m_playerMetaData.useLegacyArmMaterial)
					{
						Texture playerTypeTexture = Resources.Load(string.Format("Skin_RBI/Arms{0}", this.m_player.SkinTone)) as Texture;
						if (playerTypeTexture != null)
						{
							this.legacyArmMaterial.SetTexture("_MainTex", playerTypeTexture);
							filteredSkins.sharedMaterial = new Material(this.legacyArmMaterial);
						}
						this.defaultMaterial.SetTexture("_BeardAlbedoMap", null);
					}
					else
					{
						// The beard texture is loaded from FacialHair by the enum's name, and its
						// tint comes from PlayerData. None removes the beard.
						if(this.m_playerMetaData.facialHair == PlayerData.FacialHairType.None)
						{
							this.defaultMaterial.SetTexture("_BeardAlbedoMap", null);
						}
						else
						{
							this.defaultMaterial.SetTexture("_BeardAlbedoMap", Resources.Load(string.Format("FacialHair/FacialHair_{0}", this.m_playerMetaData.facialHair.ToString())) as Texture);
							this.defaultMaterial.SetColor("_BeardColor", this.m_playerMetaData.facialHairColor);
						}

						filteredSkins.sharedMaterial = this.defaultMaterial;
					}
				}

				// Shows the default head items only if ProcessCMSHead reported falling back to
				// them. Otherwise the left helmet is hidden.
				this.HeadLoadComplete(usedDefaultHead);
			}
			else
			{
				// With no head override, the Resources head path is forced.
				this.SetHead(true);
			}

			// Hack to fix old models that may not have clip overrides
			CMSLoadJerseyComplete(m_playerMetaData);

			// Override target clip with clip from player meta data
			var overrideController = m_animator.runtimeAnimatorController as AnimatorOverrideController;
			// Assumes the animator's controller is an AnimatorOverrideController.
			var clipOverrides = new AnimationClipOverrides(overrideController.overridesCount);
			overrideController.GetOverrides(clipOverrides);

			// Every existing override is cleared first, so clips from a previous player do not
			// survive. Signature clips are then keyed by their clipType name.
			foreach (var clip in clipOverrides)
			{
				clipOverrides[clip.Key.name] = null;
			}
			
			// Set our desired overrides
			if (m_playerMetaData.SignatureClips != null && m_playerMetaData.SignatureClips.Length > 0)
			{
				foreach (var signatureClip in m_playerMetaData.SignatureClips)
				{
					if (signatureClip != null && signatureClip.clip != null)
					{
						clipOverrides[signatureClip.clipType.ToString()] = signatureClip.clip;
					}
				}
			}

			overrideController.ApplyOverrides(clipOverrides);

			// Assign our new controller with the overrides
			m_animator.runtimeAnimatorController = overrideController;
			// Handedness is pushed to the animator again because the controller was just
			// reassigned.
			m_animator.SetBool("PlayerHand", player.ShouldBatLeft);
			// The old head sprite is unloaded before the jumbotron image replaces it.
			if (this.m_uiHeadSprite != null)
			{
				Resources.UnloadAsset(this.m_uiHeadSprite);
				this.m_uiHeadSprite = null;
			}
			this.m_uiHeadSprite = this.m_playerMetaData.GetJumbotronImage() as Texture2D;

			//---------------------------------------------
			//      Setup audio item for intro
			//---------------------------------------------
			if(!this.m_UIPlayer && this.m_playerMetaData.IntroAudioClip != null)
			{
                // One audio name per player id, such as "Stad_Plyr_42" for id 42. An existing item
                // with that name is unloaded and removed first, so the add does not collide with
                // it.
                string intoAudioName = string.Format("Stad_Plyr_{0}", player.Id);

                AudioItem existingItem = AudioController.GetAudioItem(intoAudioName);
                if(existingItem != null)
                {
                    existingItem.UnloadAudioClip();
                    AudioController.RemoveAudioItem(intoAudioName);
                }
                
                this.m_cmsAudioIntro = AudioController.AddToCategory(AudioController.GetCategory("VO"), this.m_playerMetaData.IntroAudioClip, string.Format("Stad_Plyr_{0}", player.Id));
            }

            GameObject.Destroy(playerRoot);
		}
		else
		{
			// The bundle failed to load, so the jersey, sprite and head are forced from local
			// resources instead.
			DebugPrint("CMSLoadComplete: Failed to properly load assetBundle");
			this.SetJersey(true);
			this.SetSprite(true);
			this.SetHead(true);
		}

        // Fires after both the success and failure branches. Only the mismatch return skips it.
        if (this.CMSLoadCompleteCallback != null)
            CMSLoadCompleteCallback(player);

        // Frees assets left over from the destroyed bundle root and the replaced textures.
        Resources.UnloadUnusedAssets();
	}
	
	private void SetupPlayer()
	{
		Debug.Log("!!--> Setup Player");

		if(this.m_player == null)
		{
			return;
		}

		m_playerModel = this;

        // A bundle is requested only when the player id differs from the one already applied. The
        // result arrives through CMSLoadComplete.
        if(this.m_player.AssetBundle && this.m_loadedPlayer != this.m_player.Id)
        {
			if (m_UIPlayer)
			{
				// The UI model stays hidden, and a blocker stays up, until CMSLoadComplete turns
				// loading off.
				this.isLoadingPlayer = true;
                m_playerModel.gameObject.SetActive(false);
                ScreenManager.Instance.StartCoroutine(LoadingCMSPlayer());
            }

            DebugPrint("SetupPlayer LoadPlayerBundle");

            ContentManagementSystem.CMS_Player.LoadPlayerBundle(this.m_player, CMSLoadComplete);
        }

		// Each setter checks its own cache. SetBodyType has no cache and always reassigns the
		// body's animator controller.
		this.SetBodyType();
		this.SetSkin();
		this.SetShoes();
		this.SetGloves();
		this.SetBat();
		this.SetSprite(false);

		// Bundle players get their head and jersey in CMSLoadComplete instead.
		if (!this.m_player.AssetBundle)
		{
			this.SetHead(false);
			this.SetJersey(false);
		}

		// The per-player pose runs only on a change. The id is recorded last, so SetSprite,
		// SetHead, SetJersey and SetBat above still see the player as changed.
		if(this.m_loadedPlayer != this.m_player.Id)
		{
			DebugPrint("SetupPlayer Player changed, doing some work");
			IsLeftHandedPlayer = this.m_player.ShouldBatLeft;
			if (m_UIPlayer)
			{
				m_animator.Play(Animator.StringToHash("Base.batter_idleReady01"));
				// The UI model stands at a fixed offset and is turned 180 degrees for left-handed
				// batters.
				m_position.Set(0, -0.9121828f, 0);
				m_rotation.Set(0, (IsLeftHandedPlayer) ? 180 : 0, 0);
			}
			else
			{
				// In game, the model shifts sideways by handedness: x is 0.7 for left-handed
				// batters and -0.7 for right-handed ones.
				this.m_position.Set((IsLeftHandedPlayer) ? 0.7f : -0.7f, 0, 0);
				m_rotation.Set(0, 0, 0);
			}
			m_animator.SetBool("PlayerHand", IsLeftHandedPlayer);

            if(GetComponent<PlayerSpotLightManager>() != null)
            {
                GetComponent<PlayerSpotLightManager>().SetLight(IsLeftHandedPlayer);
            }

            this.m_rotation_quaternion = Quaternion.Euler(m_rotation);
			gameObject.transform.rotation = m_rotation_quaternion;
            if (!this.m_UIPlayer)
            {
                m_animator.SetInteger("Random", 1);
            }

			this.m_loadedPlayer = m_player.Id;
		}

		// The bat objects' parent joints are cached for the mirroring in LateUpdate.
		this.leftWeaponJoint = m_BatLH.transform.parent;
		this.rightWeaponJoint = m_BatRH.transform.parent;

		// Bundle players are left out here because CMSLoadComplete unloads unused assets itself.
		if (this.m_dirty)
		{
			DebugPrint("Was Dirty");
			this.m_dirty = false;
			if (!this.m_player.AssetBundle)
			{
				Resources.UnloadUnusedAssets();
			}
		}

		// Set Player Layer for Player_PP
		string LayerName = "Player";
		// Every descendant is moved to the Player layer, including objects added by the setters
		// above.
		int LayerInt = LayerMask.NameToLayer(LayerName);
		ChangeLayersRecursively(this.gameObject.transform, LayerInt);

        // Fires on each setup that has a player, even while a bundle is still loading.
        if (this.PlayerSetupCompleteCallback != null)
            PlayerSetupCompleteCallback(m_player);
	}

	/// <summary>
	/// Sets the given transform and every descendant, depth first, to one layer.
	/// </summary>
	public static void ChangeLayersRecursively(Transform trans, int layerInt)
	{
		trans.gameObject.layer = layerInt;

		foreach (Transform child in trans)
		{
			ChangeLayersRecursively(child, layerInt);
		}
	}

	/// <summary>
	/// Requires SetupPlayer to have run on some instance first, because m_playerModel is assigned
	/// only there.
	/// </summary>
	public static void ActivatePlayerModel()
	{
		m_playerModel.gameObject.SetActive(true);
	}

	public static void DeactivatePlayerModel()
	{
		m_playerModel.gameObject.SetActive(false);
	}

	private	void SetSprite(bool force)
	{
		// Skips the work when the player has not changed, unless force is set.
		if(this.m_player == null || this.m_loadedPlayer == this.m_player.Id)
		{
			if(!force)
			{
				DebugPrint("SetSprite no work required");
				return;
			}
		}

		if (this.m_uiHeadSprite != null)
		{
			Resources.UnloadAsset(this.m_uiHeadSprite);
			this.m_uiHeadSprite = null;
		}
		// Spaces are stripped from the name. For example, AllStarGame 7 and name "First Last" give
		// "Heads/7/FirstLast". A missing texture falls back to the silhouette.
		string path = string.Format("Heads/{0}/{1}", this.m_player.AllStarGame, this.m_player.Name.Replace(" ", string.Empty));
		this.m_uiHeadSprite = (Texture2D)Resources.Load(path, typeof(Texture2D));

		if (this.m_uiHeadSprite == null)
		{
			this.m_uiHeadSprite = Resources.Load("Heads/9999/HeadSilhouette") as Texture2D;
		}

		if (this.m_uiTeamSprite != null)
		{
			Resources.UnloadAsset(this.m_uiTeamSprite);
			this.m_uiTeamSprite = null;
		}
	}

	/// <summary>
	/// Maps value linearly from one range to another. For example, Remap(25, 0, 49, 0, 100) gives
	/// 51.02. With clamp set, value is first limited to the input range, and a reversed range with
	/// fromMax below fromMin is handled.
	/// </summary>
	public static float Remap(float value, float fromMin, float fromMax, float toMin, float toMax, bool clamp = false)
	{
		if(clamp)
		{
			if (fromMax - fromMin >= 0)
			{
				value = value < fromMin ? fromMin : value;
				value = value > fromMax ? fromMax : value;
			}
			else
			{
				value = value > fromMin ? fromMin : value;
				value = value < fromMax ? fromMax : value;
			}
		}

		return (value - fromMin) * (toMax - toMin) / (fromMax - fromMin) + toMin;
	}

	/// <summary>
	/// A body size below 50 sets a lean weight, and a size above 50 sets a heavy weight. For 20,
	/// Remap(29, 0, 49, 0, 100) gives 59.18, which rounds to 59. For 75, Remap(75, 51, 100, 0, 100)
	/// gives 48.98, which rounds to 49. Only one side is written, and the other keeps its previous
	/// value. Exactly 50 zeroes both.
	/// </summary>
	private void UpdateBlendShapeValues(int bodySize)
	{
		if (bodySize < 50)
		{
			mainLeanValue = Mathf.RoundToInt(Remap(49 - bodySize, 0, 49, 0, 100, true));
		}
		else if (bodySize > 50)
		{
			mainHeavyValue = Mathf.RoundToInt(Remap(bodySize, 51, 100, 0, 100, true));
		}
		else
		{
			mainLeanValue = mainHeavyValue = 0;
		}
	}

	private void SetBodyType()
	{
		// Always replaces the animator controller, including any override controller
		// CMSLoadComplete installed earlier.
		m_animator.runtimeAnimatorController = m_bodyTypes[0].AnimatorController;

		// Model 0 activates every LOD root and sets child blend shape 1 to 0. Other models set it
		// to 100. Both set arm blend shape 2 to 100. Blend shape indexes are checked against the
		// mesh count first.
		if (this.m_player.Model == 0)
		{
			foreach (var body in m_bodyTypes[0].LODCollection)
			{
				body.Root.SetActive(true);
			}
            
            foreach (var lods in m_bodyTypes[0].LODCollection)
            {
				SkinnedMeshRenderer smrTJ = lods.Arms.GetComponent<SkinnedMeshRenderer>();
                if (2 < smrTJ.sharedMesh.blendShapeCount) smrTJ.SetBlendShapeWeight(2, 100);
                foreach (Transform child in lods.Root.transform)
                {
                    SkinnedMeshRenderer smr = child.gameObject.GetComponent<SkinnedMeshRenderer>();
                    if (smr != null && 1 < smr.sharedMesh.blendShapeCount)
                    {
                        smr.SetBlendShapeWeight(1, 0);
                    }
                }
            }
        }
        else
        {
			foreach (var body in m_bodyTypes[0].LODCollection)
			{
				SkinnedMeshRenderer smrTJ = body.Arms.GetComponent<SkinnedMeshRenderer>();
				if (2 < smrTJ.sharedMesh.blendShapeCount) smrTJ.SetBlendShapeWeight(2, 100);
				foreach (Transform child in body.Root.transform)
				{
					SkinnedMeshRenderer smr = child.gameObject.GetComponent<SkinnedMeshRenderer>();
					if (smr != null && 1 < smr.sharedMesh.blendShapeCount)
					{
						smr.SetBlendShapeWeight(1, 100);
					}
				}
			}
		}
	}

	/// <summary>
	/// Toggles the default head items on every LOD of the first body type. When a custom head is in
	/// use, the left helmet is also hidden.
	/// </summary>
	private void HeadLoadComplete(bool useDefaultHead)
	{
		foreach (var body in m_bodyTypes[0].LODCollection)
		{
			// Use and activate the default head
			foreach (var headItem in body.DefaultHeadItems)
			{
				headItem.SetActive(useDefaultHead);
			}
		}

		// If we didn't revert to the default head, hide the left batting helmet
		if (!useDefaultHead)
		{
			foreach (var body in m_bodyTypes[0].LODCollection)
			{
				if (body.PlayerHelmetL)
				{
					body.PlayerHelmetL.SetActive(false);
				}
			}
		}
	}

	private void SetHead(bool force)
	{
		// Skips the work when the player has not changed, unless force is set.
		if(this.m_player == null || this.m_loadedPlayer == this.m_player.Id)
		{
			if(!force)
			{
				DebugPrint("SetHead no work required");
				return;
			}
		}

		this.m_dirty = true;

		// The head controller reports whether the default head is used. Only then are helmets or a
		// cap shown. A custom head leaves all three hidden.
		bool	useDefaultHead = this.m_headModelController.SetHead(this.m_player, m_bodyTypes[0].LODCollection);

		foreach (var body in m_bodyTypes[0].LODCollection)
		{
			for (var i = 0; i < body.DefaultHeadItems.Length; i++)
			{
				body.DefaultHeadItems[i].SetActive(useDefaultHead);
			}
		}

		var showBatHelmetLeft = false;
		var showBatHelmetRight = false;
		var showCap = false;
		
		if(useDefaultHead)
		{
			// the default head is being Used
			if(ContentManagementSystem.CMS.Instance.UseLocalCMS && !force)
			{
                ContentManagementSystem.CMS_Player.LoadPlayerBundle(this.m_player, this.CMSLoadComplete);
			}
			else
			{
				// Need to set the head to be the proper skin tone
				if (this.m_loadedDefaultHead != this.m_player.SkinTone)
				{
					this.m_loadedDefaultHead = this.m_player.SkinTone;
					// Reloaded only when the skin tone changes, and applied to the default heads
					// of every body type.
					Texture2D texture = (Texture2D)Resources.Load(string.Format("Skin/Head{0}", this.m_player.SkinTone), typeof(Texture2D));

					foreach (var bodyType in m_bodyTypes)
					{
						foreach (var body in bodyType.LODCollection)
						{
							foreach (var item in body.DefaultHeadItems)
							{
								Material mat = item.GetComponent<SkinnedMeshRenderer>().materials[0];
								this.SetMaterialTexture(mat, texture, null, true);
							}
						}
					}
				}

				// Arcade shows the helmet on the batting side, and other modes show the cap.
				if (GameMode.GetGameMode() == eGameMode.Arcade)
				{
					if (m_player.ShouldBatLeft)
					{
						showBatHelmetLeft = true;
					}
					else
					{
						showBatHelmetRight = true;
					}
				}
                else
                {
                    showCap = true;
                }
            }
		}

		foreach (var body in m_bodyTypes[0].LODCollection)
		{
			// PlayerHelmetL is null-checked, while PlayerHelmetR and Cap must exist on every LOD.
			if (body.PlayerHelmetL != null)
			{
				body.PlayerHelmetL.SetActive(showBatHelmetLeft);
			}
			body.PlayerHelmetR.SetActive(showBatHelmetRight);
            body.Cap.SetActive(showCap);
        }
	}

	private void SetMaterialTexture(Material mat, Texture tex, Texture normal, bool newMat = false)
	{
		// With newMat the second slot is "_MainTex", otherwise "_NormalTex". Stale textures are
		// cleared before assignment. A normal is set only if it is non-null and the shader has
		// that slot, so with newMat and a null normal only the main texture changes.
		string texName = newMat ? "_MainTex" : "_NormalTex";
		
		if (mat.mainTexture != null && mat.mainTexture != tex)
		{
			// clear out the previous main texture
			mat.mainTexture = null;
		}

		Texture hasTex = mat.GetTexture(texName);
		if (hasTex != null && hasTex != normal)
		{
			// clear out the previous normal texture
			mat.SetTexture(texName, null);
		}

		mat.mainTexture = tex;

		if (normal != null)
		{
			if (mat.HasProperty(texName))
			{
				mat.SetTexture(texName, normal);
			}
		}
	}

	//-----------------------------------
	//	RESET AND SET EQUIPMENT
	//-----------------------------------
	public void ResetEquipment()
	{
		// Reapplies the active user's selections. Each setter skips its item if the id is
		// unchanged.
		this.SetBat();
		this.SetGloves();
		this.SetShoes();
	}

	public void SetEquipment(OP.IEquipment equipment)
	{
		// Picks the setter by equipment type. Any other type is ignored.
		if (equipment.Type == OP.EquipmentStore.eEquipmentType.Bat)
		{
			this.SetBat(equipment);
		}
		else if (equipment.Type == OP.EquipmentStore.eEquipmentType.Glove)
		{
			this.SetGloves(equipment);
		}
		else if (equipment.Type == OP.EquipmentStore.eEquipmentType.Cleat)
		{
			this.SetShoes(equipment);	
		}
	}

    //-----------------------------------
    //	SET BAT
    //-----------------------------------
    private void SetBatTexure(OP.IEquipment bat)
	{
		// A bat with no Year uses the Resources texture "Bat{Id}". A bat with a Year uses its Year
		// material.
		if(string.IsNullOrEmpty(bat.Year))
		{
			this.LoadBatFromResources("Bat" + bat.Id);
		}
		else
		{
			this.LoadYearBatFromResources(bat);
		}

		this.m_loadedBat = bat.Id;
	}

	/// <summary>
	/// Loads the Resources glove texture for the given id and records the id as loaded.
	/// </summary>
	private void SetGloveTexture(OP.IEquipment glove)
	{

		this.LoadGlovesFromResources("BattingGlove_" + glove.Id);
		this.m_loadedGlove = glove.Id;
	}

	private void SetCleatTexture(OP.IEquipment cleat)
	{
		this.LoadCleatsFromResources("Shoes_" + cleat.Id);
		this.m_loadedCleat = cleat.Id;
	}

	// Callback for when a CMS bat has loaded
	private void CMSLoadCompleteBat(string batName, Texture tex, Texture normal)
	{
		// A CMS bat without a texture falls back to the Resources texture of the same name.
		DebugPrint("CMSLoadCompleteBat " + batName);
		if(tex == null)
		{
			this.LoadBatFromResources(batName);
		}
		else
		{
			this.LoadBatFromTexture(tex, normal);
		}
	}
	
	/// <summary>
	/// Exactly one of the four bat objects stays active, chosen by handedness and by whether the
	/// bat has a Year. Both hand variants get the material, so the active one shows it.
	/// </summary>
	private void SetBatMaterial(Material mat, bool yearBat)
	{
		bool left = this.m_player.ShouldBatLeft;

		m_BatLH.SetActive(!left && !yearBat);
		m_BatRH.SetActive(left && !yearBat);
		m_BatYearLH.SetActive(!left && yearBat);
		m_BatYearRH.SetActive(left && yearBat);

		if (yearBat)
		{
			m_BatYearLH.GetComponentInChildren<MeshRenderer>(true).material = mat;
			m_BatYearRH.GetComponentInChildren<MeshRenderer>(true).material = mat;
		}
		else
		{
			m_BatRH.transform.GetChild(0).GetComponent<MeshRenderer>().material = mat;
			m_BatLH.transform.GetChild(0).GetComponent<MeshRenderer>().material = mat;
		}
    }

	private void LoadBatFromResources(string batName)
	{
		DebugPrint("LoadBatFromResources " + batName);
		// The normal map is expected under the same name with "_N". A missing main texture
		// switches both textures to Bat0.
		Texture tex = (Texture)Resources.Load("Bat/" + batName, typeof(Texture));
		Texture normal = (Texture)Resources.Load("Bat/" + batName + "_N", typeof(Texture));
		if (tex == null)
		{
			DebugPrint("LoadBatFromResources using Bat0");
			tex = (Texture)Resources.Load("Bat/Bat0", typeof(Texture));
			normal = (Texture)Resources.Load("Bat/Bat0_N", typeof(Texture));
		}
		this.LoadBatFromTexture(tex, normal);
	}

	/// <summary>
	/// Shows only the plain bat for the batting side. Each plain bat's own material instance is
	/// textured through the renderer's materials array.
	/// </summary>
	private void LoadBatFromTexture(Texture tex, Texture normal)
	{
		DebugPrint("LoadBatFromTexture");
		bool left = this.m_player.ShouldBatLeft;

		m_BatLH.SetActive(!left);
		m_BatRH.SetActive(left);
		m_BatYearLH.SetActive(false);
		m_BatYearRH.SetActive(false);

		Material mat = m_BatLH.transform.GetChild(0).GetComponent<MeshRenderer>().materials[0];
		SetMaterialTexture(mat, tex, normal);

		mat = m_BatRH.transform.GetChild(0).GetComponent<MeshRenderer>().materials[0];
		SetMaterialTexture(mat, tex, normal);
	}

    private void LoadYearBatFromResources(OP.IEquipment bat)
	{
		DebugPrint("LoadYearBatFromResources " + bat.Id + "/" + bat.Name + "/" + bat.Year);

		Material mat;
		// For example, Year "Classic" and Id 12 load "Bat/Classic/Bat_12". If it is missing, the
		// method returns and leaves the bats as they were.
		string batPath = "Bat/" + bat.Year + "/" + "Bat_" + bat.Id;

		mat = (Material)Resources.Load(batPath, typeof(Material));

		if(mat == null)
		{
			return;
		}

		bool left = this.m_player.ShouldBatLeft;

		m_BatLH.SetActive(false);
		m_BatRH.SetActive(false);
		m_BatYearLH.SetActive(!left);
		m_BatYearRH.SetActive(left);

		MeshRenderer mrLeft = m_BatYearLH.GetComponentInChildren<MeshRenderer>(true);
		MeshRenderer mrRight = m_BatYearRH.GetComponentInChildren<MeshRenderer>(true);

		if(mrLeft != null)
        {
			mrLeft.material = mat;
        }
		if(mrRight != null)
        {
			mrRight.material = mat;
        }
	}

	/// <summary>
	/// Does nothing when there is no player.
	/// </summary>
	private void SetBat(OP.IEquipment newEquipment = null)
	{
		if(this.m_player != null)
		{

			bool left = this.m_player.ShouldBatLeft;

			// On a player change, the plain bats are switched to the new batting side before the
			// bat is resolved.
			if (this.m_loadedPlayer != this.m_player.Id)
			{
				this.m_BatRH.SetActive(left);
				this.m_BatLH.SetActive(!left);
			}

			// The user's bat is used, with -1 read as bat 0, unless an explicit equipment item is
			// passed.
			int batId = DatabaseManager.ActiveUser.EquipmentUsed[(int)OP.EquipmentStore.eEquipmentType.Bat];
			if(batId == -1)
			{
				batId = 0;
			}

			if(newEquipment != null)
			{
				batId = newEquipment.Id;
			}

            // Looked up even when unchanged, so the visibility step below has a record to read.
            OP.IEquipment bat = DatabaseManager.EquipmentDb.GetBat(this.m_loadedBat);
			if (this.m_loadedBat != batId)
			{
				this.m_dirty = true;

				this.m_loadedBat = batId;
				bat = DatabaseManager.EquipmentDb.GetBat(this.m_loadedBat);

				// An unknown bat id falls back to bat 0, and that choice is saved to the active
				// user.
				if(bat == null)
				{
					m_loadedBat = 0;
					bat = DatabaseManager.EquipmentDb.GetBat(this.m_loadedBat);
					DatabaseManager.ActiveUser.SetBat(m_loadedBat);
				}

				if (bat != null)
				{
					// The material arrives through the CMS callback. It picks plain or Year bat
					// objects from the record's Year.
					CMS_Equipment.LoadEquipmentMaterialById(OP.EquipmentStore.eEquipmentType.Bat,
						this.m_loadedBat,
						(Material mat) =>
						{
							if (mat != null)
							{
								SetBatMaterial(mat, !string.IsNullOrEmpty(bat.Year));
							}
							else
							{
                                Debug.Log("--> --> NULL BAT MATERIAL");
							}
						});
				}
			}
			else
			{
				//DEBUG
				DebugPrint("SetBat no work required");
			}


			// Visibility is reapplied on every call, even when no new material was requested.
			if (string.IsNullOrEmpty(bat.Year))
			{
				m_BatLH.SetActive(!left);
				m_BatRH.SetActive(left);
				m_BatYearLH.SetActive(false);
				m_BatYearRH.SetActive(false);
			}
			else
			{
				m_BatLH.SetActive(false);
				m_BatRH.SetActive(false);
				m_BatYearLH.SetActive(!left);
				m_BatYearRH.SetActive(left);
			}
        }       
    }

	private void LoadGlovesFromResources(string gloveName)
	{
		DebugPrint("LoadGlovesFromResources " + gloveName);
		
		// The first material gets the named texture, or BattingGlove_0 if it is missing.
		// BattingGlove_1 alone has a separate "_L" texture for the second material. Every other
		// glove reuses the same texture there.
		Texture tex = (Texture)Resources.Load("Gloves/" + gloveName, typeof(Texture));

		if (tex == null)
		{
			DebugPrint("LoadGlovesFromResources using BattingGlove_0");
			tex = (Texture)Resources.Load("Gloves/BattingGlove_0", typeof(Texture));
		}
		
		this.LoadGlovesFromTexture(tex, null);

		if (gloveName.Equals("BattingGlove_1"))
		{
			tex = (Texture)Resources.Load("Gloves/BattingGlove_1_L", typeof(Texture));
		}

		this.LoadGlovesFromTexture(tex, null, 1);
	}

	private void LoadGlovesFromTexture(Texture tex, Texture normal, int materialIndex = 0)
	{
		DebugPrint("LoadGlovesFromTexture");
		// A null normal defaults to the BattingGlove_0 normal. Materials beyond the renderer's
		// count are skipped.
		if (normal == null)
		{
			normal = (Texture)Resources.Load("Gloves/BattingGlove_0_N", typeof(Texture));
		}
		foreach (var bodyType in m_bodyTypes)
		{
			foreach (var body in bodyType.LODCollection)
			{
				SkinnedMeshRenderer gloves = body.Gloves.GetComponent<SkinnedMeshRenderer>();
				if (gloves.materials.Length > materialIndex)
				{
					Material mat = gloves.materials[materialIndex];
					SetMaterialTexture(mat, tex, normal);
				}
			}
		}
	}

	//we are going to apply the change here, pass off the textures for the glove
	private void ApplyGloveOverrideTexture(Texture tex)
	{
		// Writes to the shared glove material, so every renderer using it changes. All four mask
		// colours go to white, so the override texture shows untinted.
		foreach (var bodyType in m_bodyTypes)
		{
			foreach (var body in bodyType.LODCollection)
			{
				SkinnedMeshRenderer gloves = body.Gloves.GetComponent<SkinnedMeshRenderer>();

				gloves.sharedMaterial.mainTexture = tex;

				// reset the color mask to all white so it doesn't tint the tex
				gloves.sharedMaterial.SetColor("_RedMaskColor", Color.white);
				gloves.sharedMaterial.SetColor("_GreenMaskColor", Color.white);
				gloves.sharedMaterial.SetColor("_BlueMaskColor", Color.white);
				gloves.sharedMaterial.SetColor("_AlphaMaskColor", Color.white);
			}
		}
	}

	/// <summary>
	/// The first glove albedo is captured once, before any change. Mask-colour gloves and missing
	/// records restore it after an override texture replaced it.
	/// </summary>
	private Texture m_defaultGloveAlbedo;
	private void SetGloves(OP.IEquipment newEquipment = null)
	{
		// Runs on the first call only, and whitens all mask colours while capturing the albedo.
		if (m_defaultGloveAlbedo == null)
		{
			foreach (var bodyType in m_bodyTypes)
			{
				foreach (var body in bodyType.LODCollection)
				{
					SkinnedMeshRenderer gloves = body.Gloves.GetComponent<SkinnedMeshRenderer>();
					m_defaultGloveAlbedo = gloves.sharedMaterial.mainTexture;

					// reset the color mask to all white so it doesn't tint the tex
					gloves.sharedMaterial.SetColor("_RedMaskColor", Color.white);
					gloves.sharedMaterial.SetColor("_GreenMaskColor", Color.white);
					gloves.sharedMaterial.SetColor("_BlueMaskColor", Color.white);
					gloves.sharedMaterial.SetColor("_AlphaMaskColor", Color.white);
				}
			}
		}

		// The user's current glove is used unless an explicit equipment item is passed.
		int gloveId = (newEquipment == null) ? DatabaseManager.ActiveUser.EquipmentUsed[(int)OP.EquipmentStore.eEquipmentType.Glove] : newEquipment.Id;

		if (this.m_loadedGlove != gloveId)
		{
			this.m_dirty = true;

			this.m_loadedGlove = gloveId;

			OP.IEquipment gloves = DatabaseManager.EquipmentDb.GetGlove(m_loadedGlove);
			// An unknown glove id falls back to -1, and that choice is saved to the active user.
			// If -1 has no record either, the final branch resets the gloves to default.
			if(gloves == null)
			{
				m_loadedGlove = -1;
				gloves = DatabaseManager.EquipmentDb.GetGlove(m_loadedGlove);
				DatabaseManager.ActiveUser.SetGlove(m_loadedGlove);
			}

			string gloveName;
			if (m_loadedGlove != -1)
			{
				gloveName = UsedGlovesName;
			}
			else
			{
				gloveName = "BattingGlove_0";
			}
			// get the glove data and use that assets to load
			if(gloves != null)
			{
				// A glove with an override texture gets it from the CMS.
				if(!string.IsNullOrEmpty(gloves.OverrideTexture))
				{
					CMS_Equipment.LoadEquipmentTexture(OP.EquipmentStore.eEquipmentType.Glove,
						m_loadedGlove, 
						(Texture texture) =>
						{
							if(texture != null)
							{
								ApplyGloveOverrideTexture(texture);
							}
							else
							{
								Debug.Log("--> --> NULL Glove Texture");
							}
						});
				}
				else
				{
					// Up to four mask colours map in order to red, green, blue and alpha, and
					// missing entries become white. For example, two colours tint red and green
					// and leave blue and alpha white. A null array leaves the material untouched.
					if(gloves.MaskColors != null)
					{
						foreach (var bodyType in m_bodyTypes)
						{
							foreach (var body in bodyType.LODCollection)
							{
								SkinnedMeshRenderer gloveObject = body.Gloves.GetComponent<SkinnedMeshRenderer>();
								//reset in case we had normal gloves before.
								gloveObject.sharedMaterial.mainTexture = m_defaultGloveAlbedo;

								//now let's not set the mainTexture and compare whether it's just the colors that were changed
								if (gloves.MaskColors.Length > 0)
								{
									gloveObject.sharedMaterial.SetColor("_RedMaskColor", gloves.MaskColors[0]);
								}
								else
								{
									gloveObject.sharedMaterial.SetColor("_RedMaskColor", Color.white);
								}

								if (gloves.MaskColors.Length > 1)
								{
									gloveObject.sharedMaterial.SetColor("_GreenMaskColor", gloves.MaskColors[1]);
								}
								else
								{
									gloveObject.sharedMaterial.SetColor("_GreenMaskColor", Color.white);
								}

								if (gloves.MaskColors.Length > 2)
								{
									gloveObject.sharedMaterial.SetColor("_BlueMaskColor", gloves.MaskColors[2]);
								}
								else
								{
									gloveObject.sharedMaterial.SetColor("_BlueMaskColor", Color.white);
								}

								if (gloves.MaskColors.Length > 3)
								{
									gloveObject.sharedMaterial.SetColor("_AlphaMaskColor", gloves.MaskColors[3]);
								}
								else
								{
									gloveObject.sharedMaterial.SetColor("_AlphaMaskColor", Color.white);
								}
							}
						}
					}
				}
			}else
            {
                // With no glove record, the default albedo comes back with all masks white.
                foreach (var bodyType in m_bodyTypes)
                {
                    foreach (var body in bodyType.LODCollection)
                    {
                        SkinnedMeshRenderer gloveObject = body.Gloves.GetComponent<SkinnedMeshRenderer>();
                        //reset in case we had normal gloves before.
                        gloveObject.sharedMaterial.mainTexture = m_defaultGloveAlbedo;

                         gloveObject.sharedMaterial.SetColor("_RedMaskColor", Color.white);
                        

                         gloveObject.sharedMaterial.SetColor("_GreenMaskColor", Color.white);
            

                          gloveObject.sharedMaterial.SetColor("_BlueMaskColor", Color.white);
            

                          gloveObject.sharedMaterial.SetColor("_AlphaMaskColor", Color.white);
                           
                    }
                }

            }
        }
        else
        {
            //DEBUG
            DebugPrint("SetGloves no work required");
        }
    }

	private void LoadCleatsFromResources(string cleatsName)
	{
		DebugPrint("LoadCleatsFromResources " + cleatsName);

		// Uses the same pattern as the gloves. Only Shoes_1 has a separate "_L" texture for the
		// second material, and a missing texture falls back to Shoes_0.
		Texture tex = (Texture)Resources.Load("Shoes/" + cleatsName, typeof(Texture));
		if (tex == null)
		{
			DebugPrint("LoadCleatsFromResources using Shoes_0");
			tex = (Texture)Resources.Load("Shoes/Shoes_0", typeof(Texture));
		}
		this.LoadCleatsFromTexture(tex, null);

		if (cleatsName.Equals("Shoes_1"))
		{
			tex = (Texture)Resources.Load("Shoes/Shoes_1_L", typeof(Texture));
		}

		this.LoadCleatsFromTexture(tex, null, 1);
	}

	private void LoadCleatsFromTexture(Texture tex, Texture normal, int materialIndex = 0)
	{
		DebugPrint("LoadCleatsFromTexture");
		// A null normal defaults to the Shoes_0 normal. Materials beyond the renderer's count are
		// skipped.
		if (normal == null)
		{
			normal = (Texture)Resources.Load("Shoes/Shoes_0_N", typeof(Texture));
		}
		foreach (var bodyType in m_bodyTypes)
		{
			foreach (var body in bodyType.LODCollection)
			{
				SkinnedMeshRenderer shoes = body.Shoes.GetComponent<SkinnedMeshRenderer>();
				if (shoes.materials.Length > materialIndex)
				{
					Material mat = shoes.materials[materialIndex];
					SetMaterialTexture(mat, tex, normal, false);
				}
			}
		}
	}

	/// <summary>
	/// The user's current cleat is used unless an explicit equipment item is passed.
	/// </summary>
	private void SetShoes(OP.IEquipment newEquipment = null)
	{
		int userEquipmentId = (newEquipment == null) ? DatabaseManager.ActiveUser.EquipmentUsed[(int)OP.EquipmentStore.eEquipmentType.Cleat] : newEquipment.Id;

		if (this.m_loadedCleat != userEquipmentId)
		{
			this.m_dirty = true;

			this.m_loadedCleat = userEquipmentId;


			OP.IEquipment cleat = DatabaseManager.EquipmentDb.GetCleat(m_loadedCleat);
			// An unknown cleat id falls back to -1, and that choice is saved to the active user.
			// -1 then loads "Shoes_0".
			if(cleat == null)
			{
				m_loadedCleat = -1;
				cleat = DatabaseManager.EquipmentDb.GetCleat(m_loadedCleat);
				DatabaseManager.ActiveUser.SetCleat(m_loadedCleat);
			}

			string cleatName;
			if (m_loadedCleat != -1)
			{
				cleatName = UsedCleatsName;
			}
			else
			{
				cleatName = "Shoes_0";
			}

			// Load CMS cleat here
			if(this.m_loadedCleat == 0 || this.m_loadedCleat == 1 || this.m_loadedCleat == -1)
			{
				this.LoadCleatsFromResources(cleatName);
			}
			else // It's a CMS cleat
			{
				CMS_Equipment.LoadEquipmentTexture(OP.EquipmentStore.eEquipmentType.Cleat,
					this.m_loadedCleat, 
					(Texture texture) =>
					{
						if(texture != null)
						{
							this.LoadCleatsFromTexture(texture, null, 0);
							this.LoadCleatsFromTexture(texture, null, 1);
						}
						else
						{
							Debug.Log("--> --> NULL Cleat Texture");
						}

					});

			}
        }
        else
        {
            //DEBUG
            DebugPrint("SetShoes no work required");
        }
    }

		/// <summary>
		/// Captured from the first CMS arms material, then retextured and reused for each later CMS
		/// player.
		/// </summary>
		private Material defaultMaterial;
	/// <summary>
	/// Copied from ShouldBatLeft whenever SetupPlayer applies a new player.
	/// </summary>
	public bool IsLeftHandedPlayer;
	private void SetSkin()
	{
		// Reloads only on a tone change. The "Skin/Arms{tone}" texture goes into the main slot of
		// the arms on every body type.
		if (this.m_loadedSkinTone != this.m_player.SkinTone)
		{
			this.m_dirty = true;

			this.m_loadedSkinTone = this.m_player.SkinTone;
			Texture tex = (Texture2D)Resources.Load(string.Format("Skin/Arms{0}", this.m_player.SkinTone), typeof(Texture2D));
			foreach (var bodyType in m_bodyTypes)
			{
				foreach (var body in bodyType.LODCollection)
				{
					Material mat = body.Arms.GetComponent<SkinnedMeshRenderer>().materials[0];
					SetMaterialTexture(mat, tex, null, true);
				}
			}
		}
		else
		{
			DebugPrint("SetSkin no work required");
		}
	}
	
	
	// CODDE for Jersey UI	
	public ObjectPersistence.UniformData currentUniform;
	
	// default UI uniform button handler
	public void SetUniform(ObjectPersistence.Player playerMetaData, ObjectPersistence.UniformData uniformData)
	{
		// Saves the uniform as the user's active one before displaying it.
		DatabaseManager.ActiveUser.SetActiveUniform(uniformData);
		this.ShowUniform(playerMetaData, uniformData);
	}

	// code to actually load the uniform assets
	public void ShowUniform(ObjectPersistence.Player playerMetaData, ObjectPersistence.UniformData uniformData)
	{
		this.currentUniform = uniformData;
		// Requires a UniformComponent on the same GameObject.
		TeamUniformAsset uniform = ContentManagementSystem.TextureLibrary.GetUniformAsset(uniformData);
		GetComponent<UniformComponent>().SetUniformAssetData(uniform, playerMetaData);
	}

	public void ResetUniform()
	{
		// Uses the user's chosen player from the database, which may differ from m_player.
		ObjectPersistence.UniformData uniformData = DatabaseManager.ActiveUser.GetActiveUniform();
		ObjectPersistence.Player player = DatabaseManager.PlayerDb.GetPlayer(DatabaseManager.ActiveUser.PlayerUsed);
		this.ShowUniform(player, uniformData);
	}

	// hacky callback to fix already exported bundles that miss the jersey reigon and tex data
	private void CMSLoadJerseyComplete(PlayerData playerData)
	{
		// The player comes from the bundle's own PlayerId. If the active uniform is missing or
		// unsupported, the player's default is chosen and, through SetUniform, saved as active.
		OP.Player player = DatabaseManager.PlayerDb.GetPlayer((int)playerData.PlayerId);
		OP.UniformData uniformData = DatabaseManager.ActiveUser.GetActiveUniform();

		if (uniformData == null || !uniformData.PlayerSupportsUniform(player))
		{
			uniformData = OP.UniformDataManager.Instance.GetDefaultUniformForPlayer(player);
		}

		if (uniformData != null)
		{
			SetUniform(player, uniformData);
		}

		m_loadedPlayerYear = m_player.AllStarGame;
	}	

	private void SetJersey(bool force)
	{
		// Skips the work when the player has not changed, unless force is set.
		if (this.m_player == null || this.m_loadedPlayer == this.m_player.Id)
		{
			if (!force)
			{
				DebugPrint("SetJersey no work required");
				return;
			}
		}

		this.m_dirty = true;

		// A custom uniform uses "Custom/{name}". Otherwise the league path "AllStar/{League}" is
		// used, with the player's number passed alongside.
		string teamPath = (this.m_player.CustomUniform != null) ? string.Format("Custom/{0}", this.m_player.CustomUniform) : string.Format("AllStar/{0}", this.m_player.Team.League);

		GetComponent<UniformComponent>().UpdateJersey(teamPath,
			this.m_player.Number);
	}

	// force call from UI setting
	public void ForceSetJersey()
	{
		SetJersey(true);
	}

	public float BatTriggerZPosition()
	{
		if(m_player == null)
		{
			// Returns 0 when no player is set.
			return 0;
		}
		return ((m_player.ShouldBatLeft) ? batRContactPoint.position.z : batLContactPoint.position.z);
	}

	public UnityEngine.Vector3 BatTriggerPosition()
	{
		return ((m_player.ShouldBatLeft) ? batRContactPoint.position : batLContactPoint.position);
	}

	protected Transform leftWeaponJoint;
    protected Transform rightWeaponJoint;
    /// <summary>
    /// When set, Swinged pauses the editor with Debug.Break on each true swing.
    /// </summary>
    public bool breakOnSwing = false;
    public bool breakOnSwingContact = false;
    public bool swapJoints = false;
    /// <summary>
    /// Template copied for every legacy CMS arm, so the original is never assigned to a renderer.
    /// </summary>
    public Material legacyArmMaterial;

    /// <summary>
    /// Once a swing is triggered, Update counts frame time. After swingDelay seconds, 0.5 by
    /// default, it reports the contact point to BallBase once.
    /// </summary>
    private float swingTimer;
    [SerializeField]
    private float swingDelay = 0.5f;

    private AnimatorStateInfo m_currentAnimation;
	private const string LEFT = "Left";
	private const string SWITCH = "Switch";

	/// <summary>
	/// Zero means not yet hashed, and Update fills it on first use.
	/// </summary>
	int _idleAnimHash;
    string currentAnimName;
    int currentAnimHash;
    // Update is called once per frame
    void Update()
    {
        // All per-frame work waits for a valid avatar and controller.
        if (isAnimatorIntialized())
        {
            if (m_player == null) return;

            if (_idleAnimHash == 0) _idleAnimHash = Animator.StringToHash(_idleAnimationName);

            // Rewritten every frame, so a SetPosition call holds only until the next Update while
            // a player is set.
            gameObject.transform.position = m_position;

			if (this.m_UIPlayer)
			{
                m_currentAnimation = m_animator.GetCurrentAnimatorStateInfo(0);

                currentAnimName = _idleAnimationName;
                currentAnimHash = _idleAnimHash;
                // A UI model sitting in the "Start" state is pushed straight to idle.
                if (m_currentAnimation.IsName("Start"))
                {
                    m_animator.Play(_idleAnimHash);
                }
            }
			else
			{
				// On the frame the manager is first found, swing checks wait until the next frame
				// because of the else chain.
				if(m_touchManager == null)
				{
					m_touchManager = FindObjectOfType(typeof(TouchManager)) as TouchManager;
				}
				else 
				if (m_touchManager.UserTriggeredSwing && !m_swinged)
				{
					// One swing per cycle: the reticule height feeds the animator before Swinged
					// fires.
					m_swinged = true;
					SetSwingHeight(m_touchManager.GetReticuleHeight());
					Swinged(true);
                    swingTimer = 0;
                }
                else if (m_swinged && ! m_swingContactPointMade && swingTimer < swingDelay)
                {
                    swingTimer += Time.deltaTime;
                }
                else if (m_swinged && !m_swingContactPointMade && swingTimer >= swingDelay)
                {
                    // Vector3.zero is passed as the contact point. The flag keeps this to once per
                    // swing.
                    m_swingContactPointMade = true;
                    BallBase.Instance.SetAnimContactPointReady(Vector3.zero);
                }

                // States are compared by hashing their names on each frame.
                m_currentAnimation = m_animator.GetCurrentAnimatorStateInfo(0);

				if(m_currentAnimation.fullPathHash == Animator.StringToHash("Base.batter_swing01(LH)") ||
					m_currentAnimation.fullPathHash == Animator.StringToHash("Base.batter_swing01(RH)"))
				{
					// Called on every frame the swing state is current.
					AudioController.Play("SFX_BatSwing", this.transform);
				}

				// During any walk-up, touch and the strike zone are turned off, and the game is
				// marked started.
				if (m_currentAnimation.fullPathHash == Animator.StringToHash("Base.batter_walkUp01(LH)") ||
                    m_currentAnimation.fullPathHash == Animator.StringToHash("Base.batter_walkUp02(LH)") ||
                    m_currentAnimation.fullPathHash == Animator.StringToHash("Base.batter_walkUp01(RH)") ||
					m_currentAnimation.fullPathHash == Animator.StringToHash("Base.batter_walkUp02(RH)"))
				{
					m_gameStarted = true;
					if(m_touchManager != null)
                    {
						m_touchManager.ScreenTouchable = false;
						m_touchManager.TurnOffStrikeZone();
					}
				}
				
				if(m_touchManager != null)
				{
					if(m_gameStarted && !m_touchManager.PreGameScreen)
					{
						// Back in idle after the pregame screen, touch and the strike zone return
						// and the startup camera ends. Onboarding outside its intro mode is ended.
						if (m_currentAnimation.fullPathHash == Animator.StringToHash("Base.batter_idleReady01(LH)") ||
							m_currentAnimation.fullPathHash == Animator.StringToHash("Base.batter_idleReady01"))
						{
							m_touchManager.ScreenTouchable = true;
							m_touchManager.TurnOnStrikeZone();
							m_playerWalkUpFinished = true;
							m_stadiumCamera.NeedStartUpCamera = false;
							if((GameMode.GetGameMode() == eGameMode.Onboarding) && (m_stadiumCamera.OnboardingMode != StadiumCamera.eOnboardingMode.Intro))
							{
								m_stadiumCamera.EndOnboardingSequence();
							}
						}
					}

					// Handled once, on the first frame the animator's pregame flag is set with a
					// camera present.
					if(m_animator.GetBool("PreGameScreenClicked") && m_stadiumCamera != null && this.m_startingCamera)
					{
						m_stadiumCamera.PlayerPosition = this.m_position;
						this.m_startingCamera = false;

						// A started head-to-head game skips the camera tween. The camera jumps to
						// the last point of each path and the walk-in starts at once.
						if(GameMode.GetGameMode() == eGameMode.HeadToHead && MultiplayerManager.Instance.ActiveGame.is_started)
						{
							Vector3[] path = iTweenPath.GetPath("CameraPathRH");
							Vector3 cameraStartPosition = path[path.Length - 1];

							Vector3[] camera = iTweenPath.GetPath("CameraFollowPathRH");
							Vector3 cameraFollowPosition = camera[camera.Length - 1];

							m_stadiumCamera.gameObject.transform.position = cameraStartPosition;
							m_stadiumCamera.m_cameraFollowObject.transform.position = cameraFollowPosition;

	                        m_animator.SetBool("walkIn", true);
						}
						else
						{
							m_stadiumCamera.NeedStartUpCamera = true;

							if(GameMode.GetGameMode() == eGameMode.Onboarding)
							{
								m_stadiumCamera.StartOnboardingSequence();
							}
							else
							{
								// Outside onboarding, the camera tweens, and the walk-in follows
								// after the configured delay.
								StadiumCameraExtensions.StartingCamera(GameManagerBase.Instance.StartCameraTweenTime, m_stadiumCamera.gameObject, m_stadiumCamera.m_cameraFollowObject);
							}

		                    StartCoroutine(TriggerWalkInAfterSec(GameManagerBase.Instance.StartCameraPlayerWalkinDelay));
						}
					}
				}

				// These checks clear one-shot animator flags once their target state is reached,
				// so the same transition does not fire again.
				if (m_currentAnimation.fullPathHash == Animator.StringToHash("Base.batter_idleReady01"))
				{
					m_animator.SetBool("Reset", false);
				}

			    if (m_currentAnimation.shortNameHash == Animator.StringToHash("batter_antic01(LH)") ||
					m_currentAnimation.shortNameHash == Animator.StringToHash("batter_antic01(RH)"))
				{
					m_animator.SetBool("Load", false);
				}

				if (m_currentAnimation.shortNameHash == Animator.StringToHash("batter_anticIdle(LH)") ||
					m_currentAnimation.shortNameHash == Animator.StringToHash("batter_anticIdle(RH)"))
				{
					m_animator.SetBool("Pitch", false);
				}
					
                if (m_currentAnimation.shortNameHash == Animator.StringToHash("batter_swing01(LH)") ||
					m_currentAnimation.shortNameHash == Animator.StringToHash("batter_swing01(RH)"))
				{
					// A swing state gives touch back. During the onboarding intro the strike zone
					// stays off.
					m_touchManager.ScreenTouchable = true;

					if(DatabaseManager.ActiveUser.OnboardingState != OnboardingManager.eStage.Intro)
                    {
						m_touchManager.TurnOnStrikeZone();
					}

					m_playerWalkUpFinished = true;
					m_stadiumCamera.NeedStartUpCamera = false;
				}

				if (m_currentAnimation.shortNameHash == Animator.StringToHash("batter_anticToIdleReady(LH)") ||
					m_currentAnimation.shortNameHash == Animator.StringToHash("batter_anticToIdleReady(RH)"))
				{
					m_animator.SetBool("NotSwinged", false);
				}
			}
        }
        else
        {
        }
	}

	private void LateUpdate()
	{
		// Runs after animation each frame, and only for left-handed batters with both joints
		// cached.
		if (m_player != null && m_player.ShouldBatLeft && leftWeaponJoint != null && rightWeaponJoint != null)
		{
			SwapAndMirrorTransforms(leftWeaponJoint, rightWeaponJoint);
		}
	}

	/// <summary>
	/// Swaps the two joints' local poses. Each position moves to the other joint negated, and each
	/// rotation's (x, y, z, w) moves to the other joint as (-y, x, -w, z). The first joint's values
	/// are stored before it is overwritten.
	/// </summary>
	private void SwapAndMirrorTransforms(Transform transformOne, Transform transformTwo)
	{
		//swap the local position we have cached.
		Vector3 oldLocalPosition = new Vector3(-transformOne.localPosition.x, -transformOne.localPosition.y, -transformOne.localPosition.z);

		transformOne.localPosition = new Vector3(-transformTwo.localPosition.x, -transformTwo.localPosition.y, -transformTwo.localPosition.z); ;
		transformTwo.localPosition = oldLocalPosition;

		//swap the local rotation we have cached.
		Quaternion oldLocalRotation = new Quaternion(-transformOne.localRotation.y, transformOne.localRotation.x, -transformOne.localRotation.w, transformOne.localRotation.z);
		transformOne.localRotation = new Quaternion(-transformTwo.localRotation.y, transformTwo.localRotation.x, -transformTwo.localRotation.w, transformTwo.localRotation.z);
		transformTwo.localRotation = oldLocalRotation;
	}

	/// <summary>
	/// Waits the given seconds before starting the walk-in, and advances onboarding if that mode is
	/// active.
	/// </summary>
	public IEnumerator TriggerWalkInAfterSec(float s)
    {
        yield return new WaitForSeconds(s);
        m_animator.SetBool("walkIn", true);

		if(GameMode.GetGameMode() == eGameMode.Onboarding)
		{
			m_stadiumCamera.AdvanceOnboardingSequence();
		}
    }

	public void SetPosition(Vector3 position)
	{
		gameObject.transform.position = position;
	}

	public void LoadForSwing(bool load)
	{
		if (isAnimatorIntialized())
		{
			// Fires AnticStart whenever the animator is ready. The argument does not affect it.
			m_animator.SetTrigger("AnticStart");

		}
		else
		{
		}
	}

	public void StartedPitching(bool pitch)
	{
		if (isAnimatorIntialized())
		{
			// A new pitch clears any swing left from before.
			m_animator.SetBool("Swinged", false);
		}
		else
		{
		}
	}

	public void Swinged(bool swinged)
	{
		Debug.Log("Swinged = " + swinged);
		if (isAnimatorIntialized())
		{
			m_animator.SetBool("Swinged", swinged);
		}
		else
		{
		}

        // The event and the editor break run even when the animator is not ready.
        if(OnPlayerModelSwing != null)
        {
            OnPlayerModelSwing();
        }

        if (swinged && breakOnSwing)
		{
			Debug.Break();
		}
    }

	public void SwingIsMiss(bool swingIsMiss)
	{
		if (isAnimatorIntialized())
		{
			m_animator.SetBool("SwingIsMiss", swingIsMiss);
		}
		else
		{
		}
	}

	public void NotSwinged(bool notSwinged)
	{
		if (isAnimatorIntialized())
		{
			m_animator.SetBool("NotSwinged", notSwinged);
		}
		else
		{
		}
	}

	public void SetSwingHeight(float height)
	{
		if (isAnimatorIntialized())
		{
			m_animator.SetFloat("SwingHeight", height);
		}
		else
		{
		}
	}

	public void PreGameScreenClicked(bool clicked)
	{
		// Started on ScreenManager and waits, so the flag is set once the animator becomes ready,
		// even if that happens later.
		ScreenManager.Instance.StartCoroutine(WaitForAnimator(clicked));
	}

	IEnumerator WaitForAnimator(bool clicked)
	{
		while (m_animator == null || m_animator.avatar == null || !m_animator.avatar.isValid || m_animator.runtimeAnimatorController == null) yield return null;
		m_animator.SetBool("PreGameScreenClicked", clicked);
	}

	IEnumerator WaitForAnimatorCallback(System.Action callback)
	{
		while (m_animator == null || m_animator.avatar == null || !m_animator.avatar.isValid || m_animator.runtimeAnimatorController == null) yield return null;
		callback?.Invoke();
	}

	/// <summary>
	/// Clears the per-pitch animator flags and the swing state together, then sets Reset. All of
	/// this happens only when the animator is ready.
	/// </summary>
	public void ResetAnimation(bool reset)
	{
		if (isAnimatorIntialized())
		{
			m_animator.SetBool("Load", false);
			m_animator.SetBool("Pitch", false);
			m_animator.SetBool("Swinged", false);
			m_animator.SetBool("NotSwinged", false);

			m_swinged = false;
			m_swingContactPointMade = false;

			m_animator.SetBool("Reset", reset);
		}
		else
		{
		}
	}

	/// <summary>
	/// Clears swing state without touching the animator. Unity also calls a method with this name
	/// in the editor when the component is added or reset.
	/// </summary>
	public void Reset()
	{
		m_swinged = false;
		m_swingContactPointMade = false;
	}

	public void SetAnimationSpeed(float speed)
	{
		if (isAnimatorIntialized())
		{
			m_animator.speed = speed;

		}
		else
		{
		}
	}

	/// <summary>
	/// Shared readiness rule used by every animator setter here and by Update.
	/// </summary>
	private bool isAnimatorIntialized()
	{
		return m_animator != null && m_animator.avatar != null && m_animator.avatar.isValid && m_animator.runtimeAnimatorController != null;
	}
}
