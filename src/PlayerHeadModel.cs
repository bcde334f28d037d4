/*
 * Replaces the player's head with a custom mesh split into four LODs. ProcessCMSHead takes the
 * head from a loaded bundle root, while SetHead loads only from Resources. Both fill
 * m_genericHeads from the LOD collections and return true when the caller should keep the default
 * head. LoadHeadFromGameObject moves each LOD mesh under the matching Player_Full_LOD{n} child,
 * rebinds it to the generic head's bones and rebuilds the LODGroup. It also records what it added,
 * so CleanUpHeads can destroy those objects on the next load.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ContentManagementSystem;
using ObjectPersistence;

public class PlayerHeadModel : MonoBehaviour {
    /// <summary>
    /// Objects parented under the LODs during the current load; copied into m_customHead at the
    /// end.
    /// </summary>
    private List<GameObject> customHeadPopulater = new List<GameObject>();

    /// <summary>
    /// Custom head objects from the last load, destroyed by CleanUpHeads before another head is
    /// built.
    /// </summary>
    private GameObject[] m_customHead;
    //this is the LOD1 mesh used to construct generic full body players.
    private GameObject[] m_genericHeads;
    private Player m_playerData;

    public bool ProcessCMSHead(GameObject playerRoot, Player player, PlayerModelLODCollection[] lodCollection) {
        PlayerModel.DebugPrint("ProcessCMSHead");

        m_playerData = player;
        PopulateGenericHeads(lodCollection);

        bool fallbackToDefault = false;

        GameObject newHead = null;

        try {
            // Transform.Find returns null when no child has that name, so .gameObject throws and
            // the catch takes the fallback path with newHead still null.
            newHead = playerRoot.transform.Find(player.Head).gameObject;
        }
        catch {
            fallbackToDefault = true;
        }

        //if we have a valid head gameobject
        if (newHead != null) {
            PlayerModel.DebugPrint("ProcessCMSHead: Loading head from CMS GameObject");
            LoadHeadFromGameObject(newHead);
            fallbackToDefault = false;
        }
        else {
            PlayerModel.DebugPrint("ProcessCMSHead: Failed to load head from scene");
            //load fall back head from resources
            if (LoadHeadFromResources()) {
                PlayerModel.DebugPrint("ProcessCMSHead: fall back to resources");
                fallbackToDefault = false;
            }
            else {
                PlayerModel.DebugPrint("ProcessCMSHead: fall back to default");
                //final fallback to default
                fallbackToDefault = true;
            }
        }

        // true means no custom head was loaded and the default head should stay.
        return fallbackToDefault;
    }

    public void PopulateGenericHeads(PlayerModelLODCollection[] lodColl) {
        List<GameObject> genericHeads = new List<GameObject>();

        //get generic heads
        foreach (PlayerModelLODCollection coll in lodColl) {
            // Flattens every collection's DefaultHeadItems in order. LoadHeadFromGameObject later
            // indexes this array by LOD number and searches it for Head_20_LOD{n}.
            for (int i = 0; i < coll.DefaultHeadItems.Length; i++) {
                genericHeads.Add(coll.DefaultHeadItems[i]);
            }
        }

        m_genericHeads = genericHeads.ToArray();
    }

    private bool LoadHeadFromResources() {
        PlayerModel.DebugPrint("LoadHeadFromResources");
        bool retval = false;
        // The player's Head string is used as the Resources path.
        UnityEngine.Object head = Resources.Load(m_playerData.Head);
        if (head) {
            PlayerModel.DebugPrint("LoadHeadFromResources: success");
            // The instance is consumed by LoadHeadFromGameObject, which reparents its LOD meshes
            // and destroys the rest.
            var newHead = (GameObject)Instantiate(head);
            LoadHeadFromGameObject(newHead);
            retval = true;
        }
        else {
            PlayerModel.DebugPrint("LoadHeadFromResources: fail");
        }

        return retval;
    }

    private void CleanUpHeads() {
        if (m_customHead != null) {
            foreach (var obj in m_customHead) {
                if (obj != null) {
                    Destroy(obj);
                }
            }
            m_customHead = null;
        }
    }

    public static bool ValidateIncomingHead(UnityEngine.GameObject playerRoot, string headName)
    {
        // The same four-LOD layout that LoadHeadFromGameObject builds.
        int numLODs = 4;

        var headTransform = playerRoot.transform.Find(headName);

        if(headTransform == null)
        {
            UnityEngine.Debug.Log(string.Format("--> Unable To find head name: {0}", headName));
            return false;
        }

        GameObject newHead = headTransform.gameObject;

        if (newHead == null)
        {
            UnityEngine.Debug.Log(string.Format("--> Unable To find head name: {0}", headName));
            return false;
        }

        Transform lodsTransform = newHead.transform.Find("Player_Full_LOD");

        if (lodsTransform == null)
        {
            UnityEngine.Debug.Log(string.Format("--> Unable To find: {0}", "Player_Full_LOD"));
            return false;
        }

        // Validate All Heads
        for (int i = 0; i < numLODs; i++)
        {            
            // Each LOD must be named after the head; for example, head Head_42 needs Head_42_LOD0
            // through Head_42_LOD3 under Player_Full_LOD.
            var lodName = string.Format("{0}_LOD{1}", newHead.name, i);
            Transform currLodTransform = lodsTransform.Find(lodName);
            if (currLodTransform == null)
            {
                UnityEngine.Debug.Log(string.Format("--> Unable To find: {0}", lodName));
                return false;
            }
        }


        return true;
    }

    private void LoadHeadFromGameObject(GameObject newHead) {
        //setup LOD initial values
        int numLODs = 4;
        var headSkinner = gameObject.GetComponent<LODGroup>();
        var rends = new LOD[numLODs];
        // Screen-relative heights at which each LOD hands off to the next, from 0.25 for LOD0 down
        // to 0.01 for LOD3.
        float[] lodScreenPercentages = new float[] { 0.25f, 0.12f, 0.06f, 0.01f };
        //close old heads
        CleanUpHeads();

        //Prepare new head
        //ensure new head doesn't have a LODGroup defined
        GameObject.DestroyImmediate(newHead.GetComponent<LODGroup>());
        //setup custom head structure
        m_customHead = new GameObject[numLODs];
        // Cleared so that m_customHead lists only objects from this load.
        customHeadPopulater.Clear();

        //collect details from new head
        var newLods = newHead.transform.Find("Player_Full_LOD");
        var nonLodGameObjects = new List<GameObject>();

        //collect additional gameobjects to append to head, not necessarily LODs
        foreach (Transform child in newLods) {
            // Children named neither after the head nor containing mouth, in any case, are extras
            // that get copied into every LOD.
            if (!child.name.Contains(newHead.name) && !child.name.ToLower().Contains("mouth")) {
                nonLodGameObjects.Add(child.gameObject);
            }
        }
        //create listing of gameobjects associated with given LODs
        var perLODs = new Dictionary<int, List<GameObject>>();

        //iterate and set up LODs
        for (int x = 0; x < numLODs; x++) {
            // Every LOD index gets a list, even when its head mesh is not found.
            perLODs.Add(x, new List<GameObject>());

            var lodName = string.Format("{0}_LOD{1}", newHead.name, x);
            var newHeadLOD = newLods.Find(lodName);

            if (newHeadLOD != null) {
                perLODs[x].Add(newHeadLOD.gameObject);
            }

            //add per LOD components, if any found (unlikely)
            foreach(var lodGO in nonLodGameObjects) {
                // Each LOD gets its own copy of every extra object; the originals stay under
                // newHead and are destroyed with it.
                var temp = Instantiate(lodGO);
                perLODs[x].Add(temp);

                //duplicates from cms are returned named as "LOD_GameObject_LODx". We don't want the duplicate named as such LODx is a detectable field used by various parts of the code, so we do this.
                var lodGOName = lodGO.name;
                var index = lodGOName.LastIndexOf("LOD");
                // Cuts the name just after its last LOD; for example, Hair_LOD2 becomes Hair_LOD.
                temp.name = lodGO.name.Substring(0, index + "LOD".Length);
            }
        }

        //assemble LODs
        for (int x = 0; x < numLODs; x++) {
            //skip if no LOD's found
            if (!perLODs.ContainsKey(x)) {
                continue;
            }

            //reassemble lod structure
            var lodName = string.Format("Player_Full_LOD{0}", x);
            // The player's own Player_Full_LOD{x} child receives the meshes.
            var lodTransform = transform.Find(lodName);

            foreach (var item in perLODs[x]) {
                customHeadPopulater.Add(item);
            }

            foreach (var item in perLODs[x]) {
                // Reparenting also moves the head LOD meshes out of newHead before it is destroyed
                // below, which keeps them alive.
                item.transform.parent = lodTransform;

                //setup skinned mesh properties
                var headSkinned = item.GetComponent<SkinnedMeshRenderer>();
                //get matching generic mesh
                var lodGenericName = string.Format("Head_20_LOD{0}", x);
                // Requires a generic head named Head_20_LOD{x}; its skeleton is the one the new
                // mesh is bound to.
                var genericHead = m_genericHeads.ToList().Find(h => h.name == lodGenericName).GetComponent<SkinnedMeshRenderer>();
                //disable receiving shadows on the new head
                headSkinned.receiveShadows = false;

                //adjust bone orientation
                var newbones = new Transform[headSkinned.bones.Length];
                var oldbones = genericHead.bones;

                for (var i = 0; i < headSkinned.bones.Length; ++i) {
                    // Each bone is matched by name in the generic skeleton. An unmatched name
                    // leaves null, and SingleOrDefault throws if two generic bones share that
                    // name.
                    var match = genericHead.bones.SingleOrDefault(b => b.name == headSkinned.bones[i].name);
                    if(i < newbones.Length)
                        newbones[i] = match;
                }
                // Using the generic root bone and bones lets the new head follow the existing
                // animated skeleton.
                headSkinned.rootBone = genericHead.rootBone;
                headSkinned.bones = newbones;

                //Adjust quality
                if (x == 0 || x == 1) {
                    // LOD0 and LOD1 blend up to four bones per vertex; the farther LODs blend two.
                    headSkinned.quality = SkinQuality.Bone4;
                }
                else {
                    headSkinned.quality = SkinQuality.Bone2;
                }
            }
            // Turns on the generic head at index x of the flattened array.
            m_genericHeads[x].SetActive(true);

            //build up rednerer reference listings.
            var currRenderers = new List<Renderer>();
            // All skinned renderers under the LOD child, inactive ones included, form that LOD's
            // renderer set.
            currRenderers.AddRange(lodTransform.GetComponentsInChildren<SkinnedMeshRenderer>(true).Select(r => r.GetComponent<Renderer>()));

            rends[x] = new LOD(lodScreenPercentages[x], currRenderers.ToArray());

            string sLayerName = "Player";
            int layer = LayerMask.NameToLayer(sLayerName);
            // The whole LOD subtree, including new and copied objects, is moved to the Player
            // layer.
            PlayerModel.ChangeLayersRecursively(lodTransform.gameObject.transform, layer);
        }
        m_customHead = customHeadPopulater.ToArray();

        //delete unneeded mesh fetched from cms
        GameObject.Destroy(newHead);

        // The rebuilt LOD list replaces the old one, and the bounds are recomputed to fit the new
        // meshes.
        headSkinner.SetLODs(rends);
        headSkinner.RecalculateBounds();
    }

    public bool SetHead(Player playerData, PlayerModelLODCollection[] lodCollection) {
        PlayerModel.DebugPrint("SetHead");
        bool fallbackToDefault = true;
        m_playerData = playerData;
        PopulateGenericHeads(lodCollection);
        CleanUpHeads();

        PlayerModel.DebugPrint("SetHead: m_playerData.Head (" + m_playerData.Head + ")");
        // An empty Head name keeps the default head.
        if(!string.IsNullOrEmpty(m_playerData.Head)) {
            fallbackToDefault = false;

            if (m_playerData.AssetBundle) {
                PlayerModel.DebugPrint("SetHead: using assetBundle");
                // Heads flagged as coming from an asset bundle are not loaded here, so the default
                // is reported.
                fallbackToDefault = true;
            }
            else {
                //try to load the Resource based version.
                if (LoadHeadFromResources()) {
                    PlayerModel.DebugPrint("SetHead: using head from resources");
                } else {
                    //if all else fails, use the default head.
                    PlayerModel.DebugPrint("SetHead: using default head");
                    fallbackToDefault = true;
                }
            }
        }else {
            PlayerModel.DebugPrint("SetHead: m_playerData.Head null for player " + m_playerData.PrintableShort());
        }
        return fallbackToDefault;
    }
}
