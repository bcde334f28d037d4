/*
 * A serializable record of one equipment reward (kind, reward id and level) that round-trips
 * through Unity's JsonUtility text.
 */
using System; using System.IO;using System.Collections;
using ObjectPersistence;

[Serializable]
public class H2HEquipment
{
    public enum eType { Player, Bat, Glove, Cleat, Boost };
    
    public H2HEquipment.eType equipmentType;
    public int id; // equipment type reward_id
    public int level;
    
    public H2HEquipment(eType type, int id, int level)
    {
        equipmentType = type;
        this.id = id;
        this.level = level;
    }
    
    public string ToJson()
    {
        return UnityEngine.JsonUtility.ToJson(this);
    }
    
    /// <summary>
    /// Rebuilds an instance from text in the shape ToJson produces; JsonUtility fills only the
    /// public fields.
    /// </summary>
    public static H2HEquipment CreateFromJsonString(string s)
    {
        return UnityEngine.JsonUtility.FromJson<H2HEquipment>(s);
    }
    
}
