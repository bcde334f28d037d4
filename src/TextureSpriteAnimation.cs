using UnityEngine;

public class TextureSpriteAnimation : MonoBehaviour
{
    [SerializeField]
    float timer = 1f;
    UITexture uiTexture;

    [SerializeField]
    Texture[] textures;

    // Use this for initialization
    void Start ()
    {
        this.uiTexture = this.GetComponent<UITexture>();
    }

    // Update is called once per frame
    void Update ()
    {
        float val = Time.time / this.timer;
        // The frame advances once every timer seconds and wraps. For example, timer 0.5 with 4
        // textures at 3.2 s gives 6 % 4 = 2.
        int index = (int) val % this.textures.Length;

        this.uiTexture.mainTexture = this.textures[index];

    }
}
