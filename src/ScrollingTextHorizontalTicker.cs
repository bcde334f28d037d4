using System.Collections.Generic;
using UnityEngine;

public class ScrollingTextHorizontalTicker : MonoBehaviour
{
    [Header("Objects")]
    [SerializeField] private UIScrollView scrollingBlock;
    [SerializeField] private GameObject newsFeedItemPrefab;

    [Header("Configuration")]
    [SerializeField] private bool autoScroll;
    [SerializeField] private float autoScrollSpeed;
    [SerializeField] private float itemSpacing;

    List<UIWidget> scrollingItems = new List<UIWidget>();

    /// <summary>
    /// Add a text item to the end of the scrollview
    /// </summary>
    /// <param name="text"></param>
    public void AddTextItem(string text)
    {
        scrollingBlock.ResetPosition();

        // Create Item            
        GameObject newItem = NGUITools.AddChild(this.scrollingBlock.gameObject, newsFeedItemPrefab);

        // Text is applied only when the prefab root has a UILabel. Otherwise the item is added
        // blank.
        if (newItem.GetComponent<UILabel>() != null)
        {
            newItem.GetComponent<UILabel>().text = text;
        }

        // The first item keeps the position AddChild gives it. Later items are placed to the right
        // of the last one.
        UIWidget newWidget = newItem.GetComponent<UIWidget>();

        // determine position
        if (scrollingItems.Count > 0)
        {
            //grab last items in collection
            UIWidget lastItem = scrollingItems[scrollingItems.Count - 1];

            var boundsNew = newWidget.CalculateBounds();
            var lastPosition = newItem.transform.localPosition;
            // For example, last x 100, last drawingDimensions.z 50, new extents.x 40 and spacing
            // 10 give x = 200.
            lastPosition.x = lastItem.transform.localPosition.x
                            + lastItem.drawingDimensions.z //add width to center of last item
                            + boundsNew.extents.x //add width to center of new item
                            + this.itemSpacing; // add a bit of spacing
            newItem.transform.localPosition = lastPosition;
        }

        // add item to collection of scrollingitems
        scrollingItems.Add(newWidget);

        // Invoked by name, so renaming ResetScrollPosition breaks this call without a compile
        // error.
        Invoke("ResetScrollPosition", 0.1f);
    }

    public void ClearItems()
    {
        scrollingBlock.ResetPosition();

        for (int i = 0; i < scrollingItems.Count; i++)
        {
            // Destroy takes effect at the end of the frame, so the objects still exist when the
            // next reset runs.
            Destroy(scrollingItems[i].gameObject);
        }

        scrollingBlock.ResetPosition();

        scrollingItems.Clear();
    }

    private void ResetScrollPosition()
    {
        this.scrollingBlock.ResetPosition();
    }
}
