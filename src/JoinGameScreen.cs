/*
 * Matchmaking screen. On show it fills the local player's card, puts the opponent card in its
 * looking state and asks MultiplayerManager for a new game. Once an opponent is known,
 * ShowGameInfo or ShowGameRelink fills the opponent card and starts a stadium loading display,
 * whose progress OnUpdate polls from the asset bundle download. ProceedToGame fades to black and
 * shows the loading screen, and the proceedingToGame flag carries that decision into
 * TransitionOutComplete, which hands off to the loading screen. The abort handler is subscribed
 * only between TransitionIn and TransitionOut.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JoinGameScreen : ScreenBase
{
	[SerializeField]
	private GameObject playerInfoPanel;
	
	[SerializeField]
	private MPGamePlayerInfoPanel localPlayerPanel;
	[SerializeField]
	private MPGamePlayerInfoPanel opponentPanel;
	
	[SerializeField]
	private GameObject cancelButton;
	
	[SerializeField]
	private StadiumPreviewPanel stadiumPreviewPanel;
	[SerializeField]
	private StadiumLoadingPanel stadiumLoadingPanel;

	/// <summary>
	/// Set by ProceedToGame and reset on each show; decides whether TransitionOutComplete hands off
	/// to the loading screen.
	/// </summary>
	private bool proceedingToGame = false;
	
	/// <summary>
	/// While true, OnUpdate polls the download named by stadiumBundleName; ShowGameInfo sets it and
	/// ProceedToGame clears it.
	/// </summary>
	private bool loadingStadium = false;
	private string stadiumBundleName;
	
    public override void OnAwake()
    {
        
    }
    
    protected override void OnShow()
    {
        PlayerModelOverlay.HidePreviewTexture();
        
        localPlayerPanel.SetLocalPlayerInfo();
        localPlayerPanel.ShowPlayerInfo();
        
        opponentPanel.ShowLookingPanel();
        
        NGUITools.SetActive(playerInfoPanel, true);

    	stadiumPreviewPanel.Hide();
    	stadiumLoadingPanel.Hide();
    	
    	NGUITools.SetActive(cancelButton, true);
    	
    	MultiplayerManager.Instance.RequestNewGame();
    	
    	// Reset on every show so that a proceed from an earlier visit does not trigger the
    	// loading-screen hand-off the next time this screen transitions out.
    	proceedingToGame = false;
    }
    
    public override void TransitionIn()
    {
        base.TransitionIn();
        
        // turn off the currency bar
      	CurrencyBar.Hide();
      	
        ScreenManager.HideScreenPersistent("BottomNav");
        
        // Paired with the unsubscribe in TransitionOut; without that pairing the handler would
        // keep firing after this screen leaves, and repeated visits would add duplicate handlers.
        MultiplayerManager.Instance.GameAbortEvent += OnGameAbort;
    }
    
    public override void TransitionInComplete()
    {
        base.TransitionInComplete();
        
    }
    
    public override void TransitionOut()
    {
        base.TransitionOut();
        
        MultiplayerManager.Instance.GameAbortEvent -= OnGameAbort;
    }

    public override void TransitionOutComplete()
    {
        base.TransitionOutComplete();
        
        if( proceedingToGame == true )
        {
        	// Started on ScreenManager.Instance rather than on this screen, so the coroutine keeps
        	// running even if this screen's object is deactivated after transitioning out.
        	ScreenManager.Instance.StartCoroutine( TriggerLoadingScreen() );
        }

    }
    
    private void OnGameAbort( HeadToHeadGame game )
    {
    	ModalPopup pop = PopupFactory.CreateModalPopup("There was an error loading the game. Returning to main menu", PopupButtons.OK );
    	// Whatever result the popup returns, it closes, the main menu is shown and the bottom nav
    	// buttons are refreshed.
    	pop.GetResult(delegate(PopupResult result)
    	{		
			pop.Close();
			ScreenManager.ShowScreen("MainMenu", false);
			BottomNav.RefreshAllButtons();
		});
    }
    
    private void HideAllPanels()
    {
    }
    
    public void BackToMainMenu()
    {
    	MultiplayerManager.Instance.AbortMultiplayer();
    }

    public void ShowGameInfo( HeadToHeadGame game )
    {
    	Debug.Log("--> ShowGameInfo");
    	
    	opponentPanel.SetPlayerInfo( game.GetOpponentPlayer() );
    	opponentPanel.ShowPlayerInfo();
    	
		NGUITools.SetActive(cancelButton, false);
		
    	loadingStadium = true;
    	// The bundle name is the stadium id zero-padded to four digits; for example, id 12 gives
    	// "stadium_0012". OnUpdate uses it to find the download.
    	stadiumBundleName = string.Format("stadium_{0}", game.stadium_id.ToString ("0000"));
    	
        stadiumPreviewPanel.SetTournamentData( game );
        
        stadiumLoadingPanel.Show();
        stadiumLoadingPanel.SetStadiumName( game.stadium_id);
        stadiumLoadingPanel.SetDownloadProgress(0.0f);
        
    	
    	Debug.Log(stadiumBundleName);
    	
    }
    
    
    public void ShowGameRelink( HeadToHeadGame game )
    {
		// A relinked game reuses the same display as a freshly matched one.
		ShowGameInfo( game );
    }
    
    public void HideLoadingPanel()
    {
    	stadiumLoadingPanel.Hide();
    }
    
    public void ProceedToGame()
    {
    	proceedingToGame = true;
    	loadingStadium = false;
    	
		StartCoroutine( ProceedToGameRoutine() );
    }
    
    
    private IEnumerator ProceedToGameRoutine()
    {
		FadeToBlack.FadeIn(0.5f, 0.1f, iTween.EaseType.easeInExpo, null, null);
  		// The screen switch waits 0.6 s, which equals 0.5 + 0.1 as passed to the fade.
  		yield return new WaitForSeconds(0.6f);
    	
    	ScreenManager.ShowScreen( "LoadingScreen", false );
    }
    
    private IEnumerator TriggerLoadingScreen()
    {
    	GameObject obj = null;
    	// Polls once per frame until a root-level object named LoadingScreen exists, because the
    	// ShowScreen call may not have created it yet.
    	do
    	{
    		obj = GameObject.Find("/LoadingScreen");
    		Debug.Log("looking for LoadingScreen");
    		yield return null;
    	}
    	while( obj == null );
    	
    	LoadingScreen loadingScreen = obj.GetComponent<LoadingScreen>();
    	// Tells the loading screen that this screen has finished transitioning out.
    	loadingScreen.PreviousTransOutComplete();
    }
    
    public void SetStadiumLoading( float perc )
    {
    	Debug.Log("--> SetStadiumLoading: " + perc );
    	stadiumLoadingPanel.SetDownloadProgress( perc );
    }
    
    public override void OnUpdate()
    {
    	if( loadingStadium == true)
    	{
    		if( !string.IsNullOrEmpty(stadiumBundleName) )
    		{
    			// When no download is found (null), the progress bar keeps its last value.
    			WWW www = AssetBundles.AssetBundleManager.GetDownloadByAssetName(stadiumBundleName);
    			
    			if( www != null )
    			{
    				SetStadiumLoading( www.progress );
    			}
    			
    		}		
    	}
    	
        base.OnUpdate();
    }
    
}
