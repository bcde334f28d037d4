/*
 * Turns on the left or right spot light according to isLeft and turns the other off, skipping any
 * light that is unassigned.
 */
using UnityEngine;

public class PlayerSpotLightManager : MonoBehaviour
{
    [SerializeField]
    GameObject m_lightLeft;

    [SerializeField]
    GameObject m_lightRight;

    public void SetLight(bool isLeft)
    {
        if(m_lightLeft != null)
            m_lightLeft.SetActive(isLeft);
        if(m_lightRight != null)
            m_lightRight.SetActive(!isLeft);
    }
}
