/*
 * Slides an objective banner into view, fills it with one objective's progress, title,
 * description, checkmark and badge, sweeps a lens flare across it, then slides it back out.
 * ShowObjective sets every widget first and then yields to AnimationSequence, which polls its
 * DOTween sequence each frame, so a coroutine caller resumes only after the banner has left.
 * SetHidden snaps the banner to the position where the sequence ends.
 */
using DG.Tweening;
using UnityEngine;

public class HudObjectiveNotification : MonoBehaviour
{
    [SerializeField] private UIWidget lensFlare;
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel descriptionLabel;

    [SerializeField] private UIProgressBar progressBar;
    [SerializeField] private UILabel progressLabel;
    [SerializeField] private ObjectiveBadge badge;
    [SerializeField] private GameObject checkmark;
    [SerializeField] private float displayTime = 1f;
    [SerializeField] private bool isBottomPanel;
    private int Height => GetComponent<UIWidget>().height;

    private ObjectPersistence.UserObjectiveProgress m_objective;

    /// <summary>
    /// Bottom panels rest at y = Height and hide 10 units below zero, while top panels rest at 0
    /// and hide at Height + 10; for example, Height 80 gives 80/-10 or 0/90.
    /// </summary>
    private Vector3 DisplayedPosition
    {
        get
        {
            var position = Vector3.zero;
            position.y = isBottomPanel ? Height : 0f;

            return position;
        }
    }

    private Vector3 HiddenPosition
    {
        get
        {
            var position = Vector3.zero;
            position.y = isBottomPanel ? -10f : Height + 10f;
            return position;
        }
    }

    public void SetHidden()
    {
        transform.localPosition = HiddenPosition;
        lensFlare.alpha = 0f;
    }

    public System.Collections.IEnumerator ShowObjective(ObjectPersistence.UserObjectiveProgress objective)
    {
        m_objective = objective;

        progressBar.value = m_objective.PercentComplete();
        progressLabel.text = $"{m_objective.progress}/{m_objective.objective.goal}";

        NGUITools.SetActive(checkmark, objective.complete);
        titleLabel.text = m_objective.objective.title;
        descriptionLabel.text = m_objective.objective.description;

        badge.SetBadgeIcon(m_objective.objective.category);

        yield return AnimationSequence();
    }

    System.Collections.IEnumerator AnimationSequence()
    {
        var seq = DOTween.Sequence();
        seq.Append(transform.DOLocalMoveY(DisplayedPosition.y, 0.25f).SetEase(Ease.InSine));
        seq.Append(lensFlare.transform.DOLocalMoveX(25f, 1f).SetRelative());
        seq.AppendInterval(displayTime);
        seq.Append(transform.DOLocalMoveY(HiddenPosition.y, 0.25f).SetEase(Ease.OutSine));
        // This zero-length relative move puts the flare back 25 units, so the next showing starts
        // from the same x.
        seq.Append(lensFlare.transform.DOLocalMoveX(-25f, 0f).SetRelative());
        // Inserts use absolute times: the flare fades in over 0.25–0.5 s once the banner has
        // arrived, and fades out over 1–1.25 s as its 25-unit slide ends.
        seq.Insert(0.25f, DOTween.To(() => lensFlare.alpha, (alpha) => lensFlare.alpha = alpha, 1f, 0.25f));
        seq.Insert(1f, DOTween.To(() => lensFlare.alpha, (alpha) => lensFlare.alpha = alpha, 0f, 0.25f));
        while (seq.IsPlaying())
        {
            yield return null;
        }
    }
}
