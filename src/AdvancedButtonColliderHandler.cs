/*
 * Passes gaze hits received by this object on to the assigned AdvancedButtonHandler.
 */
using UnityEngine;

public class AdvancedButtonColliderHandler : MonoBehaviour, IAdvancedGazeFocusable
{
    [SerializeField] private AdvancedButtonHandler buttonHandler;
    public void HasRay(bool hasRay, float timestampInMs)
    {
        buttonHandler.HasRay(hasRay, timestampInMs);
    }
}
