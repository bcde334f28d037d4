/*
 * Draws one spray chart path on a LineRenderer with a fixed buffer of 150 positions and animates
 * its start and end colours. Points go in through AddLineVertex, which also keeps them in
 * linePositions for replay. CompleteLine then fills every remaining slot with the end point, so
 * the unused tail collapses onto it. Colour changes pick a pair from the hit, out, home run and
 * golden sets and run UpdateLineColorsRoutine, which records the reached colours in
 * startColorCurrent and endColorCurrent, the base that fading works from.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SprayChartLine : MonoBehaviour
{
    //Hits  
    private Color startColor = new Color(0, 0.24705882f, 0.64705884f, 0.0627451f);
    private Color endColor = new Color(0, 0.4627451f, 1, 0.6666667f);

    //OOs
    private Color startColorOut = new Color(0.56078434f, 0.56078434f, 0.56078434f, 0.0627451f);
    private Color endColorOut = new Color(0.8745098f, 0.8745098f, 0.8745098f, 0.6666667f);

    //HRs
    private Color startColorHomeRun = new Color(0, 0.64705884f, 0, 0.09411765f);
    private Color endColorHomeRun = new Color(0, 1f, 0.07450981f, 0.8235294f);

    //Gold
    private Color startColorGolden = new Color(0.9254902f, 0f, 0.54901963f, 0.8980392f);
    private Color endColorGolden = new Color(0.9254902f, 0f, 0.54901963f, 1f);

    /// <summary>
    /// Colours the last finished colour routine set; until one finishes they hold default(Color),
    /// all zero, so a fade started earlier works from transparent black.
    /// </summary>
    Color startColorCurrent;
    Color endColorCurrent;

    /// <summary>
    /// Next LineRenderer slot to write; it counts both added vertices and slots filled by
    /// CompleteLine, so after completion it equals maxVertices and AddLineVertex refuses further
    /// points.
    /// </summary>
    int currentVertexIndex = 0;

    /// <summary>
    /// Only the points accepted by AddLineVertex; the point passed to CompleteLine is not added
    /// here.
    /// </summary>
    private List<Vector3> linePositions;


    public LineRenderer lineRenderer;

    private SprayChartMesh.LineColor lineColor;

    int maxVertices = 150;

    // Use this for initialization
    void Awake()
    {
        linePositions = new List<Vector3>();
        // The renderer always has maxVertices positions; slots not yet written are set explicitly
        // by InitializeLine or CompleteLine.
        lineRenderer.SetVertexCount(maxVertices);

    }

    // Use this for initialization
    void Start()
    {
        lineColor = SprayChartMesh.LineColor.None;
    }
    public bool AddLineVertex(Vector3 vertex)
    {
        bool wasSuccessfull = true;

        // A full buffer and an exception from SetPosition both report false, and neither advances
        // the index or records the point.
        if (currentVertexIndex >= maxVertices)
        {
            wasSuccessfull = false;
        }
        else
        {
            try
            {
                lineRenderer.SetPosition(currentVertexIndex, vertex);
            }
            catch
            {
                wasSuccessfull = false;
            }

            if (wasSuccessfull)
            {
                currentVertexIndex++;
                linePositions.Add(vertex);
            }
        }

        return wasSuccessfull;
    }

    public void CompleteLine(Vector3 vertex)
    {
        // Fills every slot from currentVertexIndex to the end with the same point; with 40
        // vertices added, 110 slots receive the end point, and a second call does nothing because
        // no slots are left.
        int vertCountLeft = maxVertices - currentVertexIndex;

        for (int i = 0; i < vertCountLeft; i++)
        {
            lineRenderer.SetPosition(currentVertexIndex, vertex);

            currentVertexIndex++;
        }
    }

    public void InitializeLine()
    {
        // Parks the unwritten slots at the origin without moving currentVertexIndex, so later
        // AddLineVertex calls overwrite them in order.
        for (int i = currentVertexIndex; i < maxVertices; i++)
        {
            lineRenderer.SetPosition(i, Vector3.zero);
        }
    }

    public void FadeOutLine(float alphaValue, float transitionTime)
    {
        // Color.clear is all zero, so lerping towards the current colour scales every channel by
        // alphaValue; at 0.5 an end colour of (0, 0.46, 1, 0.67) becomes (0, 0.23, 0.5, 0.33).
        Color startColorTarget = Color.Lerp(Color.clear, startColorCurrent, alphaValue);
        Color endColorTarget =  Color.Lerp(Color.clear, endColorCurrent, alphaValue);

        StartCoroutine(UpdateLineColorsRoutine(startColorTarget, endColorTarget, transitionTime));
    }

    /// <summary>
    /// Fades to fully clear over transitionTime; with the default 0 the colours change at once.
    /// </summary>
    public void FadeOutLine(float transitionTime = 0)
    {
        Color clear = Color.clear;
        StartCoroutine(UpdateLineColorsRoutine(clear, clear, transitionTime));
    }

    /// <summary>
    /// Stores the kind for GetLineColor and, unlike UpdateLineColors, falls back to the hit pair
    /// rather than the out pair for any kind other than HomeRun or Golden.
    /// </summary>
    public void UpdateLineColorsForReplay(SprayChartMesh.LineColor lineColorToUse, float transitionTime = 0f)
    {
        this.lineColor = lineColorToUse;

        Color startColorTarget = startColor;
        Color endColorTarget = endColor;

        if (lineColorToUse == SprayChartMesh.LineColor.HomeRun)
        {
            startColorTarget = startColorHomeRun;
            endColorTarget = endColorHomeRun;
        }
        else if (lineColorToUse == SprayChartMesh.LineColor.Golden)
        {
            startColorTarget = startColorGolden;
            endColorTarget = endColorGolden;
        }

        StartCoroutine(UpdateLineColorsRoutine(startColorTarget, endColorTarget, transitionTime));
    }

    public void UpdateLineColors(SprayChartMesh.LineColor lineColorToUse, float transitionTime = 0f)
    {
        this.lineColor = lineColorToUse;

        // The out pair is the default, so Hit, None and FadedOut all draw in the out colours here.
        Color startColorTarget = startColorOut;
        Color endColorTarget = endColorOut;

        if (lineColor == SprayChartMesh.LineColor.HomeRun)
        {
            startColorTarget = startColorHomeRun;
            endColorTarget = endColorHomeRun;
        }
        else if (lineColor == SprayChartMesh.LineColor.Golden)
        {
            startColorTarget = startColorGolden;
            endColorTarget = endColorGolden;
        }

        StartCoroutine(UpdateLineColorsRoutine(startColorTarget, endColorTarget, transitionTime));
    }

    public void UpdateLineColors(Color startColorTarget, Color endColorTarget, float transitionTime = 0f)
    {
        StartCoroutine(UpdateLineColorsRoutine(startColorTarget, endColorTarget, transitionTime));
    }

    public IEnumerator UpdateLineColorsRoutine(Color startColorTarget, Color endColorTarget, float transitionTime = 0f)
    {
        float timeElapsed = 0f;

        if (transitionTime > 0)
        {
            // t is elapsed over total time and may pass 1 on the last frame, which Color.Lerp
            // clamps; each frame starts from startColorCurrent and endColorCurrent, which this
            // routine only writes at its end.
            while (timeElapsed < transitionTime)
            {
                yield return new WaitForEndOfFrame();

                timeElapsed += Time.deltaTime;

                float t = timeElapsed / transitionTime;

                Color startColorLerped = Color.Lerp(startColorCurrent, startColorTarget, t);
                Color endColorLerped = Color.Lerp(endColorCurrent, endColorTarget, t);

                lineRenderer.SetColors(startColorLerped, endColorLerped);
            }
        }

        // Setting the exact target afterwards means a zero transitionTime, or the overshoot of the
        // loop, still ends on the target, which then becomes the new base.
        lineRenderer.SetColors(startColorTarget, endColorTarget);
        startColorCurrent = startColorTarget;
        endColorCurrent = endColorTarget;
    }

    public List<Vector3> GetLinePositionsList()
    {
        return this.linePositions;
    }

    public SprayChartMesh.LineColor GetLineColor()
    {
        return this.lineColor;
    }
}
