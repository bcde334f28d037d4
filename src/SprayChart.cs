/*
 * Records and replays a spray chart of hit paths as a series of SprayChartLine objects spawned
 * from the "SprayChartLine" resource. Live drawing follows a fixed order: AddSprayChartLine starts
 * a line and makes it current, the vertex, colour, initialise and complete calls all act on that
 * current line, and FadeOutPreviousLines dims the lines behind it. Every live line stays in
 * sprayChartLines under liveContainer. Replay hides that container and redraws copies of those
 * lines one after another under replayContainer, storing them in sprayChartLinesReplay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SprayChart : MonoBehaviour
{
    private SprayChartLine currentSprayChartLine;
    /// <summary>
    /// Position of the current line in sprayChartLines; it starts at -1 so the first
    /// AddSprayChartLine moves it to 0, and after each call it matches the new line's position in
    /// the list.
    /// </summary>
    private int currentLineIndex = -1;
    /// <summary>
    /// How many earlier lines FadeOutPreviousLines steps through, and the divisor that sets its
    /// alpha steps.
    /// </summary>
    private int numberOfLinesVisibleAtOnce = 4;

    public List<SprayChartLine> sprayChartLines;
    public List<SprayChartLine> sprayChartLinesReplay;
    public GameObject liveContainer;
    public GameObject replayContainer;

    // Use this for initialization
    void Start()
    {
        sprayChartLines = new List<SprayChartLine>();
    }

    public void AddSprayChartLine(Vector3 startingPos)
    {
        // Each call spawns a new line and replaces the current one; earlier lines keep their
        // vertices and colours because later calls only reach the current line.
        currentSprayChartLine = Instantiate(Resources.Load("SprayChartLine", typeof(SprayChartLine)), 
            Vector3.zero, Quaternion.identity) as SprayChartLine;

        currentSprayChartLine.transform.SetParent(liveContainer.transform);

        currentSprayChartLine.AddLineVertex(startingPos);
        sprayChartLines.Add(currentSprayChartLine);
        currentLineIndex++;
    }

    public bool AddSprayChartLineVertex(Vector3 pos)
    {
        // Returns false once the current line's buffer is full or a position cannot be set, so
        // callers can stop adding points.
        return currentSprayChartLine.AddLineVertex(pos);
    }

    public void CompleteSprayChartLine(Vector3 pos)
    {
        currentSprayChartLine.CompleteLine(pos);
    }

    public void InitializeLineSprayChartLine()
    {
        currentSprayChartLine.InitializeLine();
    }

    public void UpdateSprayChartLineColors(SprayChartMesh.LineColor lineColor, float transitionTime = 0f)
    {
        currentSprayChartLine.UpdateLineColors(lineColor, transitionTime);
    }

    public void UpdateSprayChartLineColors(Color startColorTarget, Color endColorTarget, float transitionTime = 0f)
    {
        currentSprayChartLine.UpdateLineColors(startColorTarget, endColorTarget, transitionTime);
    }

    public void FadeOutPreviousLines()
    {
        // Nothing is faded until there is at least one line behind the current one.
        if (sprayChartLines.Count > 1)
        {
            float alphaValue = 1.0f / numberOfLinesVisibleAtOnce;

            for (int i = 0; i < numberOfLinesVisibleAtOnce; i++)
            {
                SprayChartLine sprayChartLine = null;

                // With 4 visible lines, the line one back (i = 0) gets 0.75, two back 0.5, three
                // back 0.25 and four back 0, so it goes fully clear; the current line is never
                // touched and lines older than four back are skipped.
                int index = currentLineIndex - (i + 1);

                if (index >= 0 && index < sprayChartLines.Count)
                {
                    sprayChartLine = sprayChartLines[index];
                }           

                if (sprayChartLine != null)
                {
                    var alphaValueToUse = alphaValue * (numberOfLinesVisibleAtOnce - (i + 1));
                    // FadeOutLine scales the line's present colour, not its first one, so calls
                    // compound: a line scaled to 0.75 and later to 0.5 ends at 0.375 of its
                    // starting colour.
                    sprayChartLine.FadeOutLine(alphaValueToUse, 1.0f);
                }
            }
        }
    }

    public void ReplaySprayChartLines(float timeBetweenLines)
    {
        StartCoroutine(ReplaySprayCartLinesRoutine(timeBetweenLines));
    }

    public IEnumerator ReplaySprayCartLinesRoutine(float timeBetweenLines)
    {
        // Removes replay lines from an earlier run; Destroy only takes effect at the end of the
        // frame, hence the wait before new lines are spawned.
        foreach (Transform child in replayContainer.transform)
        {
            Destroy(child.gameObject);
        }

        yield return new WaitForEndOfFrame();

        sprayChartLinesReplay = new List<SprayChartLine>();

        liveContainer.SetActive(false);

        for (int i = 0; i < sprayChartLines.Count; i++)
        {
            var sprayChartLine = sprayChartLines[i];

            // Copied because GetLinePositionsList hands back the line's own list.
            List<Vector3> lineVertices = new List<Vector3>(sprayChartLine.GetLinePositionsList());

            // Each replay line draws itself in its own coroutine, so a line with more vertices
            // than fit into timeBetweenLines is still drawing when the next one starts.
            AddSprayChartLineForReplay(lineVertices, sprayChartLine.GetLineColor());

            yield return new WaitForSeconds(timeBetweenLines);
        }
    }

    /// <summary>
    /// Spawns one replay line and starts drawing it; it returns at once, before the line is
    /// finished.
    /// </summary>
    public void AddSprayChartLineForReplay(List<Vector3> lineVertices, SprayChartMesh.LineColor lineColorToUse)
    {
        var sprayChartLine = Instantiate(Resources.Load("SprayChartLine", typeof(SprayChartLine)),
                Vector3.zero, Quaternion.identity) as SprayChartLine;

        sprayChartLine.transform.SetParent(replayContainer.transform);

        StartCoroutine(AddSprayChartLineForReplayRoutine(sprayChartLine, lineVertices, lineColorToUse));
    }

    private IEnumerator AddSprayChartLineForReplayRoutine(SprayChartLine sprayChartLine, List<Vector3> lineVertices,
        SprayChartMesh.LineColor lineColorToUse)
    {
        sprayChartLine.UpdateLineColorsForReplay(lineColorToUse, 0);  

        // All but the last vertex are added one per frame to animate the draw, and the last goes
        // to CompleteLine, which also fills the unused slots with it; with 5 vertices, four frames
        // add points 0 to 3 and point 4 completes the line.
        for (int i = 0; i < lineVertices.Count - 1; i++)
        {
            sprayChartLine.AddLineVertex(lineVertices[i]);
            yield return new WaitForEndOfFrame();
        }

        if (lineVertices.Count > 0)
        {
            sprayChartLine.CompleteLine(lineVertices[lineVertices.Count - 1]);
        }

        // A replay line only joins the list once it has been fully drawn.
        sprayChartLinesReplay.Add(sprayChartLine);
    }
}
