// The batter model as its prefab holds it: the average body's LOD0 to LOD3 (arms, hands, batting gloves, shoes, helmets, cap,
// jersey and pants of both cuts, the generic head Head_20), the bats in the hand bones, the animator's override controller,
// and the scripts that dress it: PlayerModel, PlayerHeadModel, UniformComponent. Not a scene: the scenes with a batter call it.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	private static Component PlayerModelRig(GameObject go)
	{
		Component model = AddByName(go, "PlayerModel");
		// When ScreenBase's assembly has no type named PlayerModel, the rig is not built and null
		// comes back.
		if (model == null) return null;
		// An Animator already on the object is reused, so only one is added.
		Animator animator = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
		// The same override controller goes to the animator here and to the body type below.
		var controller = new AnimatorOverrideController(new RuntimeAnimatorController { name = "Batter" }) { name = "Batter (Override)" };
		animator.runtimeAnimatorController = controller;
		go.AddComponent<LODGroup>();
		AddByName(go, "UniformComponent");

		// There are four LOD collections, rooted at Player_Full_LOD0 to Player_Full_LOD3; for
		// example, i = 2 gives AVG_Arms_LOD2 with a Skin_Arms material.
		var lods = new PlayerModelLODCollection[4];
		for (int i = 0; i < lods.Length; i++)
		{
			GameObject root = Child(go, "Player_Full_LOD" + i);
			string lod = "_LOD" + i;
			lods[i] = new PlayerModelLODCollection
			{
				Root = root,
				Arms = Skin(root, "AVG_Arms" + lod, "Skin_Arms"),
				HandL = Skin(root, "AVG_Hand_L" + lod, "Skin_Arms"),
				HandR = Skin(root, "AVG_Hand_R" + lod, "Skin_Arms"),
				Gloves = Skin(root, "AVG_BattingGlove" + lod, "BattingGlove", "BattingGlove_L"),
				Shoes = Skin(root, "AVG_Shoes" + lod, "Shoes", "Shoes_L"),
				PlayerHelmetL = Skin(root, "AVG_Helmet_L" + lod, "Helmet_Base"),
				PlayerHelmetR = Skin(root, "AVG_Helmet_R" + lod, "Helmet_Base"),
				Cap = Skin(root, "AVG_Cap" + lod, "Helmet_Cap"),
				DefaultHeadItems = new[] { Skin(root, "Head_20" + lod, "Skin_Head") }
			};
			// Jersey and pants meshes of both cuts are built under each LOD root but are not
			// stored in the collection.
			Skin(root, "AVG_Jersey" + lod, "RBI_jersey");
			Skin(root, "AVG_Jersey_ButtonUp" + lod, "RBI_jersey");
			Skin(root, "AVG_Pants_Full" + lod, "RBI_pants");
			Skin(root, "AVG_Pants_Half" + lod, "RBI_pants");
		}
		// The model gets exactly one body type, built from all four LOD collections.
		Set(model, "m_bodyTypes", new[] { new PlayerModelBodyType { LODCollection = lods, AnimatorController = controller } });
		Set(model, "m_animator", animator);
		Set(model, "m_headModelController", AddByName(go, "PlayerHeadModel"));
		// For example, L gives the bone Bip01/Bip01 L Hand and the fields m_BatLH, m_BatYearLH and
		// batLContactPoint.
		foreach (string hand in new[] { "L", "R" })
		{
			GameObject bone = Child(go, "Bip01/Bip01 " + hand + " Hand");
			Set(model, "m_Bat" + hand + "H", Bat(bone, "Bat" + hand));
			Set(model, "m_BatYear" + hand + "H", Bat(bone, "BatYear" + hand));
			// The contact point's path reuses the BatL object that Bat just made, so the point is
			// a child of the bat.
			Set(model, "bat" + hand + "ContactPoint", Child(bone, "Bat" + hand + "/ContactPoint").transform);
		}
		return model;
	}

	private static GameObject Bat(GameObject hand, string name)
	{
		MeshRenderer mesh = Child(hand, name + "/" + name + "_Mesh").AddComponent<MeshRenderer>();
		mesh.sharedMaterial = new Material(Shader.Find("Standard")) { name = "Bat" };
		// The parent is returned, so for hand/BatL/BatL_Mesh the result is BatL, not its mesh
		// object.
		return mesh.transform.parent.gameObject;
	}

	private static GameObject Skin(GameObject parent, string name, params string[] materials)
	{
		SkinnedMeshRenderer skin = Child(parent, name).AddComponent<SkinnedMeshRenderer>();
		skin.sharedMesh = new Mesh { name = name, blendShapeCount = 3 };
		// Each material name becomes one new Standard material, in order; for example, gloves get
		// BattingGlove and BattingGlove_L.
		skin.sharedMaterials = materials.Select(m => new Material(Shader.Find("Standard")) { name = m }).ToArray();
		return skin.gameObject;
	}

	private static Component AddByName(GameObject go, string className)
	{
		// The type is looked up by name in ScreenBase's assembly, and an existing component of
		// that type is reused rather than duplicated.
		System.Type type = typeof(ScreenBase).Assembly.GetType(className);
		return type == null ? null : go.GetComponent(type) ?? go.AddComponent(type);
	}
}
