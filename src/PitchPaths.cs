/*
 * Holds the inspector-assigned pitch paths, adjusts their start for arcade mode, and derives a
 * strike zone position per path.
 */
using UnityEngine;

public class PitchPaths : MonoBehaviour
{
	[SerializeField]
	private iTweenPath[] m_paths;
	[SerializeField]
	private GameObject m_ballAuthentic;
	[SerializeField]
	private GameObject m_ballArcade;

	private Vector2[] m_pathStrikeZonePos;

	public iTweenPath[] Paths
	{
		get { return m_paths; }
	}

	public Vector2[] PathStrikeZonePos
	{
		get { return m_pathStrikeZonePos; }
	}
	
	void Awake()
	{
		// In arcade mode the first two nodes of every path shift in y and z by the offset between
		// the arcade and authentic balls, leaving x and later nodes unchanged; the path components
		// are edited in place.
		if (GameMode.GetGameMode() == eGameMode.Arcade)
		{
			Vector3 offset = m_ballArcade.transform.position - m_ballAuthentic.transform.position;
			foreach (iTweenPath path in m_paths)
			{
				Vector3 pathNode = path.nodes[0];
				pathNode.y += offset.y;
				pathNode.z += offset.z;
				path.nodes[0] = pathNode;
				pathNode = path.nodes[1];
				pathNode.y += offset.y;
				pathNode.z += offset.z;
				path.nodes[1] = pathNode;
			}
		}
	}
	
	public void SetupStrikeZonePositions()
	{
		// PathStrikeZonePos stays null until this runs; each entry takes x and y of that path's
		// third node.
		m_pathStrikeZonePos = new Vector2[m_paths.Length];
		for (int i = 0; i < m_paths.Length; ++i)
		{
			m_pathStrikeZonePos[i].x = m_paths[i].nodes[2].x;
			m_pathStrikeZonePos[i].y = m_paths[i].nodes[2].y;
		}
	}
}
