/*
 * Owns the visuals for one gaze point: the line from the previous point and the circle at this
 * one. AddHeat with bAdd false tears these down and destroys the handler. With bAdd true it either
 * merges into the previous circle, when the point lies within the fixation radius, or draws a new
 * line and circle on the two canvases. The return value tells the caller whether the point was
 * close to the last one.
 */
using UnityEngine;

public class PlotHandler : MonoBehaviour
{
    [SerializeField]
    private GameObject Line;
    [SerializeField]
    private GameObject Point;

    public float fixationRadiusInPixels = 15.0f;
    public float growRate = 3.0f;
    public bool showFixationCount = true;

    public PlotLine plotLine;
    /// <summary>
    /// After a merge this refers to a circle created by an earlier handler, so several handlers can
    /// share one circle.
    /// </summary>
    public PlotPoint plotPoint;

    public RectTransform plotLinesCanvasRectTransform;
    public RectTransform plotCirclesCanvasRectTransform;

    public bool AddHeat(bool bAdd, PlotPoint lastPlotPoint, Vector2 lastPos, Vector2 thisPos)
    {
        // Left => X switches to more negative
        // Right => X switches to more positive

        float diffX = thisPos.x - lastPos.x;
        float diffY = thisPos.y - lastPos.y;

        // The comparison is strict: with a 15 px radius, a jump of exactly 15 px is not close.
        bool bCloseToLast = Mathf.Sqrt(diffX * diffX + diffY * diffY) < fixationRadiusInPixels;

        if (bAdd == false)
        {
            if(plotPoint != null)
            {
                // The decrement goes to the circle, which may be shared, instead of destroying it
                // here.
                plotPoint.Increment(bAdd);
            }

            if(plotLine != null)
            {
                Destroy(plotLine.gameObject);
            }

            Destroy(this.gameObject);

            return bCloseToLast;
        }
        else
        {
            // if close to and lastPlotPoint valid - then apply that 
            if(bCloseToLast && lastPlotPoint != null)
            {
                // A merge draws nothing new and returns true, which GazePlot uses to record a
                // fixation time.
                lastPlotPoint.Increment(bAdd);
                plotPoint = lastPlotPoint;
                return bCloseToLast;
            }
        }

        //////////////////////// 
        /// OTHERWISE ... add new line and circle

        // https://forum.unity.com/threads/converting-from-world-space-to-screen-space.1132772/
        Vector2 lastScreenpos = Vector2.zero;
        // The converted position anchors the line's start, offset in x by the anchoredPosition of
        // the lines canvas's grandparent; the circle below gets the same x offset.
        bool isInside = RectTransformUtility.ScreenPointToLocalPointInRectangle(plotLinesCanvasRectTransform, lastPos, Camera.main, out lastScreenpos);

        // instantiate a plotLine and plotPoint respectively
        GameObject plotLineGO = Instantiate(Line, Vector3.zero, Quaternion.identity, plotLinesCanvasRectTransform.transform); // lines is the parent

        plotLine = plotLineGO.GetComponent<PlotLine>();
        plotLine.plotCanvasRectTransform = plotLinesCanvasRectTransform;

        Vector2[] dummyVector = { lastPos, thisPos };

        plotLine.SetPoints(dummyVector);

        //Position within canvas
        plotLine.GetComponent<RectTransform>().localPosition = new Vector3(lastScreenpos.x + plotLinesCanvasRectTransform.parent.parent.GetComponent<RectTransform>().anchoredPosition.x, lastScreenpos.y, 0);


        Vector2 screenPos = Vector2.zero;
        isInside = RectTransformUtility.ScreenPointToLocalPointInRectangle(plotCirclesCanvasRectTransform, thisPos, Camera.main, out screenPos);

        GameObject plotPointGO = Instantiate(Point, Vector3.zero, Quaternion.identity, plotCirclesCanvasRectTransform.transform); // circles is the parent

        PlotPoint plotPointInstance = plotPointGO.GetComponent<PlotPoint>();
        plotPointInstance.showFixationCount = showFixationCount;

        plotPoint = plotPointInstance;
        plotPointInstance.growRate = growRate;
        //Position within canvas
        plotPoint.GetComponent<RectTransform>().localPosition = new Vector3(screenPos.x + plotLinesCanvasRectTransform.parent.parent.GetComponent<RectTransform>().anchoredPosition.x, screenPos.y, 0);

        return bCloseToLast;
    }
}
