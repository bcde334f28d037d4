/*
 * Shows one arcade objective in a stadium's objective drawer. SetObjectiveData switches between
 * coin and buck reward visuals, fills the icon and title, and shows the skip button only when the
 * active user holds enough of the matching currency. SkipObjective charges the skip cost, saves,
 * then syncs online or queues the currency change offline. It asks ArcadeObjectivesManager for a
 * replacement objective, then fades the row out, rebinds it and fades it back in.
 */
using UnityEngine;
using DG.Tweening;

public class StadiumObjectiveRow : MonoBehaviour
{
    [Header("Reward")]
    [SerializeField]
    private GameObject buckIcon;

    [SerializeField]
    private GameObject coinIcon;

    [SerializeField]
    private UILabel buckAmountLabel;

    [SerializeField]
    private UILabel coinAmountLabel;

    [Header("Details")]
    [SerializeField]
    private UISprite objectiveIcon;

    [SerializeField]
    private UILabel objectiveTitle;

    [SerializeField]
    private GameObject skipButton;

    private ObjectPersistence.ObjectiveDataGroup m_objective;

    public void SetObjectiveData(ObjectPersistence.ObjectiveDataGroup objData)
    {
        m_objective = objData;

        // Any reward type other than Coins is shown as bucks; both labels get the amount, but only
        // the matching icon and label stay active.
        bool isCoin = (objData.RewardType) == Currency.Type.Coins;

        NGUITools.SetActive(buckIcon, !isCoin);
        NGUITools.SetActive(buckAmountLabel.gameObject, !isCoin);
        NGUITools.SetActive(coinIcon, isCoin);
        NGUITools.SetActive(coinAmountLabel.gameObject, isCoin);

        coinAmountLabel.text = objData.Reward.ToString();
        buckAmountLabel.text = objData.Reward.ToString();

        objectiveIcon.spriteName = ArcadeObjectivesManager.ParseSpriteName(objData.SpriteName);
        objectiveTitle.text = objData.DisplayDescription.ToUpper();
       
        // The reward type picks the balance: Coins for coin rewards and SeltaLor otherwise, e.g.
        // 100 coins against a SkipCost of 100 shows the button, while 99 hides it.
        int amount = (isCoin) ? DatabaseManager.ActiveUser.Coins : DatabaseManager.ActiveUser.SeltaLor;

        NGUITools.SetActive(skipButton, (amount >= objData.SkipCost));
    }

    public void OnSkipClick()
    {
    }

    private void SkipObjective()
    {
        Debug.Log("Skip: " + m_objective.DisplayDescription);

        int skipCost = m_objective.SkipCost;

        // Deducts from the currency named by SkipCostType; this method does not check the balance
        // itself.
        if (m_objective.SkipCostType == Currency.Type.Coins)
        {
            DatabaseManager.ActiveUser.Coins -= skipCost;
        }
        else
        {
            DatabaseManager.ActiveUser.SeltaLor -= skipCost;
        }

        // The deduction is saved locally first; online, the tracker handler is subscribed and the
        // tracker data pushed, while offline the currency transaction is queued with
        // OfflineTransactionManager.
        DatabaseManager.UserDb.SaveList();
        if (DerbyNetwork.Instance.HasInternetConnection())
        {
            DerbyNetwork.Instance.UpdateUserTrackerHandler += DerbyNetwork.Instance.HandleUpdateUserTracker;
            DerbyNetwork.Instance.UpdateUserTrackerData();
        }
        else
        {
            OfflineTransactionManager.Instance.AddCurrencyTransaction(m_objective.SkipCostType, skipCost);
        }

        var skipObjectiveResult = ArcadeObjectivesManager.SkipObjective
        (
            m_objective.ID,
            m_objective.Difficulty,
            m_objective.Stadium
        );

        UIWidget widget = GetComponent<UIWidget>();
        // Alpha goes to 0 over 0.5s, the callback rebinds the row to the replacement objective
        // while it is invisible, then alpha returns to 1 over 0.5s, about 1s in total.
        Sequence seq = DOTween.Sequence();
        seq.Append
        (
            DOTween.To
            (
                getter: () => widget.alpha,
                setter: (x) => widget.alpha = x,
                endValue: 0,
                duration: 0.5f
            )
        );
        seq.AppendCallback(() => { SetObjectiveData(skipObjectiveResult); });
        seq.Append
        ( 
            DOTween.To
            (
                getter: () => widget.alpha,
                setter: (x) => widget.alpha = x,
                endValue: 1,
                duration: 0.5f
            )
        );
        seq.Play();
    }
}
