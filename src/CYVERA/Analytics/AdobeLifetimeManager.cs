/*
 * Keeps one hidden object that survives scene loads, whose Unity callbacks start or pause Adobe
 * lifecycle collection as it is enabled, disabled, paused or resumed.
 */
using UnityEngine;

namespace CYVERA.Analytics
{
    /// <summary>
    /// Manage the Adobe life cycle for Lifetime value calculation
    /// </summary>
	public class AdobeLifetimeManager : MonoBehaviour
	{
        private static GameObject managerGO;

		public static void Create()
		{
			// Stops a second manager from being made, which would send lifecycle calls twice.
			if( managerGO != null )
				return ;
			
			managerGO = new GameObject("[AdobeLifetimeManager]");
			managerGO.AddComponent<AdobeLifetimeManager>();
			DontDestroyOnLoad(managerGO);
		}

		void Awake()
		{
			// Awake runs inside AddComponent, before OnEnable starts collection.
			com.adobe.mobile.ADBMobile.SetContext();
		}

		void OnEnable()
		{
			com.adobe.mobile.ADBMobile.CollectLifecycleData();
		}

		void OnDisable()
		{
			com.adobe.mobile.ADBMobile.PauseCollectingLifecycleData();
		}

		void OnApplicationPause(bool isPaused)
		{
			if (isPaused)
			{
				com.adobe.mobile.ADBMobile.PauseCollectingLifecycleData();
			}
			else
			{
				com.adobe.mobile.ADBMobile.CollectLifecycleData();
			}
		}
	}
}
