// The uniform art of Resources/Uniforms (the assets a scene's prefabs reference): each uniform asset
// (UniformAssets/TEAM/NAME) from its JSON settings with its jersey and pants art beside it and the block lettering font,
// and the UniformLetterGenerator that letters jerseys with it (render camera, name arch, back and front numbers).
using System.IO;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Block font shared by all uniform assets and the three letter printers; it is created on the
	/// first UniformFont call and returned by every later one.
	/// </summary>
	private static UIFont s_uniformFont;

	/// <summary>
	/// Registers the uniform assets, aims a camera on the RenderCamera child at a new 512x512
	/// texture, and gives the name arch and both number printers the shared font; Set returns what
	/// it stores, so the font is set in the same statement.
	/// </summary>
	private static void UniformLetters(Component generator)
	{
		RegisterUniformAssets();
		GameObject go = generator.gameObject;
		RenderTexture letters = new RenderTexture(512, 512, 0, RenderTextureFormat.ARGB32) { name = "UniformLetters" };
		Camera camera = Child(go, "RenderCamera").AddComponent<Camera>();
		camera.targetTexture = letters;
		Set(generator, "renderCamera", camera);
		Set(generator, "renderTexture", letters);
		Set(generator, "playerNamePrint", Child(go, "PlayerName").AddComponent<LetterPrintArch>()).font = UniformFont();
		Set(generator, "playerNumberPrint", Child(go, "PlayerNumber").AddComponent<LetterPrintFlat>()).font = UniformFont();
		Set(generator, "playerFrontNumberPrint", Child(go, "PlayerFrontNumber").AddComponent<LetterPrintFlat>()).font = UniformFont();
	}

	private static void RegisterUniformAssets()
	{
		string root = Path.Combine(Resources.Root, "Uniforms", "UniformAssets");
		if (!Directory.Exists(root)) return;
		foreach (string file in Directory.GetFiles(root, "*.json", SearchOption.AllDirectories))
		{
			// A file at Root/Uniforms/UniformAssets/Home/Red.json becomes the key
			// Uniforms/UniformAssets/Home/Red, with forward slashes on any platform. The file is
			// read only when the registered function runs.
			string path = Path.GetRelativePath(Resources.Root, file).Replace('\\', '/');
			path = path.Substring(0, path.Length - ".json".Length);
			Resources.Register(path, () => UniformAsset(path, File.ReadAllText(file)));
		}
	}

	private static TeamUniformAsset UniformAsset(string path, string json)
	{
		TeamUniformAsset asset = ScriptableObject.CreateInstance<TeamUniformAsset>();
		// The JSON fills the fields first, so the name, textures and font set below override it.
		// For the key above, the art is Uniforms/UniformAssets/Home/Red_Jersey and Red_Pants.
		JsonUtility.FromJsonOverwrite(json, asset);
		asset.name = Path.GetFileName(path);
		asset.FullBodyTexture = Resources.Load<Texture2D>(path + "_Jersey");
		asset.PantTexture = Resources.Load<Texture2D>(path + "_Pants");
		asset.Font = UniformFont();
		asset.FontDiffuseMap = Resources.Load<Texture2D>("Uniforms/Fonts/Block");
		return asset;
	}

	private static UIFont UniformFont()
	{
		if (s_uniformFont != null) return s_uniformFont;
		GameObject go = new GameObject("UniformFont_Block");
		// Kept across scene loads so the cached font is not destroyed when a scene unloads.
		Object.DontDestroyOnLoad(go);
		go.SetActive(false);
		s_uniformFont = go.AddComponent<UIFont>();
		JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("Uniforms/Fonts/Block").text, s_uniformFont);
		s_uniformFont.material = new Material(Shader.Find("Unlit/Transparent Colored")) { name = "UniformFont_Block" };
		return s_uniformFont;
	}
}
