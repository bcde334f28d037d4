/*
 * Keeps one static, process-wide cache of textures keyed by name, which every instance and every
 * static lookup shares. Awake fills it from the serialized asset groups, and later calls add pack
 * images and other saved textures. The getters turn ids, team codes and years into key strings and
 * return null on a miss. Shaders are looked up by type from the inspector list published in Awake,
 * and uniform assets come from a lowercase-keyed dictionary or from Resources. Previews and
 * downloadable images are read from PNG files on disk, rendered or downloaded when the file is
 * missing, and written back to disk for the next request.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using System.Linq;


namespace ContentManagementSystem
{
    /// <summary>
    /// Serializable so Unity can show a list of these in the inspector, each entry pairing a shader
    /// type with the shader to hand out for it.
    /// </summary>
    [Serializable]
    public class ShaderReference
    {
        public enum ShaderRefType
        {
            FieldDirtBlend,
            GrassBlend,
            FieldDirtWarningTrack,
            LegacySkin
        }

        public ShaderRefType shaderRefType;
        public Shader shader;
    }

    public class TextureLibrary : MonoBehaviour
    {
        private static List<ShaderReference> _shaderReferences;
        public TextureAssetGroup[] textureAssetGroups;
        public List<ShaderReference> shaderReferences;

        /// <summary>
        /// Scans the list in order and returns the first shader whose type matches, or null if none
        /// does. It reads the static list that Awake publishes, so Awake must have run first.
        /// </summary>
        public static Shader GetShaderReference(ShaderReference.ShaderRefType shaderRefType)
        {
            foreach (ShaderReference reference in _shaderReferences)
            {
                if (reference.shaderRefType == shaderRefType)
                {
                    return reference.shader;
                }
            }
            return null;
        }

        /// <summary>
        /// Each group texture is registered under its asset name with the extension removed. When
        /// two textures share a name, the one seen later replaces the earlier. The shader list is
        /// stored in a static field, so the last instance to run Awake decides which shaders the
        /// static lookup returns.
        /// </summary>
        void Awake()
        {
            if (_dict == null) _dict = new Dictionary<string, Texture>();

            foreach (TextureAssetGroup group in textureAssetGroups)
            {
                foreach (Texture tex in group.textures)
                {
                    SaveTextureToDictionary(tex.name, tex);
                }
            }
            _shaderReferences = shaderReferences;
        }

        /// <summary>
        /// Keys drop everything from the first dot onward, so "bat_3.png" is stored as "bat_3" and
        /// "a.b.png" as "a". Saving under an existing key replaces that texture.
        /// </summary>
        public static void SaveTextureToDictionary(string assetName, Texture previewTexture)
        {
            if (_dict == null) _dict = new Dictionary<string, Texture>();

            // remove the file ext (if any)
            assetName = assetName.Split('.')[0];

            if (!_dict.ContainsKey(assetName))
            {
                _dict.Add(assetName, previewTexture);
            }
            else
            {
                _dict[assetName] = previewTexture;
            }
        }

        private static Dictionary<string, TeamUniformAsset> _uniforms = new Dictionary<string, TeamUniformAsset>();
        /// <summary>
        /// Names are lowercased before storing, so GetUniformAsset(UniformData) must lowercase the
        /// uniform name to find the entry. A later save replaces an earlier one.
        /// </summary>
        public static void SaveUniformAsset(string assetName, TeamUniformAsset asset)
        {
            if (_uniforms == null) _uniforms = new Dictionary<string, TeamUniformAsset>();

            assetName = assetName.ToLower();
            if (!_uniforms.ContainsKey(assetName))
            {
                _uniforms.Add(assetName, asset);
            }
            else
            {
                _uniforms[assetName] = asset;
            }
        }

        private static Texture GetTextureFromDictionary(string textureName)
        {
            if (_dict.ContainsKey(textureName))
            {
                return _dict[textureName];
            }
            else
            {
                return null;
            }
        }

        private static Dictionary<string, Texture> _dict = new Dictionary<string, Texture>();
        
        private static string[] localSearchDirectories =
        {
            "Assets/UI/Textures/PlayerCardImages",
            "Assets/UI/Textures/EquipmentCardImages",
            "Assets/UI/Textures/Derby18",
            "Assets/UI/Textures",
            "Assets/Player/Uniforms",
            "Assets/Interstitials"
        };

        public static Texture GetPlayerCardTexture(string textureName)
        {
            return GetTextureFromDictionary(textureName);
        }

        /// <summary>
        /// The id is zero-padded to four digits, so player 7 with alternate team 12 becomes
        /// "player_0007_12". On a miss this falls back to the GenericPlayer texture from Resources
        /// instead of returning null.
        /// </summary>
        public static Texture GetPlayerCardTexture(int player_id, int altTeamId)
        {
            // format the player texture
            string textureName = string.Format("player_{0}_{1}", player_id.ToString("0000"), altTeamId);
            Texture texture = GetTextureFromDictionary(textureName);
            if (texture != null)
            {
                return texture;
            }
            else
            {
                return Resources.Load("Defaults/GenericPlayer") as Texture;
            }
        }

        /// <summary>
        /// Same padding without the team suffix: id 42 gives "player_0042", and 12345 stays
        /// "player_12345". There is no fallback, so a miss returns null.
        /// </summary>
        public static Texture GetPlayerCardTexture(int id)
        {
            var textureName = string.Format("player_{0}", id.ToString("0000"));
            return GetTextureFromDictionary(textureName);
        }

        public static Texture GetBatTexture(int id)
        {
            // The id is not padded, so 3 gives "bat_3".
            string textureName = string.Format("bat_{0}", id.ToString());
            return GetTextureFromDictionary(textureName);
        }

        public static Texture GetGloveTexture(int id)
        {
            // Negative ids are clamped to 0, so -3 looks up "glove_0".
            if (id < 0) id = 0;
            string textureName = string.Format("glove_{0}", id.ToString());
            return GetTextureFromDictionary(textureName);
        }
        public static Texture GetCleatTexture(int id)
        {
            // Same clamp as gloves: any negative id maps to "cleat_0".
            if (id < 0) id = 0;
            string textureName = string.Format("cleat_{0}", id.ToString());
            return GetTextureFromDictionary(textureName);
        }

        // equipment texture
        public static Texture GetEquipmentTexture(ObjectPersistence.IEquipment equipment)
        {
            return GetEquipmentTexture(equipment.Type, equipment.Id);
        }
        /// <summary>
        /// Only Cleat and Glove are tested. Every other type value goes to the bat lookup.
        /// </summary>
        public static Texture GetEquipmentTexture(ObjectPersistence.EquipmentStore.eEquipmentType type, int id)
        {
            if (type == ObjectPersistence.EquipmentStore.eEquipmentType.Cleat)
            {
                return GetCleatTexture(id);
            }
            else if (type == ObjectPersistence.EquipmentStore.eEquipmentType.Glove)
            {
                return GetGloveTexture(id);
            }
            else // type == ObjectPersistence.EquipmentStore.eEquipmentType.Bat
            {
                return GetBatTexture(id);
            }
        }

        public static Texture GetUniformPreviewRender(ObjectPersistence.UniformData uniform)
        {
            // The preview PNG is cached under persistentDataPath/UniformRenders, named by
            // UniformRenderer for this uniform.
            string fileName = UniformRenderer.UniformPreviewFileName(uniform);
            string dir = Application.persistentDataPath + "/UniformRenders";
            string filePath = String.Format("{0}/{1}.png", dir, fileName);
            byte[] byteTexture = null;
            if (File.Exists(filePath))
            {
                byteTexture = File.ReadAllBytes(filePath);
            }

            // If no render has been saved yet, render the uniform now.
            if (byteTexture == null || byteTexture.Length == 0)
            {
                // The second read expects RenderUniform to have written the PNG at this exact path
                // by the time it returns. File.ReadAllBytes throws if the file is still absent.
                UniformRenderer.RenderUniform(uniform);
                byteTexture = File.ReadAllBytes(filePath);
            }

            // The 2x2 size is only a placeholder, because LoadImage resizes the texture to the
            // decoded image.
            Texture2D previewTexture = new Texture2D(2, 2);
            previewTexture.LoadImage(byteTexture);
            return previewTexture;
        }

        public static Texture GetTeamJerseyTexture(string teamShortCode, string style)
        {
            // Lowercased as a whole, so team "ABC" with style "Home" looks up
            // "abc_home_jersey_albedo".
            string textureName = string.Format("{0}_{1}_jersey_albedo", teamShortCode, style).ToLower();
            return GetTextureFromDictionary(textureName);
        }

        public static Texture GetTeamPantsTexture(string teamShortCode, string style)
        {
            string textureName = string.Format("{0}_{1}_pants_albedo", teamShortCode, style).ToLower();
            return GetTextureFromDictionary(textureName);
        }

        public static Texture GetASGJerseyTexture(int year, ObjectPersistence.Team.eLeague league)
        {
            // National league maps to "NL" and every other league to "AL", then the key is
            // lowercased. For example, 2019 National becomes "2019_jersey_nl".
            string textureName = string.Format("{0}_jersey_{1}", year, league == ObjectPersistence.Team.eLeague.National ? "NL" : "AL").ToLower();
            return GetTextureFromDictionary(textureName);
        }

        public static Texture GetASGPantsTexture(int year, ObjectPersistence.Team.eLeague league)
        {
            string textureName = string.Format("{0}_pants_{1}", year, league == ObjectPersistence.Team.eLeague.National ? "NL" : "AL").ToLower();
            return GetTextureFromDictionary(textureName);
        }

        public static Texture GetTexture(string textureName)
        {
            return GetTextureFromDictionary(textureName);
        }

        public static Texture GetPackTexture(string packTextureName)
        {
            // A cache hit returns right away. Otherwise the PNG is read from
            // StreamingAssets/PackImages and cached once it loads.
            if (_dict.ContainsKey(packTextureName))
            {
                return _dict[packTextureName];
            }
            else
            {
                Texture2D previewTexture = null;
                try
                {
                    var dir = Path.Combine(Application.streamingAssetsPath, "PackImages");
                    var filePath = Path.Combine(dir, string.Format("{0}.png", packTextureName));
                    if (File.Exists(filePath))
                    {
                        var byteTexture = File.ReadAllBytes(filePath);
                        previewTexture = new Texture2D(2, 2);
                        previewTexture.LoadImage(byteTexture);
                    }
                }
                catch
                {
                    Debug.LogError("There was an error loading the file " + packTextureName);
                }

                if (previewTexture != null)
                {
                    // Only successful loads are cached, so a missing pack image is checked on disk
                    // again at every request.
                    SaveTextureToDictionary(packTextureName, previewTexture);
                }
                return previewTexture;
            }
        }

        // uniform textures
        public static Texture GetJersey(string teamCode, string style)
        {
            // The team code fills both the folder and the file prefix, and the case is kept as
            // given, for example "Uniforms/Textures/ABC/ABC_Home_Jersey_Albedo" under a Resources
            // folder.
            string path = string.Format(@"Uniforms/Textures/{0}/{0}_{1}_Jersey_Albedo", teamCode, style);
            Debug.Log("LOAD: " + path);
            return Resources.Load(path) as Texture;
        }

        public static Texture GetPants(string teamCode, string style)
        {
            string path = string.Format(@"Uniforms/Textures/{0}/{0}_{1}_Pants_Albedo", teamCode, style);
            Debug.Log("LOAD: " + path);
            return Resources.Load(path) as Texture;
        }

        // uniform assets
        public static TeamUniformAsset GetUniformAsset(string teamCode, string style)
        {
            // team uniform assets
            string path = string.Format(@"Uniforms/UniformAssets/{0}/{0}_{1}", teamCode, style);

            Debug.Log("LOAD: " + path);
            return Resources.Load(path) as TeamUniformAsset;
        }

        public static TeamUniformAsset GetUniformAsset(ObjectPersistence.UniformData uniformConfigData)
        {
            // A special-event uniform is served from the dictionary filled by SaveUniformAsset
            // when its lowercased name is present. If it is absent, the method falls through to
            // the Resources paths below.
            if (uniformConfigData.IsSpecialEvent)
            {
                if (_uniforms.ContainsKey(uniformConfigData.name.ToLower()))
                {
                    return _uniforms[uniformConfigData.name.ToLower()];
                }
            }

            // If the uniform is neither all-star nor team, no path is built here and the load uses
            // this initial value.
            string path = string.Empty;
            if (uniformConfigData.IsASGUniform)
            {
                // All-star paths use the uniform name as the folder and "year_name" as the file,
                // for example "Uniforms/UniformAssets/X/2019_X".
                path = string.Format(@"Uniforms/UniformAssets/{0}/{1}_{0}", uniformConfigData.name, uniformConfigData.year);
            }
            else if (uniformConfigData.IsTeamUniform)
            {
                // Team uniforms resolve the team's short name from the database, which then serves
                // as both the folder and the file prefix.
                var team = DatabaseManager.PlayerDb.TeamStore.GetTeamById(uniformConfigData.teamId);
                path = string.Format(@"Uniforms/UniformAssets/{0}/{0}_{1}", team.ShortName, uniformConfigData.name);
            }

            // team uniform assets
            return Resources.Load(path) as TeamUniformAsset;
        }

        private static readonly string BASE_URL = "http://images.example/public/images/hrd/";

        /// <summary>
        /// Starts the load coroutine through CoroutineUtil. The callback receives the texture, or
        /// null if the download fails.
        /// </summary>
        public static void GetDownloadableTexture(string path, Action<Texture2D> onLoaded = null)
        {
            CoroutineUtil.RunRoutine(LoadImage(path, onLoaded));
        }

        static IEnumerator LoadImage(string imagePath, Action<Texture2D> onLoaded)
        {
            // check if the file exists first
            var localPath = Path.Combine(GetLocalImagePath(), imagePath);
            Texture2D tex = null;

            if (File.Exists(localPath))
            {
                byte[] bytes = null;
                bytes = File.ReadAllBytes(localPath);
                tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
            }
            else
            {
                var imageUrl = Path.Combine(GetDownloadBaseUrl(), imagePath);
                UnityWebRequest webRequest = UnityWebRequestTexture.GetTexture(imageUrl);

                yield return webRequest.SendWebRequest();

                // On a network or HTTP error only a log line is written. tex stays null, and that
                // null reaches the callback.
                if (webRequest.isNetworkError || webRequest.isHttpError)
                {
                    Debug.Log("Download Error: " + webRequest.error);
                }
                else
                {
                    tex = DownloadHandlerTexture.GetContent(webRequest);

                    try
                    {
                        // The texture is re-encoded as PNG and cached locally, so the next request
                        // for the same path reads it from disk. A save failure is logged and still
                        // returns the texture.
                        SaveImage(tex.EncodeToPNG(), imagePath);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Error saving file. " + e.Message);
                    }

                }
            }
            // The callback runs on every path: the local hit, the download error and the download
            // success.
            onLoaded?.Invoke(tex);
        }

        private static string GetLocalImagePath()
        {
            return Path.Combine(Application.persistentDataPath, "_downloadedImages");
        }

        static string GetDownloadBaseUrl()
        {
            string baseUrl = "http://" + Path.Combine(DerbyNetwork.Instance.Server.ServerName, "public/images/hrd");
            return baseUrl;
        }

        private static void SaveImage( byte[] bytes, string imagePath)
        {
            // Each path segment before the one containing ".png" becomes a nested folder, created
            // only if missing. For example, "cards/2020/a.png" creates _downloadedImages/cards,
            // then _downloadedImages/cards/2020, and stops at "a.png".
            var elements = imagePath.Split('/');
            var dir = GetLocalImagePath();
            var file = string.Empty;
            foreach (var element in elements)
            {
                if (element.Contains(".png"))
                {
                    break;
                }
                dir = Path.Combine(dir, element);
                if (Directory.Exists(dir) == false)
                {
                    Directory.CreateDirectory(dir);
                }
            }
            
            // The file is written to the full relative path under the cache root, which the loop
            // above has already created.
            var filePath = Path.Combine(GetLocalImagePath(), imagePath);
            File.WriteAllBytes(filePath, bytes);
        }
    }
}
