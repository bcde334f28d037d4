/*
 * Sets blend-shape weights on the skinned meshes of each player model LOD. A body size from 0 to
 * 100, with 50 as neutral, becomes a weight for shape 0 below 50 or shape 1 above 50 through
 * UpdateBlendShapeValues and Remap. The legacy path sets shape 1 fully on or off from player.Model
 * and then puts the hand shape, index 2 on the arms, at gloved.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class PlayerModelBlendWeight : MonoBehaviour
{
    public enum HandSize
    {
        GLOVED,
        BAREHAND
    }

    [Range(0,100)]
    public int m_bodySize = 50;
    public static int averageWeightValue = 50;
    int mainLeanValue;
    int mainHeavyValue;
    int currentBodySize;

    public void SetLegacyModelBodySize(PlayerModelLODCollection[] modelLODs, ObjectPersistence.Player player)
    {
        float bodySize = (player.Model == 0 ? 0f : 100f);
        foreach(var collection in modelLODs)
        {
            foreach(Transform child in collection.Root.transform)
            {
                var mesh = child.gameObject.GetComponent<SkinnedMeshRenderer>();
                if (mesh != null && 1 < mesh.sharedMesh.blendShapeCount)
                {
                    mesh.SetBlendShapeWeight(1, bodySize);
                }
            }
        }
        SetHandBlendSize(modelLODs, HandSize.GLOVED);
    }

    /// <summary>
    /// Gloved gives weight 100 and bare hand gives 0, on blend shape 2 of each LOD's arms taken
    /// from the PlayerModelSkinner on this object. Arms meshes with fewer than three shapes are
    /// skipped.
    /// </summary>
    public void SetHandBlendSize(PlayerModelLODCollection[] modelLODs, HandSize handSize)
    {
        float bodySize = (handSize == HandSize.GLOVED ? 100f : 0f);
        var collection = GetComponent<PlayerModelSkinner>().modelLODs;
        foreach (var coll in collection)
        {
            var bodyShapeIndex = 2;
            var mesh = coll.Arms.GetComponent<SkinnedMeshRenderer>();
            if(mesh.sharedMesh.blendShapeCount > bodyShapeIndex)
            {
                mesh.SetBlendShapeWeight(bodyShapeIndex, bodySize);
            }
        }
    }

    void SetBodySize(PlayerModelLODCollection[] modelLODs, int bodySize)
    {
        int leanValue;
        int heavyValue;
        UpdateBlendShapeValues(bodySize, out leanValue, out heavyValue);

        var collection = GetComponent<PlayerModelSkinner>().modelLODs;
        foreach(var coll in collection)
        {
            foreach(Transform child in coll.Root.transform)
            {
                var mesh = child.gameObject.GetComponent<SkinnedMeshRenderer>();
                if (mesh != null && 1 < mesh.sharedMesh.blendShapeCount)
                {
                    mesh.SetBlendShapeWeight(0, (float)leanValue);
                    mesh.SetBlendShapeWeight(1, (float)heavyValue);
                }
            }
        }
        m_bodySize = bodySize;
        currentBodySize = m_bodySize;
    }

    void UpdateBlendShapeValues(int bodySize, out int leanValue, out int heavyValue)
    {
        leanValue = heavyValue = 0;

        // Worked values: 20 gives lean 59, from 29 of 49 mapped to 100. 75 gives heavy 49, from 24
        // of 49. 50 leaves both at 0, while 0 and 100 reach the full 100.
        if (bodySize < 50)
            leanValue = Mathf.RoundToInt(Remap(49 - bodySize, 0f, 49f, 0f, 100f, true));
        else if (bodySize > 50)
            heavyValue = Mathf.RoundToInt(Remap((float)bodySize, 51f, 100f, 0f, 100f, true));
    }

    /// <summary>
    /// Linear map of value from one range to another, with optional clamping that also handles a
    /// reversed source range; Remap(5, 0, 10, 0, 100) is 50.
    /// </summary>
    static float Remap(float value, float fromMin, float fromMax, float toMin, float toMax, bool clamp = false)
    {
        if (clamp)
        {
            if (fromMax - fromMin >= 0f)
            {
                value = (value < fromMin) ? fromMin : value;
                value = (value > fromMax) ? fromMax : value;
            }
            else
            {
                value = (value > fromMin) ? fromMin : value;
                value = (value < fromMax) ? fromMax : value;
            }
        }
        return (((value - fromMin) * (toMax - toMin)) / (fromMax - fromMin)) + toMin;
    }
}
