/*
 * Picks the left- or right-handed set of player shadows once the Player object appears. Start
 * tints both main shadows and hides both containers. Update finds Player, reads the batter's
 * handedness from the database and calls SetupCamera, which shows one container and makes its list
 * current. The static methods reach the component through the instance set in Awake and need
 * SetupCamera to have run.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerShadowManager : MonoBehaviour
{
	public PlayerShadow leftHandedMainShadow;
	public PlayerShadow rightHandedMainShadow;

	public List<GameObject> leftHandedPlayerShadows;
	public List<GameObject> rightHandedPlayerShadows;
	List<GameObject> currentPlayerShadows;
	public GameObject leftHandedContainer;
	public GameObject rightHandedContainer;
	GameObject currentContainer;

	public int shadowsToDisplay = 4;

	public Color shadowColor;

	bool playerHandednessChecked;
	bool leftHandedBatter;
	bool playerObjectFound;
	bool cameraHasBeenSetup;

	static PlayerShadowManager instance;

	public static PlayerShadowManager Instance
	{
		get
		{
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		currentPlayerShadows = leftHandedPlayerShadows;
		Renderer leftHandedRenderer = leftHandedMainShadow.GetComponent<Renderer>();
		Renderer rightHandedRenderer = rightHandedMainShadow.GetComponent<Renderer>();

		// Renderer.material makes a per-renderer copy, so the tint leaves the shared material
		// untouched.
		if (leftHandedRenderer != null) leftHandedRenderer.material.color = shadowColor;
		if (rightHandedRenderer != null) rightHandedRenderer.material.color = shadowColor;

		leftHandedContainer.SetActive(false);
        rightHandedContainer.SetActive(false);
	}

	void Update()
	{
		GameObject foundPlayer = null;
		if(!playerObjectFound)
		{
			foundPlayer = GameObject.Find("Player");
			if(foundPlayer != null)
				playerObjectFound = true;
		}

		if(playerObjectFound)
		{
			if(!playerHandednessChecked && DatabaseManager.Instance != null)
			{
				leftHandedBatter = DatabaseManager.PlayerDb.GetPlayer(DatabaseManager.ActiveUser.PlayerUsed).ShouldBatLeft;
				playerHandednessChecked = true;
			}

			// foundPlayer is non-null only in the frame where Find succeeds, so setup runs in that
			// frame or never. If handedness has not been read by then, the right-handed set is
			// used.
			if(!cameraHasBeenSetup && foundPlayer != null)
				SetupCamera(foundPlayer);
		}
	}

	void SetupCamera(GameObject playerObject)
	{
		if(leftHandedBatter)
		{
			currentPlayerShadows = leftHandedPlayerShadows;
            leftHandedContainer.SetActive(true);
            rightHandedContainer.SetActive(false);
			currentContainer = leftHandedContainer;
		}
		else
		{
			currentPlayerShadows = rightHandedPlayerShadows;
            leftHandedContainer.SetActive(false);
            rightHandedContainer.SetActive(true);
			currentContainer = rightHandedContainer;
		}

		cameraHasBeenSetup = true;
	}

	public static void DisableAutoLookAtPlayer()
	{
		instance.leftHandedMainShadow.autoLookAtPlayer = false;
		instance.rightHandedMainShadow.autoLookAtPlayer = false;
	}

	public static void AdjustNumberOfShadowsDisplayed(SetRenderQuality.DeviceQuality deviceQuality)
	{
		int numberOfShadows = 0;

		// Low quality hides the whole current container; any other level shows it.
		if(deviceQuality == SetRenderQuality.DeviceQuality.Low)
			instance.currentContainer.SetActive(false);
		else
			instance.currentContainer.SetActive(true);
	}

	public static void AdjustNumberOfShadowsDisplayed(int numberOfShadows)
	{
		// Shows the first numberOfShadows entries and hides the rest: 2 of four shows indexes 0
		// and 1, and 0 hides all.
		for(int i = 0; i < instance.currentPlayerShadows.Count; i++)
		{
			instance.currentPlayerShadows[i].SetActive(i < numberOfShadows);
		}
	}
}
