/*
 * Passes gaze hits received by this object on to the assigned AdvancedButtonHandler.
 */
using UnityEngine;

public class AdvancedButtonColliderHandler : MonoBehaviour, IAdvancedGazeFocusable
{
    [SerializeField] private AdvancedButtonHandler buttonHandler;
    public void HasRay(bool hasRay, float timestampInSeconds)
    {
        buttonHandler.HasRay(hasRay, timestampInSeconds);
    }
}
