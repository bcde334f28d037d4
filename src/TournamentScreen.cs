/*
 * Screen for a single tournament button. Showing it resets the button and asks
 * TournamentDataManager for data, which is handed to the button's SetTournamentData. Entering sets
 * head-to-head multiplayer mode and opens multiplayer select. Collecting asks to collect the last
 * tournament and opens card packs on success.
 */
using System.Linq;
using CYVERA.Network;
using ObjectPersistence;
using UnityEngine;

public class TournamentScreen : ScreenBase
{
	private static TournamentScreen instance;

	public static TournamentScreen Instance { get { return instance; } }

	[SerializeField] private TournamentButton tournamentButton;

	public override void OnAwake()
	{
		instance = this;
		tournamentButton.OnTourneyEnterClick += OnEnterClick;
		tournamentButton.OnCollectClick += OnCollectClick;
	}

	protected override void OnShow()
	{
		tournamentButton.SetDefaultState();
		TournamentDataManager.Instance.GetTournamentData(tournamentButton.SetTournamentData, true);
	}

	private void OnEnterClick()
	{
		GameMode.SetGameMode(eGameMode.HeadToHead);
		GameMode.SetPlayMode(ePlayMode.MultiPlayer);
		PregameUI.GoToMultiPlayerSelect();
	}

	private void OnCollectClick(TournamentReward reward)
	{
		TournamentDataManager.Instance.TryCollectLastTournament(response =>
		{
			if (response.Status == ResponseStatus.OK && reward != null)
			{
				string pack = CardPackManager.Instance.GetTournamentPackReward(reward).SerializedName;
				// Opens reward.Count copies of the same pack name, so a Count of 3 gives three
				// entries; OnShow is passed to the popup as its callback.
				PopupFactory.OpenCardPacks(Enumerable.Repeat(pack, reward.Count).ToList(), OnShow);
			}
			else
			{
				OnShow();
			}
		});
	}
}
