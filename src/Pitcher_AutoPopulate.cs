/*
 * One-shot setup for a pitcher model that runs in the editor as well as in play. On its first
 * Update it adds Pitcher and UniformComponent if absent and places the root. It hides unneeded
 * mesh nodes by exact name for each body type and LOD and turns off shadow receiving on every
 * skinned mesh. It then hands the Animator to the Pitcher and destroys itself, so the work runs
 * once per object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Pitcher_AutoPopulate : MonoBehaviour
{
    private string[] m_lod = new string[]
    {
        "LOD0",
        "LOD1",
        "LOD2",
        "LOD3"
    };

    private string[] m_bodyTypePrefix = new string[]
    {
        "AVG",
        "HVY"
    };

    private string[] m_disableItem = new string[]
    {
        "Bat",
        "ElbowGuard",
        "Helmet_L",
        "Helmet_R",
        "ShinGuard",
        "WristBand",
        "Tongue",
        "BattingGlove"
    };

    private string[] m_lowLODExtraDisableItem = new string[]
    {
        "UnderArmourShirt_L",
        "UnderArmourShirt_R"
    };

    void Update()
    {
        //create scripts
        NGUITools.AddMissingComponent<Pitcher>(gameObject);
        NGUITools.AddMissingComponent<UniformComponent>(gameObject);

        //set root default position and rotation
        Vector3 localPos = new Vector3(0, -0.1f, 15);
        Quaternion localRot = Quaternion.Euler(0, 270, 0);

        this.gameObject.transform.localPosition = localPos;
        this.gameObject.transform.localRotation = localRot;

        //cache all transforms
        System.Collections.Generic.List<Transform> allTransforms = new System.Collections.Generic.List<Transform>(this.gameObject.transform.GetComponentsInChildren<Transform>(true));

        //disable some of the nodes not needed per lod
        foreach (string bodyType in m_bodyTypePrefix)
        {
            for (int i = 0; i < m_lod.Length; i++)
            {
                string lod = m_lod[i];

                //disable the heavy body
                if (bodyType == "HVY")
                {
                    // The heavy body is hidden as a whole through its per-LOD root node, e.g.
                    // Baseball_Player_Heavy_LOD1, so the item list below is applied to the AVG
                    // prefix only.
                    string itemNode = "Baseball_Player_Heavy_" + lod;
                    Transform itemToDisable = allTransforms.Find(tf => tf.name == itemNode);

                    if (itemToDisable != null)
                    {
                        itemToDisable.gameObject.SetActive(false);
                    }
                }
                else
                {
                    foreach (string disableItem in m_disableItem)
                    {
                        // Node names follow prefix_item_lod: AVG, ElbowGuard and LOD0 give
                        // AVG_ElbowGuard_LOD0, and a name with no matching node is skipped.
                        string itemNode = bodyType + "_" + disableItem + "_" + lod;
                        Transform itemToDisable = allTransforms.Find(tf => tf.name == itemNode);

                        if (itemToDisable != null)
                        {
                            itemToDisable.gameObject.SetActive(false);
                        }
                    }

                    //lower LOD extra disable
                    if (i >= 2)
                    {
                        // Indexes 2 and 3 are LOD2 and LOD3, where the under-armour shirt halves
                        // are hidden as well.
                        foreach (string disableItem in m_lowLODExtraDisableItem)
                        {
                            string itemNode = bodyType + "_" + disableItem + "_" + lod;
                            Transform itemToDisable = allTransforms.Find(tf => tf.name == itemNode);

                            if (itemToDisable != null)
                            {
                                itemToDisable.gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }
        }       

        //default all skinned meshes to not receive shadows
        SkinnedMeshRenderer[] skinnedMeshList = this.gameObject.transform.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        // GetComponentsInChildren was called with true, so meshes on nodes just deactivated are
        // included.
        foreach (SkinnedMeshRenderer skinnedMesh in skinnedMeshList)
        {
            skinnedMesh.receiveShadows = false;
        }

        // finally - destroy the populator
        Pitcher currentPlayer = this.gameObject.GetComponent<Pitcher>();
        // The Animator is looked up on this same object, and the Pitcher's field receives null if
        // there is none.
        currentPlayer.m_animator = this.gameObject.GetComponent<Animator>();
        // DestroyImmediate removes the component at once, which stops Update from repeating the
        // setup on later frames.
        DestroyImmediate(this);
    }
}
