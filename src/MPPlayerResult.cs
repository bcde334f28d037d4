/*
 * Holds a pill sprite and three result labels; no behaviour is defined for them here.
 */
using UnityEngine;

public class MPPlayerResult : MonoBehaviour
{
    [SerializeField] private UISprite pill;
    [SerializeField] private UILabel homeRunTotalLabel;
    [SerializeField] private UILabel distanceTotalLabel;
    [SerializeField] private UILabel longestHomeRunLabel;
}
