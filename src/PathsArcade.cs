/*
 * Arcade counterpart holding eleven pitch paths: the five numbered four-seam fastballs plus six
 * named pitch types. SetPaths fills the names, a two-component target vector per path and a shared
 * speed range. Getters return copies of the arrays, so changes by callers do not reach these
 * fields; until SetPaths runs the names are null and the vectors zero.
 */
using UnityEngine;
using System;

public class PathsArcade : MonoBehaviour {
	
	[Serializable]
	public class SpeedRange
	{
		public int m_SpeedMin;
		public int m_SpeedMax;
	}
	
	public SpeedRange speedRange;
	
	/// <summary>
	/// The three arrays are parallel: index i in each describes the same path.
	/// </summary>
	string[] m_paths = new string[11];
	Vector2[] m_pathsVector = new Vector2[11];
	Vector2[] m_pathsSpeed = new Vector2[11];	
	
	public string[] GetPaths()
	{
		return (string[])m_paths.Clone();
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
		m_paths[5] = "FourSeamFastball";
		m_paths[6] = "TwoSeamFastball";
		m_paths[7] = "Changeup";
		m_paths[8] = "Curveball";
		m_paths[9] = "Slider";
		m_paths[10] = "Screwball";
		
		// Unlike Paths, the targets also vary in x, from -0.2 to 0.14, while y runs from 0.61 to
		// 0.92.
		m_pathsVector[0].x = 0.0f;
		m_pathsVector[0].y = 0.8f;
		m_pathsVector[1].x = 0.02f;
		m_pathsVector[1].y = 0.77f;
		m_pathsVector[2].x = -0.06f;
		m_pathsVector[2].y = 0.83f;
		m_pathsVector[3].x = 0.1f;
		m_pathsVector[3].y = 0.75f;
		m_pathsVector[4].x = -0.2f;
		m_pathsVector[4].y = 0.85f;
		m_pathsVector[5].x = -0.14f;
		m_pathsVector[5].y = 0.92f;
		m_pathsVector[6].x = 0.0f;
		m_pathsVector[6].y = 0.68f;
		m_pathsVector[7].x = 0.0f;
		m_pathsVector[7].y = 0.86f;
		m_pathsVector[8].x = 0.12f;
		m_pathsVector[8].y = 0.61f;
		m_pathsVector[9].x = 0.14f;
		m_pathsVector[9].y = 0.7f;
		m_pathsVector[10].x = -0.14f;
		m_pathsVector[10].y = 0.63f;
		
		// Every path gets the same inspector range, stored as x minimum and y maximum.
		m_pathsSpeed[0].x = speedRange.m_SpeedMin;
		m_pathsSpeed[0].y = speedRange.m_SpeedMax;
		m_pathsSpeed[1].x = speedRange.m_SpeedMin;
		m_pathsSpeed[1].y = speedRange.m_SpeedMax;
		m_pathsSpeed[2].x = speedRange.m_SpeedMin;
		m_pathsSpeed[2].y = speedRange.m_SpeedMax;
		m_pathsSpeed[3].x = speedRange.m_SpeedMin;
		m_pathsSpeed[3].y = speedRange.m_SpeedMax;
		m_pathsSpeed[4].x = speedRange.m_SpeedMin;
		m_pathsSpeed[4].y = speedRange.m_SpeedMax;
		m_pathsSpeed[5].x = speedRange.m_SpeedMin;
		m_pathsSpeed[5].y = speedRange.m_SpeedMax;
		m_pathsSpeed[6].x = speedRange.m_SpeedMin;
		m_pathsSpeed[6].y = speedRange.m_SpeedMax;
		m_pathsSpeed[7].x = speedRange.m_SpeedMin;
		m_pathsSpeed[7].y = speedRange.m_SpeedMax;
		m_pathsSpeed[8].x = speedRange.m_SpeedMin;
		m_pathsSpeed[8].y = speedRange.m_SpeedMax;
		m_pathsSpeed[9].x = speedRange.m_SpeedMin;
		m_pathsSpeed[9].y = speedRange.m_SpeedMax;
		m_pathsSpeed[10].x = speedRange.m_SpeedMin;
		m_pathsSpeed[10].y = speedRange.m_SpeedMax;
	}
}
