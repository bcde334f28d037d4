/*
 * Shows one tournament standings row whose labels, avatar and grade chip are public fields
 * assigned in the inspector. HighlightRow toggles the row's highlight object. SetMultiplayerGrade
 * turns a multiplayer rating into a letter grade and chip color in 100-point bands.
 */
using CYVERA.Network;
using UnityEngine;
using DG.Tweening;

public class TournamentPlayerRow : MonoBehaviour
{
    public UILabel PlayerPlaceLabel;
    public UILabel PlayerNameLabel;
    public UILabel TotalDistanceLabel;
    public UILabel GamesPlayedLabel;
    public UILabel TotalHomeRunsLabel;
    public UILabel AverageDistanceLabel;
    public UISprite PlayerAvatar;
    public UISprite GradeChip;
    public UILabel GradeChipLabel;

    public static readonly string PlaceholderIconName = "NoImageAvailable1";

    public GameObject blueHighlight;

    public bool isUser;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Shows or hides the highlight object; no other state changes.
    /// </summary>
    public void HighlightRow(bool activateHighlight)
    {
        blueHighlight.SetActive(activateHighlight);
        if (activateHighlight)
        {
        }
    }

    public void SetMultiplayerGrade(int multiplayerRating)
    {
        // The chip is always shown and starts as F in the D-or-F color, so any rating below 1100,
        // including a negative one, keeps that grade.
        GradeChip.gameObject.SetActive(true);

        GradeChipLabel.text = "F";
        GradeChip.color = MPScorecardItem.ratingChipColorDorF;

        // Bands are tested from the top down and the first match wins. 2200 and up is A+, and each
        // 100 points lower drops one step, down to D- at 1100. Example: 1850 fails the 1900 test
        // but passes 1800, giving B in the B color.
        if (multiplayerRating >= 2200)
        {
            GradeChipLabel.text = "A+";
            GradeChip.color = MPScorecardItem.ratingChipColorA;
        }
        else if (multiplayerRating >= 2100)
        {
            GradeChipLabel.text = "A";
            GradeChip.color = MPScorecardItem.ratingChipColorA;
        }
        else if (multiplayerRating >= 2000)
        {
            GradeChipLabel.text = "A-";
            GradeChip.color = MPScorecardItem.ratingChipColorA;
        }
        else if (multiplayerRating >= 1900)
        {
            GradeChipLabel.text = "B+";
            GradeChip.color = MPScorecardItem.ratingChipColorB;
        }
        else if (multiplayerRating >= 1800)
        {
            GradeChipLabel.text = "B";
            GradeChip.color = MPScorecardItem.ratingChipColorB;
        }
        else if (multiplayerRating >= 1700)
        {
            GradeChipLabel.text = "B-";
            GradeChip.color = MPScorecardItem.ratingChipColorB;
        }
        else if (multiplayerRating >= 1600)
        {
            GradeChipLabel.text = "C+";
            GradeChip.color = MPScorecardItem.ratingChipColorC;
        }
        else if (multiplayerRating >= 1500)
        {
            GradeChipLabel.text = "C";
            GradeChip.color = MPScorecardItem.ratingChipColorC;
        }
        else if (multiplayerRating >= 1400)
        {
            GradeChipLabel.text = "C-";
            GradeChip.color = MPScorecardItem.ratingChipColorC;
        }
        else if (multiplayerRating >= 1300)
        {
            GradeChipLabel.text = "D+";
            GradeChip.color = MPScorecardItem.ratingChipColorDorF;
        }
        else if (multiplayerRating >= 1200)
        {
            GradeChipLabel.text = "D";
            GradeChip.color = MPScorecardItem.ratingChipColorDorF;
        }
        else if (multiplayerRating >= 1100)
        {
            GradeChipLabel.text = "D-";
            GradeChip.color = MPScorecardItem.ratingChipColorDorF;
        }
    }
}
