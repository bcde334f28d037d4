/*
 * Horizontally centers this object's child widgets around the object's starting local x. Start
 * runs it once, and callers can run Execute again after the children change.
 */
using UnityEngine;

public class CenterChildren : MonoBehaviour
{
    /// <summary>
    /// float.MinValue marks "not yet recorded", so only the first Execute captures the starting x.
    /// </summary>
    private float startX = float.MinValue;
    
	// Use this for initialization
	void Start () 
    {
        Execute();
	}

    public void Execute()
    {
        if (startX == float.MinValue)
        {
            startX = transform.localPosition.x;
        }

        // Starting both bounds at 0 means the measured span always includes local x 0, even if
        // every child lies to one side.
        float minX = 0f;
        float maxX = 0f;

        UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
        var parentWidget = GetComponent<UIWidget>();

        foreach (var widget in widgets)
        {
            // Skips this object's own widget so only the children's extents are measured.
            if (parentWidget != null && parentWidget.Equals(widget) || widget.gameObject.Equals(this.gameObject))
            {
                continue;
            }

            var bounds = widget.CalculateBounds(transform);
            
            if (bounds.min.x < minX)
            {
                minX = bounds.min.x;
            }
            
            if (bounds.max.x > maxX)
            {
                maxX = bounds.max.x;
            }
        }

        float xCenter = (minX + maxX) / 2f;

        // Example: startX 10, children spanning -20 to 60 give a center of 20, so x becomes -10.
        float dist = startX - xCenter;

        var pos = transform.localPosition;
        
        pos.x = dist;
        
        transform.localPosition = pos;
    }	
}
