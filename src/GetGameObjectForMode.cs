/*
 * Picks which of three scene objects to use for the current game mode, and sends play back to the
 * Master scene when it has been loaded without the screen manager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GetGameObjectForMode : MonoBehaviour
{
	[SerializeField]
    private GameObject m_authentic;
	[SerializeField]
    private GameObject m_arcade;
	[SerializeField]
    private GameObject m_headToHead;

    void Awake()
    {
        if (ScreenManager.Instance == null)
        {
            // With no ScreenManager instance, the Master scene is loaded instead.
            SceneManager.LoadScene("Master");
            return;
        }
    }
	
	public GameObject GameObjectForMode()
	{
		switch(GameMode.GetGameMode())
		{
		case eGameMode.Arcade:
		    return m_arcade;
        case eGameMode.HeadToHead:
		    return m_headToHead;
		// Tutorial, Onboarding and Unknown also fall through to the authentic object.
		default: // Authentic
			return m_authentic;
		}
	}
	
}
