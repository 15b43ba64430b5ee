/*
 * Writes each field of a GazeStatistics snapshot into its own TextMeshPro label, replacing the
 * previous text. It can be bound to GazePlot's statistics event.
 */
using UnityEngine;
using TMPro;

public class GazePlotDataUIHandler : MonoBehaviour
{
    [SerializeField]
    TMP_Text text_Fixations;

    [SerializeField]
    TMP_Text text_FixationDuration;

    [SerializeField]
    TMP_Text text_Saccades;

    [SerializeField]
    TMP_Text text_SaccadeLength;

    [SerializeField]
    TMP_Text text_SaccadeLeft;

    [SerializeField]
    TMP_Text text_SaccadeRight;


    public void OnGazeStatisticsUpdate(GazeStatistics gs)
    {
        text_Fixations.text = gs.fixationCounter.ToString();
        // The average duration arrives already truncated to whole milliseconds.
        text_FixationDuration.text = gs.fixationAverageDuration.ToString();
        text_Saccades.text = gs.saccadeCounter.ToString();
        text_SaccadeLength.text = gs.saccadeMaxLength.ToString();
        text_SaccadeLeft.text = gs.saccadeLeftCounter.ToString();
        text_SaccadeRight.text = gs.saccadeRightCounter.ToString();
    }
   
}
