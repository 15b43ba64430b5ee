/*
 * Draws a gaze plot as UI objects and derives fixation and saccade statistics from it. Each
 * AddHeat call either appends one point or removes the point at a given index. An appended point
 * spawns a plot prefab, whose PlotHandler draws a line and circle or merges into the previous
 * circle. A removed point has its visuals torn down. The list of entries pairs each gaze point
 * with its handler and fixation time, and it mirrors the caller's buffer by index. After every
 * change the statistics are recomputed over the whole list and sent through a UnityEvent.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using Tobii.XR;
using System;
using Tobii.Statistics;
using UnityEngine.Events;
using static UnityEngine.UI.ScrollRect;
using TMPro;

public class GazePlot : Map
{
    /// <summary>
    /// Distance in screen pixels below which a new point counts as the same fixation; it is copied
    /// into each new handler and also serves as the saccade threshold in the statistics.
    /// </summary>
    public float fixationRadiusInPixels = 15.0f;

    [SerializeField]
    private float growRate = 3.0f;

    [SerializeField]
    private RawImage rawImageGazeLines;
    [SerializeField]
    private RawImage rawImageGazeCircles;
    [SerializeField]
    private GameObject plotPrefab;

    [SerializeField]
    private float bufferTimeInSec = 10.0f;

    public float updateRate = 0.05f;

    public UnityEvent<GazeStatistics> gazeStatisticsUpdateEvent;

    public bool showFixationCount = true;

    /// <summary>
    /// Oldest first; entry i must match index i of the caller's buffer, because both the append and
    /// the removal branches select by index.
    /// </summary>
    private List<PlotGazePoint> gazePoints = new List<PlotGazePoint>();

    public override void InitialiseTexture()
    {
        // destroy all children of raw images
        foreach (Transform g in rawImageGazeLines.transform)
        {
            Destroy(g.gameObject);
        }
        foreach (Transform g in rawImageGazeCircles.transform)
        {
            Destroy(g.gameObject);
        }
        // Emptying the list lets the next point, sent with index 0, take the append branch.
        gazePoints.Clear();        
    }


    public override void AddHeat(bool bAdd, Tobii_GazePoint gp, int index)
    {
        PlotGazePoint plotGazePoint = new PlotGazePoint();
        plotGazePoint.tobii_gazePoint = gp;

        // Only an index equal to the count appends; a caller that passes its own buffer's last
        // index after adding keeps both lists the same length.
        if (index == gazePoints.Count)
        {
            // instantiate a plotLine and plotPoint respectively
            GameObject go = Instantiate(plotPrefab, Vector3.zero, Quaternion.identity, rawImageGazeLines.transform); // lines is the parent
            go.transform.localPosition = Vector3.zero;
            // The handler reads these settings inside its AddHeat, so they must be set before that
            // call below.
            go.GetComponent<PlotHandler>().fixationRadiusInPixels = fixationRadiusInPixels;
            go.GetComponent<PlotHandler>().plotLinesCanvasRectTransform = rawImageGazeLines.GetComponent<RectTransform>();
            go.GetComponent<PlotHandler>().plotCirclesCanvasRectTransform = rawImageGazeCircles.GetComponent<RectTransform>();
            go.GetComponent<PlotHandler>().showFixationCount = showFixationCount;

            // If the previous handler merged, its plotPoint is an earlier shared circle, so a run
            // of nearby points keeps feeding one circle.
            PlotPoint ppLast = gazePoints.Count == 0 ? null : gazePoints[gazePoints.Count - 1].plotHandlerInstance.plotPoint;
            // For the first point lastPos is its own position: distance zero counts as close, and
            // its fixation time below comes out as zero.
            Vector2 lastPos = gazePoints.Count == 0 ? gp.ScreenPoint : gazePoints[gazePoints.Count - 1].tobii_gazePoint.ScreenPoint;

            plotGazePoint.plotHandlerInstance = go.GetComponent<PlotHandler>();
            if (plotGazePoint.plotHandlerInstance.AddHeat(bAdd, ppLast, lastPos, gp.ScreenPoint))
            {
                // Time since the previous point; for three close points stamped 0, 20000 and 50000
                // this stores 20000 and 30000, which UpdateStatistics later sums into one
                // fixation.
                plotGazePoint.fixationTime = gp.Timestamp - (gazePoints.Count == 0 ? gp.Timestamp : gazePoints[gazePoints.Count - 1].tobii_gazePoint.Timestamp);
            }
            else
            {
                plotGazePoint.fixationTime = 0;
            }

            gazePoints.Add(plotGazePoint);
        }
        else
        {
            // An index past the end is ignored, and no statistics update follows.
            if (gazePoints.Count - 1 < index)
            {
                return;
            }
            plotGazePoint = gazePoints[index];

            Vector2 lastPos = index == 0 ? plotGazePoint.tobii_gazePoint.ScreenPoint : gazePoints[index-1].tobii_gazePoint.ScreenPoint;

            // No previous circle is passed; with bAdd false the handler destroys its line and
            // itself, and the entry then leaves the list whatever bAdd was.
            plotGazePoint.plotHandlerInstance.AddHeat(bAdd, null, lastPos, plotGazePoint.tobii_gazePoint.ScreenPoint);

            gazePoints.RemoveAt(index);
        }

        UpdateStatistics();
    }

    /// <summary>
    /// Runs of positive fixation times form fixations; fixation times [0, 20000, 30000, 0, 0,
    /// 10000] give fixations of 50000 and 10000, a count of 2 and an average of 30.
    /// </summary>
    private void UpdateStatistics()
    {
        GazeStatistics gazeStatistics = new GazeStatistics();

        Vector2 lastPos = new Vector2();
        float saccadeMaxLength = 0.0f;
        long durationFixation = 0;
        float fixationAverageDuration = 0.0f;

        int saccadeLeftCounter = 0;
        int saccadeRightCounter = 0;

        // Calculate the duration of each fixation
        List<long> fixationFrames = new List<long>();
        foreach (var gp in gazePoints)
        {
            if (gp.fixationTime > 0)
            {
                durationFixation += gp.fixationTime;
            }
            else
            {
                // a new spot ends the fixation before it; a spot left at once is no fixation
                if (durationFixation > 0) fixationFrames.Add(durationFixation);
                durationFixation = 0;
            }

            Vector2 currentPos = gp.tobii_gazePoint.ScreenPoint;
            // Vector2.zero doubles as "no previous point", so the first point, and any point after
            // one at exactly (0,0), gives a length of zero.
            if (lastPos == Vector2.zero)
            {
                lastPos = currentPos;
            }

            // calculate saccade length
            float diffX = currentPos.x - lastPos.x;
            float diffY = currentPos.y - lastPos.y;

            float saccadeLength = Mathf.Sqrt(diffX * diffX + diffY * diffY);
            if (saccadeMaxLength < saccadeLength)
            {
                saccadeMaxLength = saccadeLength;
            }

            // Only jumps longer than the fixation radius count, split by the sign of diffX;
            // (100,100) to (130,100) is 30 px and counts as right, while a purely vertical jump
            // counts in neither.
            if (saccadeLength > fixationRadiusInPixels)
            {
                // Left => PosX switches to more negative
                // Right => PosX switches to more positive
                saccadeLeftCounter = diffX < 0 ? (saccadeLeftCounter + 1):saccadeLeftCounter;
                saccadeRightCounter = diffX > 0 ? (saccadeRightCounter + 1) : saccadeRightCounter;
            }

            lastPos = currentPos;
        }
        // the last fixation is still going on
        if (durationFixation > 0) fixationFrames.Add(durationFixation);

        // Get the overall average
        durationFixation = 0;
        foreach (var item in fixationFrames)
        {
            durationFixation += item;
        }

        if (fixationFrames.Count == 0)
        {
            fixationAverageDuration = 0;
        }
        else
        {
            // Calculate fixation average in milliseconds
            fixationAverageDuration = durationFixation / fixationFrames.Count / 1000;
        }

        gazeStatistics.fixationCounter = fixationFrames.Count;
        gazeStatistics.fixationAverageDuration = (int)fixationAverageDuration;
        gazeStatistics.saccadeCounter = saccadeLeftCounter + saccadeRightCounter;
        gazeStatistics.saccadeRightCounter = saccadeRightCounter;
        gazeStatistics.saccadeLeftCounter = saccadeLeftCounter;
        gazeStatistics.saccadeMaxLength = (int)saccadeMaxLength;       

        // send gazeStatistics via event to log gazeStatistics
        gazeStatisticsUpdateEvent.Invoke(gazeStatistics);
    }
}
