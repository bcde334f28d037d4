/*
 * Serializable set of GameObject references for one level of detail of a player model: a root plus
 * gloves, shoes, helmets, sleeves, bands and other wearable or body pieces, with left and right
 * sides kept as separate fields.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerModelLODCollection
{
	public GameObject Root;

	public GameObject Gloves;

	public GameObject Shoes;

	public GameObject PlayerHelmetL;

	public GameObject PlayerHelmetR;

	/// <summary>
	/// Arrays hold any number of sleeve objects per side.
	/// </summary>
	public GameObject[] CompressionSleevesR;

	public GameObject[] CompressionSleevesL;

	public GameObject ArmbandR;

	public GameObject ArmbandL;

	public GameObject PulloverJersey;

	public GameObject HalfPants;

	public GameObject WristbandR;

	public GameObject WristbandL;

	public GameObject WristTapeR;

	public GameObject WristTapeL;

	public GameObject Cap;

	/// <summary>
	/// Array, so several head items can be listed.
	/// </summary>
	public GameObject[] DefaultHeadItems;

	public GameObject Arms;

	public GameObject HandL;

	public GameObject HandR;

    public PlayerModelLODCollection()
    {
    }
}
