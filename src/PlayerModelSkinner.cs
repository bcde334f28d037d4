/*
 * Replaces the default player head with one loaded as a separate hierarchy and fits it to this
 * model's LODs. ApplyLoadedHeadFromBundle checks the head, caches the default heads and clones the
 * head's props into each of four LODs. It rebinds every head mesh to the matching default head's
 * bones by name, rebuilds the LODGroup from the resulting renderers, then sets textures, beard and
 * arm materials from PlayerData. Objects created for one head are kept in m_currentPlayerHeadGOs
 * and destroyed by the next call. The quality flag only selects which serialized shader
 * GetShaderForCurrentQualitySettings returns.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

public class PlayerModelSkinner : MonoBehaviour
{

    public PlayerModelLODCollection[] modelLODs;
    public Material legacyArmMaterial;
    GameObject[] m_currentPlayerHeadGOs;
    GameObject[] m_defaultHeadGOs;
    Material m_defaultMaterial;

    [SerializeField]
    Shader legacySkinShader;

    [SerializeField]
    Shader defaultSkinShader;

    bool useLowResShader;

    List<GameObject> m_customHeadPopulater = new List<GameObject>();


    public void SetLowQuality()
    {
        useLowResShader = true;
    }

    public void SetHighQuality()
    {
        useLowResShader = false;
    }

    Shader GetShaderForCurrentQualitySettings()
    {
        return (useLowResShader) ? legacySkinShader : defaultSkinShader;
    }

    public void ApplyLoadedHeadFromBundle(GameObject playerRoot, ObjectPersistence.Player player)
    {
        if(!LoadedHeadIsValid(playerRoot, player))
        {
            Debug.LogError("Head scene is invalid");
            return;
        }

        // Cached once; index i of this array is later taken as the default head of LOD i.
        if(m_defaultHeadGOs == null)
        {
            m_defaultHeadGOs = GetDefaultHeadObjectsFromLODCollection();
        }

        var playerData = playerRoot.transform.GetComponentInChildren<PlayerData>();
        var playerHeadTransform = playerRoot.transform.Find(player.Head).gameObject;
        var numberOfLODs = 4;
        var lodGroup = gameObject.GetComponent<LODGroup>();
        var customHeadLODArray = new LOD[numberOfLODs];
        // Screen-relative transition heights for LOD0 to LOD3.
        var percs = new float[] { .25f, .12f, .06f, .01f };

        DestroyExistingHeads();
        // The loaded head's own LODGroup is removed at once, before its meshes join this object's
        // LODGroup.
        DestroyImmediate(playerHeadTransform.GetComponent<LODGroup>());
        m_customHeadPopulater.Clear();
        m_currentPlayerHeadGOs = new GameObject[numberOfLODs];

        // Get Props
        var playerHeadModel = playerHeadTransform.transform.Find("Player_Full_LOD");
        // Props are children of Player_Full_LOD whose names contain neither the head's name nor
        // "mouth" in any case. Head meshes are picked per LOD by name below.
        List<GameObject> rootHeadItems = new List<GameObject>();
        foreach(Transform item in playerHeadModel)
            if(!item.name.Contains(playerHeadTransform.name) && !item.name.ToLower().Contains("mouth"))
                rootHeadItems.Add(item.gameObject);

        // Populate by LOD
        Dictionary<int, List<GameObject>> m_populatedLODObjs = new Dictionary<int, List<GameObject>>();
        for(int i = 0; i < numberOfLODs; i++)
        {
            m_populatedLODObjs.Add(i, new List<GameObject>());

            string targetName = string.Format("{0}_LOD{1}", playerHeadTransform.name, i);
            // For a head named Head_07 and i = 2 this looks for Head_07_LOD2; if it is absent,
            // that LOD gets only props.
            Transform foundLOD = playerHeadModel.Find(targetName);
            if(foundLOD != null)
                m_populatedLODObjs[i].Add(foundLOD.gameObject);

            foreach(GameObject prop in rootHeadItems)
            {
                // Handle Multiple LOD Props
                GameObject newProp = Instantiate(prop);
                m_populatedLODObjs[i].Add(newProp);

                // The clone is named from the original, cut just after its last "LOD", so Cap_LOD0
                // becomes Cap_LOD. A name without "LOD" keeps only its first two characters.
                string propName = prop.name;
                int index = propName.LastIndexOf("LOD");
                newProp.name = prop.name.Substring(0, index + 3);
            }
        }

        // Populate Mesh Objects
        for(int i = 0; i < numberOfLODs; i++)
        {
            if(!m_populatedLODObjs.ContainsKey(i))
                continue;

            string destinationName = string.Format("Player_Full_LOD{0}", i);
            // Meshes are moved under this model's child Player_Full_LOD{i} and recorded for
            // destruction on the next call.
            Transform destination = transform.Find(destinationName);
            foreach(GameObject head in m_populatedLODObjs[i])
                m_customHeadPopulater.Add(head);

            foreach(GameObject head in m_populatedLODObjs[i])
            {
                head.transform.SetParent(destination);
                var meshToSwap = head.GetComponent<SkinnedMeshRenderer>();
                var defaultHeadName = string.Format("Head_20_LOD{0}", i);
                var defaultMesh = m_defaultHeadGOs.ToList().Find(x => x.name == defaultHeadName).GetComponent<SkinnedMeshRenderer>();

                meshToSwap.receiveShadows = false;

                Transform[] newBones = new Transform[defaultMesh.bones.Length];
                Transform[] oldBones = defaultMesh.bones;

                // Each bone of the new mesh is replaced by the default head's bone with the same
                // name, or null if there is none. The array takes the default mesh's length, so
                // extra positions are dropped. SingleOrDefault throws if two default bones share
                // the name.
                for(int j = 0; j < meshToSwap.bones.Length; j++)
                {
                    Transform oldBone = defaultMesh.bones.SingleOrDefault(x => x.name == meshToSwap.bones[j].name);
                    if(j < newBones.Length)
                        newBones[j] = oldBone;
                }

                meshToSwap.rootBone = defaultMesh.rootBone;
                meshToSwap.bones = newBones;

                // LOD0 and LOD1 use up to four bone weights per vertex, and the lower LODs use
                // two.
                if(i == 0 || i == 1)
                    meshToSwap.quality = SkinQuality.Bone4;
                else
                    meshToSwap.quality = SkinQuality.Bone2;
            }

            // The default head stays as the bone source. All default heads are turned off at the
            // end, but only when an arms renderer exists.
            m_defaultHeadGOs[i].SetActive(true);

            List<Renderer> allKidRenderers = new List<Renderer>();
            // The LOD takes every skinned renderer under the destination, inactive ones included,
            // not only the new head's.
            allKidRenderers.AddRange(destination.GetComponentsInChildren<SkinnedMeshRenderer>(true).Select((x) => { return x.GetComponent<Renderer>(); }));
            customHeadLODArray[i] = new LOD(percs[i], allKidRenderers.ToArray());

            var layerString = "Player";
            int layerInt = LayerMask.NameToLayer(layerString);
            ChangeLayersRecursively(destination.gameObject.transform, layerInt);
        }
        m_currentPlayerHeadGOs = m_customHeadPopulater.ToArray();
        // Destroy waits until frame end. The head meshes were already moved out, but the original
        // props are destroyed along with it.
        Destroy(playerHeadTransform);
        lodGroup.SetLODs(customHeadLODArray);
        lodGroup.RecalculateBounds();

        var renderersToModify = GetComponentsInChildren<SkinnedMeshRenderer>(true);
        // Picks the first skinned renderer whose name contains "arms" in any case; without one, no
        // materials change.
        var armsRenderer = renderersToModify.FirstOrDefault(Mesh => Mesh.name.ToLower().Contains("arms") );

        if (armsRenderer != null)
        {
            // The arms material is copied once and the copy is cached, so later calls edit the
            // copy rather than the shared asset. The head, eyes and arms all share it.
            if (m_defaultMaterial == null)
            {
                armsRenderer.sharedMaterial = new Material(armsRenderer.sharedMaterial);
                m_defaultMaterial = armsRenderer.sharedMaterial;
            }

            m_defaultMaterial.SetTexture("_MainTex", playerData.Albedo);
            m_defaultMaterial.SetTexture("_BumpMap", playerData.Normal);
            m_defaultMaterial.SetTexture("_OcclusionMap", playerData.AO);

            foreach (var rend in renderersToModify)
            {
                if (rend.gameObject.name.Contains(player.Head) || rend.gameObject.name.ToLower().Contains("eyes"))
                    rend.sharedMaterial = m_defaultMaterial;
            }

            // Legacy arms load Skin_RBI/Arms{SkinTone}, so SkinTone 3 gives Skin_RBI/Arms3. If
            // that texture is missing the arms keep their current material. The beard texture is
            // cleared either way.
            if (playerData.useLegacyArmMaterial)
            {
                var skinToneTexture = Resources.Load(string.Format("Skin_RBI/Arms{0}", player.SkinTone)) as Texture;
                if (skinToneTexture != null)
                {
                    legacyArmMaterial.SetTexture("_MainTex", skinToneTexture);
                    armsRenderer.sharedMaterial = new Material(legacyArmMaterial);
                }
                m_defaultMaterial.SetTexture("_BeardAlbedoMap", null);
            }
            else
            {
                if (playerData.facialHair == PlayerData.FacialHairType.None)
                {
                    m_defaultMaterial.SetTexture("_BeardAlbedoMap", null);
                }
                else
                {
                    // The path comes from the enum name: ThinGoatee loads
                    // FacialHair/FacialHair_ThinGoatee.
                    m_defaultMaterial.SetTexture("_BeardAlbedoMap", Resources.Load(string.Format("FacialHair/FacialHair_{0}", playerData.facialHair.ToString())) as Texture);
                    m_defaultMaterial.SetColor("_BeardColor", playerData.facialHairColor);
                }

                armsRenderer.sharedMaterial = m_defaultMaterial;
            }

            foreach (var defaultHead in m_defaultHeadGOs)
            {
                defaultHead.SetActive(false);
            }
        }

        // Runs even without an arms renderer, resetting the body shape from player.Model and the
        // hands to gloved.
        GetComponent<PlayerModelBlendWeight>().SetLegacyModelBodySize(modelLODs, player);
    }

    public void ChangeLayersRecursively(Transform trans, int layerInt)
    {
        trans.gameObject.layer = layerInt;
        foreach (Transform child in trans)
        {
            ChangeLayersRecursively(child, layerInt);
        }
    }

    bool LoadedHeadIsValid(GameObject playerHeadRoot, ObjectPersistence.Player player)
    {
        // Needs a direct child of the root named player.Head.
        return playerHeadRoot != null && (playerHeadRoot.transform.Find(player.Head) != null);
    }

    GameObject[] GetDefaultHeadObjectsFromLODCollection()
    {
        List<GameObject> defaultHeadObj = new List<GameObject>();

        // Flattens the DefaultHeadItems of every collection, in collection order.
        foreach (var modelLODList in modelLODs)
        {
            for (int i = 0; i < modelLODList.DefaultHeadItems.Length; i++)
            {
                defaultHeadObj.Add(modelLODList.DefaultHeadItems[i]);
            }
        }

        return defaultHeadObj.ToArray();
    }

    void DestroyExistingHeads()
    {
        // Handles a first call and entries that are already destroyed; destruction is deferred to
        // frame end.
        if(m_currentPlayerHeadGOs != null)
        {
            foreach(GameObject go in m_currentPlayerHeadGOs)
            {
                if(go != null)
                    MonoBehaviour.Destroy(go);
            }

            m_currentPlayerHeadGOs = null;
        }
    }
}
