/*
 * Serializable asset that holds one team uniform's settings. It records which uniform, team and
 * type it is, and holds its body, pant and cap textures and the fonts for lettering with their
 * diffuse maps. It also holds name and number sizes, spacing, radius and offsets, colors, number
 * placement flags and helmet colors. Static fields give default lettering values, and a private
 * struct with a static array pairs teams with asset bundle requests and use counts.
 */
using UnityEngine;
using System;
using eUniform = ObjectPersistence.UniformData.Uniform;

[Serializable]
public class TeamUniformAsset : ScriptableObject
{
	[SerializeField] public eUniform Uniform;
	[SerializeField] public eTeam Team;
	[SerializeField] public eUniformType UniformType;

	[Header("Uniform Textures")]
	[SerializeField] public Texture2D FullBodyTexture;
	[SerializeField] public Texture2D FullBodyBumpMap;
	[SerializeField] public Texture2D PantTexture;
	
	[Header("Fonts")]
	[SerializeField] public Texture2D FontDiffuseMap;
	/// <summary>
	/// When AltFont is set, UniformLetterGenerator shows the front number print with AltFont and
	/// AltFontDiffuseMap; otherwise it hides that print.
	/// </summary>
	[SerializeField] public UIFont Font;
	[SerializeField] public Texture2D AltFontDiffuseMap;
	[SerializeField] public UIFont AltFont;

	[Header("Other")]
	[SerializeField] public Texture2D CapTexture;
	/// <summary>
	/// When true, UniformLetterGenerator hides the player name print for this uniform.
	/// </summary>
	[SerializeField] public bool NoLettering;

	[SerializeField] public float FontNameRadius;
	[SerializeField] public float FontAutoAdjustLongNames;
	[SerializeField] public float FontNameSize;
	[SerializeField] public float FontNumberSize;
	[SerializeField] public float FontNameSpacing;
	[SerializeField] public float FontNumberSpacing;
	[SerializeField] public Vector2 FontNameOffset;
	[SerializeField] public Vector2 FontNumberOffset;
	[SerializeField] public Vector2 FontNumberFrontLeftOffset;
	[SerializeField] public Vector2 FontNumberFrontRightOffset;
	[SerializeField] public Color Color0;
	[SerializeField] public Color Color1;
	[SerializeField] public Color Color2;
	[SerializeField] public int JerseyCut;
	[SerializeField] public bool NumTopLeft;
	[SerializeField] public bool NumTopRight;
	[SerializeField] public bool NumSleeveLeft;
	[SerializeField] public bool NumSleeveRight;
	[SerializeField] public bool NumLegLeft;
	[SerializeField] public bool NumLegRight;
	[SerializeField] public bool IsGlossy;

	[SerializeField] public Color HelmetBaseColor;
	[SerializeField] public Color HelmetFrontColor;
	[SerializeField] public Color HelmetBillColor;

	public static float DefaultFontNameRadius = 0.97f;
    private static float defaultFontAutoAdjustLongNames = 0.0f;
	/// <summary>
	/// This property and DefaultFontAutoAdjustLongNames1 read and write the same backing field, so
	/// setting either one changes both.
	/// </summary>
	public static float DefaultFontAutoAdjustLongNames { get { return defaultFontAutoAdjustLongNames; } set { defaultFontAutoAdjustLongNames = value; } }
	public static float DefaultFontAutoAdjustLongNames1 { get { return defaultFontAutoAdjustLongNames; } set { defaultFontAutoAdjustLongNames = value; } }
	public static float DefaultFontNameSize = 2f;
	public static float DefaultFontNumberSize = 1.05f;
	public static float DefaultFontNameSpacing = 0.09f;
	public static float DefaultFontNumberSpacing = 0.02f;
	
	[SerializeField] public int ForceSocks;
	[SerializeField] public bool Belt;
	
	public delegate void UniformLoadDelegate(TeamUniformAsset uniformAsset, object parameter);
	
	private struct LoadedBundle
	{
		public eTeam team;
		public AssetBundleCreateRequest bundleRequest;
		public int useCount;
		/// <summary>
		/// A new entry starts with useCount 1, counting its first user.
		/// </summary>
		public LoadedBundle(eTeam _team, AssetBundleCreateRequest _bundleRequest)
		{
			team = _team;
			bundleRequest = _bundleRequest;
			useCount = 1;
		}
	}
	/// <summary>
	/// Holds up to 39 bundles; every slot is null until assigned.
	/// </summary>
	private static AssetBundle[] loadedBundles = new AssetBundle[39];
}
