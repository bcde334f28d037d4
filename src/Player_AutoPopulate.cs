/*
 * One-shot setup for a batter model that runs in the editor as well as in play. The first Update
 * adds PlayerModel, UniformComponent and PlayerHeadModel if absent and makes sure left and right
 * bats hang from the hand bones. It hides and unshadows mesh nodes by exact name for each body
 * type and LOD. It then fills the PlayerModel with the bats, the Animator, the head controller and
 * a body-type-by-LOD table of mesh objects. Any exception along the way is caught and ignored, and
 * the component destroys itself in either case.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class Player_AutoPopulate : MonoBehaviour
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
        "CatchingGlove",
        "ElbowGuard",
        "Helmet_L",
        "Helmet_R",
        "Cap",
        "ShinGuard",
        "WristBand",
        "Tongue",
        "Head",
        "Hand_L",
        "Hand_R"
    };

    private string[] m_lowLODExtraDisableItem = new string[]
    {
        "UnderArmourShirt_L",
        "UnderArmourShirt_R"
    };

    private string[] m_receiveShadowsDisableList = new string[]
    {
        "Arms",
        "Bat",
        "BattingGlove",
        "Cap",
        "CatchingGlove",
        "ElbowGuard",
        "Hand_L",
        "Hand_R",
        "Head",
        "Helmet_L",
        "Helmet_R",
        "Jersey",
        "ShinGuard",
        "Tongue",
        "UnderArmourShirt_L",
        "UnderArmourShirt_R",
        "WristBand"
    };

    void Update()
    {
        try
        {
            //create scripts
            NGUITools.AddMissingComponent<PlayerModel>(gameObject);
            NGUITools.AddMissingComponent<UniformComponent>(gameObject);
            // AddMissingComponent leaves an existing component in place, so running on an already
            // set-up model adds no duplicate scripts.
            NGUITools.AddMissingComponent<PlayerHeadModel>(gameObject);

            //set root default position and rotation
            Vector3 localPos = new Vector3(0.7f, 0, 0);
            Quaternion localRot = Quaternion.Euler(0, 90, 0);

            this.gameObject.transform.localPosition = localPos;
            this.gameObject.transform.localRotation = localRot;

            //cache all transforms
            System.Collections.Generic.List<Transform> allTransforms = new System.Collections.Generic.List<Transform>(this.gameObject.transform.GetComponentsInChildren<Transform>(true));

            // find or create the bats
            Transform bat = allTransforms.Find(x => x.name == "BatL");
            // An existing BatL child is reused; otherwise a copy of the scene's root-level
            // /Bats/BatL object is made.
            GameObject batLH = bat == null ? null : bat.gameObject;
            if (bat == null)
            {
                // The leading slash makes GameObject.Find look only under a root object named
                // Bats; if there is none, reading .gameObject throws, the catch below swallows it
                // and the remaining setup is skipped.
                batLH = Instantiate(GameObject.Find("/Bats/BatL").gameObject);
                batLH.name = "BatL";
                // Parenting to the hand bone makes the bat follow that hand, and adding the
                // transform to the cached list lets later name lookups find it.
                batLH.transform.parent = allTransforms.Find((Transform t) => t.name == "Bip01 L Hand");
                allTransforms.Add(batLH.transform);
            }

            bat = allTransforms.Find(x => x.name == "BatR");
            GameObject batRH = bat == null ? null : bat.gameObject;
            if (bat == null)
            {
                batRH = Instantiate(GameObject.Find("/Bats/BatR").gameObject);
                batRH.name = "BatR";
                batRH.transform.parent = allTransforms.Find((Transform t) => t.name == "Bip01 R Hand");
                allTransforms.Add(batRH.transform);
            }

            // The root is reset to the origin after the bats are placed, replacing the position
            // and rotation set above.
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localRotation = Quaternion.identity;

            //disable some of the nodes not needed per lod
            foreach (string bodyType in m_bodyTypePrefix)
            {
                for (int i = 0; i < m_lod.Length; i++)
                {
                    string lod = m_lod[i];

                    // Names are built as prefix_item_lod, e.g. HVY_Cap_LOD3, and both body
                    // prefixes go through every list.
                    foreach (string disableItem in m_disableItem)
                    {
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
                        // Only at LOD2 and LOD3 (i of 2 or 3) are the under-armour shirt halves
                        // hidden too.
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

                    //receive shadows
                    foreach (string disableItem in m_receiveShadowsDisableList)
                    {
                        // These nodes stay active and only their SkinnedMeshRenderer, when
                        // present, stops receiving shadows; a name that is on both lists ends up
                        // hidden and unshadowed.
                        string itemNode = bodyType + "_" + disableItem + "_" + lod;
                        Transform itemToDisable = allTransforms.Find(tf => tf.name == itemNode);

                        if (itemToDisable != null)
                        {
                            SkinnedMeshRenderer skinnedMesh = itemToDisable.GetComponent<SkinnedMeshRenderer>();
                            if (skinnedMesh != null)
                                skinnedMesh.receiveShadows = false;
                        }
                    }
                }
            }

            //body types
            PlayerModel player = gameObject.GetComponent<PlayerModel>();

            //set common fields
            player.m_BatLH = batLH;
            // batLH and batRH hold either the child found or the new copy made above.
            player.m_BatRH = batRH;
            // The Animator and PlayerHeadModel are read from this object, and the head model was
            // added above, so it is present.
            player.m_animator = gameObject.GetComponent<Animator>();
            player.m_headModelController = gameObject.GetComponent<PlayerHeadModel>();

            //body type collection
            player.m_bodyTypes = new PlayerModelBodyType[m_bodyTypePrefix.Length];
            // The table is rebuilt from scratch on each run: index 0 is AVG and index 1 is HVY,
            // each with one entry per LOD from LOD0 to LOD3.
            for (int body = 0; body < m_bodyTypePrefix.Length; body++)
            {
                player.m_bodyTypes[body] = new PlayerModelBodyType();
                player.m_bodyTypes[body].LODCollection = new PlayerModelLODCollection[m_lod.Length];

                for (int lod = 0; lod < m_lod.Length; lod++)
                {
                    player.m_bodyTypes[body].LODCollection[lod] = new PlayerModelLODCollection();

                    // Each slot takes the object named prefix_part_lod, e.g. AVG_Shoes_LOD2 for
                    // body 0 and lod 2, or null when no such node exists.
                    Transform obj = allTransforms.Find(t => t.name == m_bodyTypePrefix[body] + "_BattingGlove_" + m_lod[lod]);
                    player.m_bodyTypes[body].LODCollection[lod].Gloves = obj == null ? null : obj.gameObject;

                    obj = allTransforms.Find(t => t.name == m_bodyTypePrefix[body] + "_Shoes_" + m_lod[lod]);
                    player.m_bodyTypes[body].LODCollection[lod].Shoes = obj == null ? null : obj.gameObject;

                    obj = allTransforms.Find(t => t.name == m_bodyTypePrefix[body] + "_Helmet_L_" + m_lod[lod]);
                    player.m_bodyTypes[body].LODCollection[lod].PlayerHelmetL = obj == null ? null : obj.gameObject;

                    obj = allTransforms.Find(t => t.name == m_bodyTypePrefix[body] + "_Helmet_R_" + m_lod[lod]);
                    player.m_bodyTypes[body].LODCollection[lod].PlayerHelmetR = obj == null ? null : obj.gameObject;

                    obj = allTransforms.Find(t => t.name == m_bodyTypePrefix[body] + "_Cap_" + m_lod[lod]);
                    player.m_bodyTypes[body].LODCollection[lod].Cap = obj == null ? null : obj.gameObject;

                    obj = allTransforms.Find(t => t.name == m_bodyTypePrefix[body] + "_Head_" + m_lod[lod]);

                    obj = allTransforms.Find(t => t.name == m_bodyTypePrefix[body] + "_Arms_" + m_lod[lod]);
                    player.m_bodyTypes[body].LODCollection[lod].Arms = obj == null ? null : obj.gameObject;

                    obj = allTransforms.Find(t => t.name == m_bodyTypePrefix[body] + "_Hand_L_" + m_lod[lod]);
                    player.m_bodyTypes[body].LODCollection[lod].HandL = obj == null ? null : obj.gameObject;

                    obj = allTransforms.Find(t => t.name == m_bodyTypePrefix[body] + "_Hand_R_" + m_lod[lod]);
                    player.m_bodyTypes[body].LODCollection[lod].HandR = obj == null ? null : obj.gameObject;

                    // Root is the parent of the right-hand node just found, and it is null when
                    // that node is missing.
                    player.m_bodyTypes[body].LODCollection[lod].Root = obj == null ? null : obj.parent.gameObject;
                }
            }
        }
        catch (Exception)
        {   }

        // destroy component 
        DestroyImmediate(this);
    }
}
