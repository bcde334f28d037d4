/*
 * Draws a line on a LineRenderer that it adds to its own GameObject, grows the line point by
 * point, and colours or fades it according to a LineColor. SetupAtPosition must run first: it
 * creates the renderer on first use and restarts the point list. After that, AddVerticesAtPosition
 * extends the line and UpdateColors and FadeOutLine act on it. A fade starts from the colours the
 * last UpdateColors call picked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SprayChartMesh : MonoBehaviour
{
    /// <summary>
    /// Kinds of line; SprayChart and SprayChartLine use the same values to choose their colours.
    /// </summary>
    public enum LineColor
    {
        None, Hit, HomeRun, Golden, FadedOut
    }

    public Color startColorNone = new Color(1, 1, 1, 0.18f);
    public Color endColorNone = new Color(0.8f, 0.8f, 0.8f, 0.4f);

    public Color startColorHit = new Color(0.3f, 0.3f, 1.0f, 0.16f);
    public Color endColorHit = new Color(0, 0, 1, 0.4f);

    public Color startColorHomeRun = new Color(0, 1, 0, 0.19f);
    public Color endColorHomeRun = new Color(0.2f, 1, 0.2f, 0.4f);

    public Color startColorGolden = new Color(0.92549f, 0f, 0.549019f, 0.9f);
    public Color endColorGolden = new Color(0.92549f, 0f, 0.549019f, 1f);

    float startWidth = 0.09f;
    float maxWidth = 0.24f;


    List<Vector3> meshVertices;
    List<int> meshTriangles;
    Mesh mesh;
    int vertCount;

    Color startColorCurrent;
    Color endColorCurrent;

    LineRenderer lineRenderer;

    List<Vector3> linePositions;


    // Use this for initialization
    void Start()
    {
        mesh = new Mesh();
        GetComponent<MeshFilter>().mesh = mesh;
        meshTriangles = new List<int>();
    }

    public void SetupAtPosition(GameObject ballObject, Vector3 pos)
    {
        // The renderer is added only once per GameObject; later calls reuse it and just reset the
        // points and colours.
        if (GetComponent<LineRenderer>() == null)
        {
            lineRenderer = gameObject.AddComponent<LineRenderer>();

            lineRenderer.material = GetComponent<MeshRenderer>().material;
            lineRenderer.startWidth = 0.03f;
            lineRenderer.endWidth = 0.15f;

            linePositions = new List<Vector3>();
        }

        linePositions.Clear();
        linePositions.Add(pos);
        // The first point is kept but not drawn; positionCount stays 0 until AddVerticesAtPosition
        // pushes the whole list, so the first visible segment needs two points.
        lineRenderer.positionCount = 0;
        lineRenderer.startColor = Color.white;
        lineRenderer.endColor = Color.white;
    }

    public void AddVerticesAtPosition(Vector3 pos)
    {
        linePositions.Add(pos);
        // Every call resends the whole list, so the cost grows with the number of points.
        lineRenderer.positionCount = linePositions.Count;
        lineRenderer.SetPositions(linePositions.ToArray());
    }

    public void UpdateColors(LineColor lineColor)
    {
        // Does nothing before SetupAtPosition has created the renderer.
        if (lineRenderer == null)
        {
            return;
        }

        // The None colours are the fallback, so None and FadedOut both end up with them.
        startColorCurrent = startColorNone;
        endColorCurrent = endColorNone;

        if (lineColor == LineColor.Hit)
        {
            startColorCurrent = startColorHit;
            endColorCurrent = endColorHit;

        }
        else if (lineColor == LineColor.HomeRun)
        {
            startColorCurrent = startColorHomeRun;
            endColorCurrent = endColorHomeRun;
        }
        else if (lineColor == LineColor.Golden)
        {
            startColorCurrent = startColorGolden;
            endColorCurrent = endColorGolden;
        }

        lineRenderer.startColor = startColorCurrent;
        lineRenderer.endColor = endColorCurrent;
    }

    public void FadeOutLine()
    {
        StartCoroutine(FadeOutLineRoutine());
    }

    private IEnumerator FadeOutLineRoutine()
    {
        if (lineRenderer == null)
        {
            yield break;
        }

        // Alpha falls linearly over 120 frames: an alpha of 0.4 is 0.2 at frame 60, and the last
        // frame (i = 119) leaves 0.4/120, about 0.003, rather than zero.
        int framesToFadeOver = 120;

        for (int i = 0; i < framesToFadeOver; i++)
        {
            Color startColor = new Color(startColorCurrent.r, startColorCurrent.g, startColorCurrent.b,
                (startColorCurrent.a * (1.0f - (float)i/(float)framesToFadeOver)));

            Color endColor = new Color(endColorCurrent.r, endColorCurrent.g, endColorCurrent.b,
                (endColorCurrent.a * (1.0f - (float)i/ (float)framesToFadeOver)));

            lineRenderer.startColor = startColor;
            lineRenderer.endColor = endColor;

            yield return new WaitForEndOfFrame();
        }
    }
}
