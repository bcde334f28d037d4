/*
 * Holds five four-seam fastball pitch paths as parallel arrays: a name, a target vector and a
 * min-max speed pair per path. SetPaths fills all three and must run before the getters return
 * meaningful data; each getter returns a copy of its array, so callers cannot change these fields.
 */
using UnityEngine;
using System;

public class Paths : MonoBehaviour {

	[Serializable]
	public class SpeedRange
	{
		public int m_FourSeamFastballMin;
		public int m_FourSeamFastballMax;
	}

	public SpeedRange speedRange;
	/// <summary>
	/// Starts at -1 and is returned unchanged by getTestPath.
	/// </summary>
	public int testPath = -1;

	string[] m_paths = new string[5];
	Vector2[] m_pathsVector = new Vector2[5];
	Vector2[] m_pathsSpeed = new Vector2[5];	

	public string[] GetPaths()
	{
		return (string[])m_paths.Clone();
	}

	public int getTestPath(){
		return testPath;
	}

	public Vector2[] GetPathsVector()
	{
		return (Vector2[])m_pathsVector.Clone();
	}

	public Vector2[] GetPathsSpeed()
	{
		return (Vector2[])m_pathsSpeed.Clone();
	}

	public void SetPaths()
	{
		m_paths[0] = "FourSeamFastball1";
		m_paths[1] = "FourSeamFastball2";
		m_paths[2] = "FourSeamFastball3";
		m_paths[3] = "FourSeamFastball4";
		m_paths[4] = "FourSeamFastball5";

		// Every path aims at x 0 and differs only in y, from 0.75 to 0.85.
		m_pathsVector[0].x = 0.0f;
		m_pathsVector[0].y = 0.8f;
		m_pathsVector[1].x = 0.0f;
		m_pathsVector[1].y = 0.77f;
		m_pathsVector[2].x = 0.0f;
		m_pathsVector[2].y = 0.83f;
		m_pathsVector[3].x = 0.0f;
		m_pathsVector[3].y = 0.75f;
		m_pathsVector[4].x = 0.0f;
		m_pathsVector[4].y = 0.85f;

		// All five paths share one range; the inspector ints become float components, x the
		// minimum and y the maximum.
		m_pathsSpeed[0].x = speedRange.m_FourSeamFastballMin;
		m_pathsSpeed[0].y = speedRange.m_FourSeamFastballMax;
		m_pathsSpeed[1].x = speedRange.m_FourSeamFastballMin;
		m_pathsSpeed[1].y = speedRange.m_FourSeamFastballMax;
		m_pathsSpeed[2].x = speedRange.m_FourSeamFastballMin;
		m_pathsSpeed[2].y = speedRange.m_FourSeamFastballMax;
		m_pathsSpeed[3].x = speedRange.m_FourSeamFastballMin;
		m_pathsSpeed[3].y = speedRange.m_FourSeamFastballMax;
		m_pathsSpeed[4].x = speedRange.m_FourSeamFastballMin;
		m_pathsSpeed[4].y = speedRange.m_FourSeamFastballMax;
	}
}
