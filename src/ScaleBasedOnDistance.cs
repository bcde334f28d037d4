/*
 * Rescales the main object each frame according to its distance from a secondary object. The scale
 * is first reset to a default. The first group whose inclusive DistanceMin to DistanceMax range
 * holds the distance then replaces it with that group's DefaultScale times a multiplier from
 * Utilities.Remap. If no group matches, the default remains.
 */
using UnityEngine;

[System.Serializable]
public class ScaleBasedOnDistanceGroup
{
    public Vector3 DefaultScale;
    public float DistanceMin;
    public float DistanceMax;
    public float DistanceMapMin;
    public float DistanceMapMax;
    public float ScaleMultiplerMin;
    public float ScaleMultiplerMax;
}

public class ScaleBasedOnDistance : MonoBehaviour {

    [SerializeField]
    private GameObject m_mainObj;
    /// <summary>
    /// Write-only, so the secondary object can be assigned at runtime.
    /// </summary>
    public GameObject SecondaryObj { set { m_secondaryObj = value; } }
    [SerializeField]
    private GameObject m_secondaryObj;
    [SerializeField]
    private Vector3 m_defaultScale;
    [SerializeField]
    private ScaleBasedOnDistanceGroup[] m_scaleGroup;

    float _distance;
    float _multiplier;

    ScaleBasedOnDistanceGroup scaleGroup;

    int i;
       
	// Update is called once per frame
	void Update () {
        // Without both objects, the scale is left as it was.
        if (m_mainObj == null || m_secondaryObj == null)
        {
            return;
        }
        m_mainObj.transform.localScale = m_defaultScale;

        _distance = Vector3.Distance(m_mainObj.transform.position, m_secondaryObj.transform.position);

        for (i = 0; i < m_scaleGroup.Length; i++)
        {
            scaleGroup = m_scaleGroup[i];

            if (_distance >= scaleGroup.DistanceMin &&_distance <= scaleGroup.DistanceMax)
            {
                _multiplier = Utilities.Remap(_distance, scaleGroup.DistanceMapMin, scaleGroup.DistanceMapMax, scaleGroup.ScaleMultiplerMin, scaleGroup.ScaleMultiplerMax);
                m_mainObj.transform.localScale = scaleGroup.DefaultScale * _multiplier;
                // Groups are checked in array order, so a distance on a shared boundary goes to
                // the earlier group.
                break;
            }
        }

        
	}
}
