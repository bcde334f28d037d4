/*
 * Serializable pairing of an animation clip with the ClipType slot it fills.
 */
using UnityEngine;

//FOR ANIMATION CLIP OVERRIDES

[System.Serializable]
public class OverrideClip
{
    public enum ClipType
    {
        Idle,
        SwingHigh,
        SwingMid,
        SwingLow,
        Antic,
        Return,
        Entrance
    }

    public ClipType clipType;
    public AnimationClip clip;
}
