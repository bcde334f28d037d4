/*
 * Keeps checking whether the network works by sending a UnityWebRequest to pingAddress, and keeps
 * the static NetworkAvailable flag and the OnNetworkAvailabilityChange event in step with the
 * results. Each PingTest run optionally waits, checks the device's reachability, sends one
 * request, and then starts the next probe itself. While offline the interval drops to 1 second; a
 * successful request restores the inspector value. Pausing the app stops the probes and resuming
 * starts one at once.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class NetworkVerifier : MonoBehaviour
{
    [SerializeField]
    bool enableLogging = false;

    [Header("Network Test Parameters")]
    [Tooltip("Address that will be pinged. Default (203.0.113.10) is HRD PROD")]
    [SerializeField]
    string pingAddress = "203.0.113.10";
    [Tooltip("Minimum time to wait between pings")]
    [SerializeField]
    float waitTimeBetweenPings = 2f;
    [Tooltip("Maximum ping time before treating ping as a dropped request")]
    [SerializeField]
    float timeoutLength = 4f;

    /// <summary>
    /// Static, so all instances share it. It starts true so the first failure raises the change
    /// event.
    /// </summary>
    static bool _netAvailable = true;

    /// <summary>
    /// Reports false if either the device says it is unreachable or the last probes failed.
    /// </summary>
    public static bool NetworkAvailable
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable && _netAvailable; }     // double check, yo
    }

    public event Action<bool> OnNetworkAvailabilityChange;

    float lastPingCheck = -100;

    void Awake()
    {
        // Keeps the inspector interval so InternetAvailable can restore it after the offline path
        // sets it to 1. A value passed to SetWaitTime is therefore replaced by this default after
        // the next successful probe.
        defaultWaitTime = waitTimeBetweenPings;
        StartCoroutine( PingTest( true ) );
    }

    float defaultWaitTime;
    UnityEngine.Ping ping;
	float pingStartTime;
    int failCount = 0;

    public void DisableTest()
    {
        StopAllCoroutines();
    }

    public void EnableTest()
    {
        StopAllCoroutines();
        StartCoroutine( PingTest(false) );
    }

    public void SetWaitTime( float newWaitTime )
    {
        waitTimeBetweenPings = newWaitTime;
    }

    void Log( string log )
    {
        if( enableLogging )
            Debug.Log( "[NetworkVerifier] " + log );
    }

    /// <summary>
    /// A device-reported lack of reachability goes offline at once, without counting a failure.
    /// Request errors retry immediately for the first three. On the fourth consecutive error
    /// (failCount 4) the network is declared unavailable, and failCount resets only on a success.
    /// </summary>
    IEnumerator PingTest(bool immediate = false)
    {
        if (!immediate)
        {
            yield return new WaitForSeconds(waitTimeBetweenPings);
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            InternetIsNotAvailable();
            yield break;
        }

        UnityWebRequest uwr = new UnityWebRequest(pingAddress);

        yield return uwr.SendWebRequest();

        if (uwr.isHttpError || uwr.isNetworkError)
            {
                failCount++;
                if (failCount > 3)
                {
                    InternetIsNotAvailable();
                }
                else
                {
                    StartCoroutine(PingTest(true));
                }
            }
            else 
                InternetAvailable();
    }

    void FireNetworkChangeEvent( bool networkActive )
    {
        if( OnNetworkAvailabilityChange != null )
            OnNetworkAvailabilityChange( networkActive );
    }

    void OnApplicationPause( bool isPaused )
    {
        if( isPaused )
            DisableTest();
        else
            StartCoroutine( PingTest( true ) );
    }

    void InternetIsNotAvailable()
    {
        Log( "No Internet :(" );
        // Fires only on the transition from available to unavailable, so repeated failures raise
        // no further events.
        if (_netAvailable) FireNetworkChangeEvent(false); // fire the event if this is the first check
        _netAvailable = false;
        waitTimeBetweenPings = 1;

        StopAllCoroutines();
        StartCoroutine( PingTest(false) );
    }

    void InternetAvailable()
    {
        Log( "Internet is available! ;)" );
        // Fires only when coming back from unavailable.
        if (!_netAvailable) FireNetworkChangeEvent(true); // fire the event if this is the first check
        failCount = 0;
        _netAvailable = true;
        waitTimeBetweenPings = defaultWaitTime;
        StopAllCoroutines();
        StartCoroutine( PingTest(false) );
    }
}
