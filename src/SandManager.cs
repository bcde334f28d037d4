using UnityEngine;


// Script drives uniform values on material to create wetness (darkness) effect

[ExecuteInEditMode]
public class SandManager : MonoBehaviour 
{
	public Material[] Materials;

    // Public variables
    [Range(0, 1f)] public float GameTime;
    [Range(0, 1f)] public float Wetness;
    [Range(0, 1f)] public float WetnessSharpenEdges;
    [Range(0, 1f)] public float _wetContrast = 0.7f;
    [Range(0, 1f)] public float _wetSaturation = 0.85f;
    /// <summary>
    /// Depth only has a visible effect when the RELIEF keyword is enabled through UsePrallax.
    /// </summary>
    [Range(0, 0.01f)] public float Depth = 0.004f;
   
    public bool UsePrallax = false;         // toggle for prallax material to go with depth uniform
    public bool ShowScreenControls = false;

    // Use this for initialization
    void Start () 
	{
	
	}


    /// <summary>
    /// The RELIEF keyword is switched on each material to match UsePrallax, every frame, so
    /// toggling takes effect at once.
    /// </summary>
    void ToggleKeyword(int i)
    {
        if (UsePrallax)
        {
            Materials[i].EnableKeyword("RELIEF");
        }
        else
        {
            Materials[i].DisableKeyword("RELIEF");
        }
    }
	
	// Update is called once per frame
	void Update () 
	{
		
		// With ExecuteInEditMode, this also pushes values while editing, so inspector changes show
		// without entering play mode.
		if (Materials.Length > 0)
        {
            // Set the uniform value for Unity shader
            for (int i = 0; i < Materials.Length; i++)
            {
	    		Materials[i].SetFloat("_GameTime", GameTime);            // System day time
	    		Materials[i].SetFloat("_Wetness", Wetness);              // Amount of wetness (darkness)
	    		Materials[i].SetFloat("_WetnessSharpenEdges", WetnessSharpenEdges);
	    		Materials[i].SetFloat("_wetContrast", _wetContrast);
	    		Materials[i].SetFloat("_wetSaturation", _wetSaturation);
	    		Materials[i].SetFloat("_Depth", Depth);
               
                ToggleKeyword(i);
            }
        }

    }

    void OnGUI()
    {
        if(ShowScreenControls == true)
        {

            // The slider starts at x 150 to clear the label at x 25; both fit inside the 250-wide
            // box.
            float ScreenPosX = 150f;

            // Slider to change the material value live in teh game
            GUI.Box(new Rect(15, 15, 250, 40), "");

            GUI.Label(new Rect(25, 25, 100, 20), "GameTime = " + GameTime.ToString("0.0"));
            // The slider range matches GameTime's 0–1 Range.
            GameTime = GUI.HorizontalSlider(new Rect(ScreenPosX, 30, 100, 20), GameTime, 0f, 1f);
        }
    }
}
