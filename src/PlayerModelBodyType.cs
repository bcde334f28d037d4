/*
 * Serializable pairing of per-LOD model part sets with one body type's animator controller.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerModelBodyType
{
	public PlayerModelLODCollection[] LODCollection;
	public RuntimeAnimatorController AnimatorController;

    public PlayerModelBodyType()
    {
    }
}
