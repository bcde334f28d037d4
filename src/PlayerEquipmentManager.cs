/*
 * Shows and textures a player's bat, glove and cleats. SetBat and SetHandedness decide which of
 * four bat objects is visible. Bat, glove and most cleat textures arrive through asynchronous
 * CMS_Equipment callbacks. Glove and cleat renderers are gathered lazily from every LOD collection
 * on the PlayerModelSkinner the first time SetGlove or SetCleat runs. For left-handed batters,
 * LateUpdate exchanges the two weapon joints' local transforms every frame, after the Animator has
 * posed them.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ObjectPersistence;
using ContentManagementSystem;

public class PlayerEquipmentManager : MonoBehaviour {

    [Header("Bat")]
    [SerializeField] private GameObject m_BatLH;
    [SerializeField] private GameObject m_BatRH;

    [SerializeField]
    private GameObject m_BatYearLH;
    [SerializeField]
    private GameObject m_BatYearRH;

    /// <summary>
    /// Last equipment passed in, compared by reference so that repeat calls skip the reload.
    /// </summary>
    private IEquipment m_currentBat;
    private IEquipment m_currentGlove;
    private IEquipment m_currentCleat;

    /// <summary>
    /// Parents of the left and right bat objects, cached in Awake so the LateUpdate swap can reach
    /// them.
    /// </summary>
    private Transform m_leftWeaponJoint;
    private Transform m_rightWeaponJoint;

    private bool m_isLeftHandedBatter;

    /// <summary>
    /// Main texture of the glove's shared material as first found; it is restored whenever the
    /// glove is reset.
    /// </summary>
    private Texture m_defaultGloveAlbedo;
    private List<SkinnedMeshRenderer> m_gloveRenderers;
    private List<SkinnedMeshRenderer> m_cleatRenderers;    

    #region Equipment Parsing
    private void Awake() {
        m_leftWeaponJoint = m_BatLH.transform.parent;
        m_rightWeaponJoint = m_BatRH.transform.parent;
    }

    void LateUpdate() {
        if (m_isLeftHandedBatter && m_leftWeaponJoint != null && m_rightWeaponJoint != null) {
            // Runs only for left-handed batters; right-handed batters keep the animated pose
            // untouched.
            SwapAndMirrorTransforms(m_leftWeaponJoint, m_rightWeaponJoint);
        }
    }

    private void SwapAndMirrorTransforms(Transform transformOne, Transform transformTwo) {
        //Inverting the positions to have the opposite weapons juts have eachothers positions.  2 Steps to do this.
        var transformOnesPosition = new Vector3(-transformOne.localPosition.x, -transformOne.localPosition.y, -transformOne.localPosition.z);
        // transformOne's negated position was saved above before this line overwrites it. Each
        // joint ends at the negation of the other's old local position, so (0.1, 0.2, 0) and
        // (-0.3, 0, 0.5) become (0.3, 0, -0.5) and (-0.1, -0.2, 0).
        transformOne.localPosition = new Vector3(-transformTwo.localPosition.x, -transformTwo.localPosition.y, -transformTwo.localPosition.z);
        transformTwo.localPosition = transformOnesPosition;

        // Rotations are exchanged the same way: each joint receives the other's quaternion rebuilt
        // from its components as (-y, x, -w, z). The saved copy again keeps transformOne's value
        // from being lost.
        Quaternion inverseRotation = new Quaternion(-transformOne.localRotation.y, transformOne.localRotation.x, -transformOne.localRotation.w, transformOne.localRotation.z);
        transformOne.localRotation = new Quaternion(-transformTwo.localRotation.y, transformTwo.localRotation.x, -transformTwo.localRotation.w, transformTwo.localRotation.z);
        transformTwo.localRotation = inverseRotation;
    }

    #endregion

    public void SetHandedness(bool isLefty = false) {
        m_isLeftHandedBatter = isLefty;
        // Passing the current bat skips the material load in SetBat and only re-picks which bat
        // objects are active for the new side.
        SetBat(m_currentBat);
    }

    public void SetBat(IEquipment newEquipment = null) {
        // A new bat reference starts an asynchronous material load by id; the same reference skips
        // straight to the visibility step.
        if (newEquipment != m_currentBat) {
            m_currentBat = newEquipment;

            if (m_currentBat != null) {
                CMS_Equipment.LoadEquipmentMaterialById(EquipmentStore.eEquipmentType.Bat, m_currentBat.Id, (mat) => {
                    if (mat != null) {
                        // A non-empty Year sends the material to the year bats; otherwise it goes
                        // to the regular bats.
                        SetBatMaterial(mat, !string.IsNullOrEmpty(m_currentBat.Year));
                    }
                });
            }
        }

        // set the bat to our handedness
        if (m_currentBat != null && string.IsNullOrEmpty(m_currentBat.Year)) {
            // Only the regular bat matching the side is shown; for example, a left-handed batter
            // gets m_BatLH on and m_BatRH off.
            m_BatLH.SetActive(m_isLeftHandedBatter);
            m_BatRH.SetActive(!m_isLeftHandedBatter);
            m_BatYearLH.SetActive(false);
            m_BatYearRH.SetActive(false);
        }
        else {
            // Reached both for a bat with a Year and when no bat is set, so a null bat shows the
            // year bat for the current side.
            m_BatLH.SetActive(false);
            m_BatRH.SetActive(false);
            m_BatYearLH.SetActive(m_isLeftHandedBatter);
            m_BatYearRH.SetActive(!m_isLeftHandedBatter);
        }
    }

    private void SetBatMaterial(Material mat, bool yearBat) {
        // if we have a year bat, swap materials across both lh and rh year bats
        if (yearBat) {
            // Assigning Renderer.material gives each bat its own material instance. The true
            // argument lets the search also find renderers on hidden bats.
            m_BatYearLH.GetComponentInChildren<MeshRenderer>(true).material = mat;
            m_BatYearRH.GetComponentInChildren<MeshRenderer>(true).material = mat;
        }
        else {
            // not a year bat, assign the material to both regular bats
            m_BatRH.transform.GetChild(0).GetComponent<MeshRenderer>().material = mat;
            m_BatLH.transform.GetChild(0).GetComponent<MeshRenderer>().material = mat;
        }
    }

    public void SetGlove(IEquipment glove = null) {
        if(m_gloveRenderers == null) {
            m_gloveRenderers = new List<SkinnedMeshRenderer>();
            // Runs once. It collects the glove renderer of every LOD and records the default
            // albedo, which ends up as the last LOD's main texture.
            foreach(PlayerModelLODCollection coll in GetComponent<PlayerModelSkinner>().modelLODs) {
                SkinnedMeshRenderer skin = coll.Gloves.GetComponent<SkinnedMeshRenderer>();
                m_gloveRenderers.Add(skin);
                m_defaultGloveAlbedo = skin.sharedMaterial.mainTexture;
            }
        }

        //Skip if glove already set
        if (glove == m_currentGlove) {
            return;
        }
        m_currentGlove = glove;

        // A null glove restores white masks and the default albedo.
        if(m_currentGlove == null) {
            ResetGloveColors();
            return;
        }

        // An override texture takes priority over mask colours; if the load returns null, the
        // glove falls back to its defaults.
        if (!string.IsNullOrEmpty(m_currentGlove.OverrideTexture)) {
            CMS_Equipment.LoadEquipmentTexture(EquipmentStore.eEquipmentType.Glove, m_currentGlove.Id, (texture) => {
                if (texture != null) {
                    ApplyGloveOverrideTexture(texture);
                } else {
                    ResetGloveColors();
                }
            });
        } else if (m_currentGlove.MaskColors != null) {
            // Mask colours are used with the default albedo. Any slot beyond the array's length
            // stays white: two colours tint the red and green masks and leave blue and alpha
            // white.
            ResetGloveTexture();
            Color redMask = m_currentGlove.MaskColors.Length > 0 ? m_currentGlove.MaskColors[0] : Color.white;
            Color greenMask = m_currentGlove.MaskColors.Length > 1 ? m_currentGlove.MaskColors[1] : Color.white;
            Color blueMask = m_currentGlove.MaskColors.Length > 2 ? m_currentGlove.MaskColors[2] : Color.white;
            Color alphaMask = m_currentGlove.MaskColors.Length > 3 ? m_currentGlove.MaskColors[3] : Color.white;
            SetGloveColors(redMask, greenMask, blueMask, alphaMask);
        } else {
            ResetGloveColors();
        }
    }

    private void ResetGloveColors() {
        SetGloveColors(Color.white, Color.white, Color.white, Color.white);
        ResetGloveTexture();
    }

    private void ResetGloveTexture() {
        SetGloveTexture(m_defaultGloveAlbedo);
    }

    private void SetGloveColors(Color redMask, Color greenMask, Color blueMask, Color alphaMask) {
        foreach (SkinnedMeshRenderer rend in m_gloveRenderers) {
            // Changes go to sharedMaterial, so every renderer using that material, on this player
            // or another, shows the same colours.
            rend.sharedMaterial.SetColor("_RedMaskColor", redMask);
            rend.sharedMaterial.SetColor("_GreenMaskColor", greenMask);
            rend.sharedMaterial.SetColor("_BlueMaskColor", blueMask);
            rend.sharedMaterial.SetColor("_AlphaMaskColor", alphaMask);
        }
    }

    private void SetGloveTexture(Texture tex) {
        foreach (SkinnedMeshRenderer rend in m_gloveRenderers) {
            rend.sharedMaterial.mainTexture = tex;
        }
    }

    private void ApplyGloveOverrideTexture(Texture tex) {
        // Resetting first puts the default albedo back, and the override then replaces it.
        // Reversing the two calls would leave the default texture showing.
        ResetGloveColors();

        SetGloveTexture(tex);
    }

    public void SetCleat(IEquipment cleat) {

        // Lazy collection of each LOD's shoe renderer. It happens before the equality check, so
        // the list exists even when the first call passes null.
        if (m_cleatRenderers == null) {
            m_cleatRenderers = new List<SkinnedMeshRenderer>();
            foreach (PlayerModelLODCollection coll in GetComponent<PlayerModelSkinner>().modelLODs) {
                SkinnedMeshRenderer skin = coll.Shoes.GetComponent<SkinnedMeshRenderer>();
                m_cleatRenderers.Add(skin);
            }
        }

        if (cleat == m_currentCleat) {
            return;
        }


        m_currentCleat = cleat;

        // No cleat maps to id -1 and the name Shoes_0.
        var cleatId = m_currentCleat == null ? -1 : m_currentCleat.Id;
        var cleatsName = m_currentCleat == null ? "Shoes_0" : string.Format("Shoes_{0}", m_currentCleat.Id);

        // Doing it this way because we don't have any way to load resources off the AssetBank.  Using explicit IDs to dynamically load clats from AssetBank 
        if (cleatId < 2) {
            // Ids below 2, including -1 for no cleat, come from Resources; for example, id 1 loads
            // Shoes/Shoes_1, while id 5 takes the CMS path below.
            LoadCleatsFromResources(cleatsName);
        }
        else {
            CMS_Equipment.LoadEquipmentTexture(EquipmentStore.eEquipmentType.Cleat, cleatId, (texture) => {
                if (texture != null) {
                    // The loaded texture goes to both material slot 0 and slot 1, each with the
                    // default normal map.
                    SetCleatTexture(texture, null);
                    SetCleatTexture(texture, null, 1);
                }
                else {
                    Debug.Log("--> --> NULL Cleat Texture");
                }
            });
        }
    }

    private void LoadCleatsFromResources(string cleatsName) {
        var tex = (Texture)Resources.Load("Shoes/" + cleatsName, typeof(Texture));
        if (tex == null) {
            // A name with no texture in Resources falls back to Shoes_0.
            tex = (Texture)Resources.Load("Shoes/Shoes_0", typeof(Texture));
        }

        SetCleatTexture(tex, null);
        // Only Shoes_1 has a separate texture for slot 1, its _L variant; every other name reuses
        // the same texture in both slots.
        if(cleatsName.Equals("Shoes_1")) {
            tex = (Texture)Resources.Load("Shoes/" + cleatsName + "_L", typeof(Texture));
        }
        SetCleatTexture(tex, null, 1);
    }

    private void SetCleatTexture(Texture tex, Texture normal, int materialIndex = 0) {
        if(normal == null) {
            // When no normal is given, Shoes/Shoes_0_N is used; all callers here pass null.
            normal = (Texture)Resources.Load("Shoes/Shoes_0_N", typeof(Texture));
        }
        foreach (SkinnedMeshRenderer rend in m_cleatRenderers) {
            // Renderer.materials returns per-renderer material instances, and renderers with too
            // few material slots are skipped.
            if(rend.materials.Length > materialIndex) {
                var mat = rend.materials[materialIndex];
                SetMaterialTexture(mat, tex, normal);
            }
        }
    }

    private void SetMaterialTexture(Material mat, Texture tex, Texture normal, bool newMat = false) {
        // All callers here leave newMat false, so the normal goes to _NormalTex; passing true
        // would route it to _MainTex.
        var normalType = newMat ? "_MainTex" : "_NormalTex";

        // A different texture already bound is cleared before the new one is set, for both the
        // main slot and the normal slot.
        if (mat.mainTexture != null && mat.mainTexture != tex) {
            mat.mainTexture = null;
        }
        var matNormal = mat.GetTexture(normalType);
        if (matNormal != null && matNormal != normal) {
            mat.SetTexture(normalType, null);
        }

        mat.mainTexture = tex;
        // The normal is written only when the shader has that property.
        if(normal != null && mat.HasProperty(normalType)) {
            mat.SetTexture(normalType, normal);
        }
    }
}
