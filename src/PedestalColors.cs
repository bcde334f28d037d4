/*
 * Asset listing per-team pedestal colour sets, looked up by team id.
 */
using UnityEngine;
using System.Linq;
using System;

[CreateAssetMenu(fileName = "PedestalColors", menuName = "CYVERA/Pedestal/Create Pedestal Asset", order = 1)]
public class PedestalColors : ScriptableObject
{
    public PedestalColor[] pedestalColors;

    public PedestalColor GetColorByTeamId(int teamId)
    {
        // Returns the first entry whose teamId matches, or null when none matches.
        return pedestalColors.FirstOrDefault(pedColor => pedColor.teamId == teamId);
    }
}

[Serializable]
public class PedestalColor
{
    public string name;
    public int teamId;
    public Color baseColor;
    public Color chevronColor;
    public Color glowColor;
}
