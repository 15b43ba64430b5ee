/*
 * Plain data holders: a recorded gaze point with its plot handler and fixation time, and counters
 * for fixations and saccades.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlotGazePoint
{
    public Tobii_GazePoint tobii_gazePoint;
    public PlotHandler plotHandlerInstance;
    public long fixationTime;
}

public class GazeStatistics
{
    public int fixationCounter;
    public int fixationAverageDuration;
    public int saccadeCounter;
    public int saccadeMaxLength;
    public int saccadeRightCounter;
    public int saccadeLeftCounter;
}
