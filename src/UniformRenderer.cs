/*
 * Renders preview images of uniforms with a camera and a model and saves them as PNG files under
 * the persistent data path. Static entry points forward to the instance set in Awake. A player's
 * uniforms are rendered by a coroutine, one per frame. Each uniform's TeamUniformAsset is applied
 * to the model's UniformComponent, the camera is captured to PNG bytes, and the bytes are written
 * under a name built by UniformPreviewFileName.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObjectPersistence;

public class UniformRenderer : MonoBehaviour
{
    [SerializeField]
    private Camera camera;

    [SerializeField]
    private GameObject model;

    private static UniformRenderer instance;

    public int numShots = 5;

    private void Awake()
    {
        // The static methods reach the component through this field, so they work only after Awake
        // has run.
        instance = this;
    }

    public static void RenderUniformsForPlayer(ObjectPersistence.Player player)
    {
        instance.RenderAllUniformsForPlayer(player);        
    }

    public static void RenderUniform(UniformData uniform)
    {
        instance.RenderSingleUniform(uniform);
    }

    public void RenderAllUniformsForPlayer(ObjectPersistence.Player player)
    {
        List<UniformData> players = UniformDataManager.Instance.GetAvailableUniformsForPlayer(player);
        StartCoroutine(RenderUniforms(players));        
    }

    private void RenderSingleUniform(UniformData uniform)
    {
        try
        {
            TeamUniformAsset uniformAsset = ContentManagementSystem.TextureLibrary.GetUniformAsset(uniform);

            model.GetComponent<UniformComponent>().UpdateJersey(uniformAsset);

            byte[] imgBytes = CaptureImageBytes();

            SaveImage(imgBytes, UniformPreviewFileName(uniform));
        }
        catch
        {
            
        }

    }
    
    private IEnumerator RenderUniforms(List<UniformData> uniforms)
    {
        foreach (UniformData uniform in uniforms)
        {
            // Errors are swallowed so one failing uniform does not stop the rest; the yield sits
            // outside the try because C# forbids yield return inside a try block that has a catch.
            try
            {
                TeamUniformAsset uniformAsset = ContentManagementSystem.TextureLibrary.GetUniformAsset(uniform);

                model.GetComponent<UniformComponent>().UpdateJersey(uniformAsset);

                byte[] imgBytes = CaptureImageBytes();

                SaveImage(imgBytes, UniformPreviewFileName(uniform));
            }
            catch
            {

            }

            // Waiting a frame here renders one uniform per frame.
            yield return null;
        }
    }

    /// <summary>
    /// Team uniforms are named ShortName_name, IsASGUniform ones year_name, and all others just
    /// name; a team with ShortName ABC and a uniform named Home gives ABC_Home.
    /// </summary>
    public static string UniformPreviewFileName(UniformData uniform)
    {
        string result = string.Empty;

        if (uniform.IsTeamUniform)
        {
            Team playerTeam = DatabaseManager.PlayerDb.TeamStore.GetTeamById(uniform.teamId);
            result = string.Format("{0}_{1}", playerTeam.ShortName, uniform.name);
        }
        else if (uniform.IsASGUniform)
        {
            result = string.Format("{0}_{1}", uniform.year, uniform.name);
        }
        else
        {
            result = uniform.name;
        }

        return result;
    }

    private void SaveImage(byte[] bytes, string imageName)
    {
        string directory = Application.persistentDataPath + "/UniformRenders";

        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        // An existing file with the same name is overwritten.
        string fileName = string.Format("{0}/{1}.png", directory, imageName);
        File.WriteAllBytes(fileName, bytes);
       
    }

    private bool UniformRenderExists()
    {
        return false;
    }

    public void TakeRender()
    {
        Debug.Log("Take render");
        Player player = DatabaseManager.PlayerDb.GetPlayer(DatabaseManager.ActiveUser.PlayerUsed);

        CamCapture();
        // The snapshot is taken before the coroutine swaps uniforms onto the model; StartCoroutine
        // runs the first uniform immediately, up to its first yield.
        RenderAllUniformsForPlayer(player);
    }

    private void CamCapture()
    {
        byte[] bytes = CaptureImageBytes();
        File.WriteAllBytes(Application.persistentDataPath + "/capture_" + System.DateTime.UtcNow.Ticks.ToString() + ".png", bytes);
    }

    private byte[] CaptureImageBytes()
    {
        Camera cam = camera;
        // The previously active render texture is restored after reading, so other rendering is
        // left as it was.
        RenderTexture saveActive = RenderTexture.active;
        RenderTexture.active = cam.targetTexture;

        cam.Render();

        // ReadPixels copies from RenderTexture.active, which is why the target was made active
        // before Render.
        Texture2D image = new Texture2D(cam.targetTexture.width, cam.targetTexture.height);
        image.ReadPixels(new Rect(0, 0, cam.targetTexture.width, cam.targetTexture.height), 0, 0);
        image.Apply();

        RenderTexture.active = saveActive;

        // Only the encoded bytes are kept, so the texture is destroyed immediately afterwards.
        byte[] bytes = image.EncodeToPNG();

        // delete the image
        DestroyImmediate(image);

        return bytes;
    }
}
