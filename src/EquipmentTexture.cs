/*
 * Picks the texture for a piece of equipment by its type and id and shows a matching shadow
 * sprite. A type other than bat, glove or cleat leaves the texture slot unchanged.
 */
using UnityEngine;

public class EquipmentTexture : MonoBehaviour
{
    [Header("Textures")]
    [SerializeField] private UITexture itemTexture;
    [SerializeField] private UISprite shadow;    

    public void ShowItem(ObjectPersistence.IEquipment item, bool showShadow = true)
    {
        Texture tex = null;
        if (item.Type == ObjectPersistence.EquipmentStore.eEquipmentType.Bat)
        {
            tex = ContentManagementSystem.TextureLibrary.GetBatTexture(item.Id);
        }
        else if (item.Type == ObjectPersistence.EquipmentStore.eEquipmentType.Glove)
        {
            tex = ContentManagementSystem.TextureLibrary.GetGloveTexture(item.Id);
        }
        else if (item.Type == ObjectPersistence.EquipmentStore.eEquipmentType.Cleat)
        {
            tex = ContentManagementSystem.TextureLibrary.GetCleatTexture(item.Id);
        }

        // When no texture is found, the previously shown texture stays in place.
        if (tex != null)
        {
            itemTexture.mainTexture = tex;
        }

        // The sprite name comes from the enum name, for example type Bat gives "BatShadow".
        string shadowSpriteName = item.Type + "Shadow";
        shadow.spriteName = shadowSpriteName;
        // The shadow sprite name is set even when showShadow is false, which only hides it.
        NGUITools.SetActive(shadow.gameObject, showShadow);
    }
}
