/*
 * Aims the directional light once, after an object named Player exists and the database is up,
 * using the active stadium's rotation and shadow strength and the batter's handedness.
 */
using UnityEngine;

public class PlayerLightingManager : MonoBehaviour
{
	public Light directionalLight;

	bool playerHandednessChecked;
	bool leftHandedBatter;
	bool playerObjectFound;

	void Start()
	{
		directionalLight.gameObject.SetActive(true);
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

		if(playerObjectFound && !playerHandednessChecked && DatabaseManager.Instance != null)
		{
			leftHandedBatter = DatabaseManager.PlayerDb.GetPlayer(DatabaseManager.ActiveUser.PlayerUsed).Handedness == "Left";
			var mydata = DatabaseManager.StadiumDB.GetStadiumById(DatabaseManager.ActiveUser.StadiumUsed);
			// Night stadiums flip the yaw for right-handed batters: a stored rotation of (50, 30,
			// 0) becomes (50, -30, 0). In every other case the rotation is used as stored.
			var multiplier = (mydata.Nighttime && !leftHandedBatter) ? -1.0f : 1.0f;
			var mydataVector = new Vector3(mydata.DirectionalLightRotation.x, mydata.DirectionalLightRotation.y*multiplier, mydata.DirectionalLightRotation.z); 
			directionalLight.shadowStrength = mydata.ShadowStrength;
			directionalLight.transform.eulerAngles = mydataVector;

			playerHandednessChecked = true;
		}
	}
}
