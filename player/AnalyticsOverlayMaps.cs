// Scene-list part of the analytics overlay prefab (player/scenes/06-analytics.txt): the editor set
// PlayRecordHandler.maps to the overlay's heat map and gaze plot; an array of object references
// cannot be written in the scene list, so this sets it when the overlay is made.
using UnityEngine;

public class AnalyticsOverlayMaps : MonoBehaviour
{
    void Awake() => GetComponent<PlayRecordHandler>().maps = GetComponentsInChildren<Map>(true);
}
