/*
 * Picks a blur frame for this object from its distance to the head, and shows a warning popup when
 * the head is too close. Start reads the full-blur and far-blur distances, in centimetres, from
 * the classroom light configuration.
 */
using System.Collections.Generic;
using UnityEngine;

public class DistanceBlurImageSequence : MonoBehaviour
{
    [SerializeField] private Transform distanceWarningPopup = null;
    [SerializeField] private Transform head;
    [SerializeField] private List<Sprite> sprites;
    private float near = 0.5f;  // meters
    private float far  = 0.6f; // meters
    private float distanceTriggerValue = 0.51f;

    void Start()
    {
        ClassroomLightConfiguration config = ConfigurationManager.Instance.LoadedConfig.ClassroomLightConfiguration;
        // Centimetres become metres, e.g. 60 cm gives 0.6.
        far = config.FarBlurDistanceCm / 100f; 
        near = config.FullBlurDistanceCm / 100f;
        // The distance is clamped to at least near, so the popup shows whenever the head is closer
        // than near plus 1 cm.
        distanceTriggerValue = near + 0.01f;
    }

    void Update()
    {
        float distance = Vector3.Distance(transform.position, head.position);
        // Clamping keeps the distance inside the configured range before it is mapped to a frame.
        distance = Mathf.Clamp(distance, near, far);
        int image_seq_number = (int) distance.Map(far, near, 0, sprites.Count - 1);
        // The second clamp keeps the cast result a valid list index.
        image_seq_number = Mathf.Clamp(image_seq_number, 0, sprites.Count - 1);

        GetComponent<Renderer>().material.mainTexture = sprites[image_seq_number].texture;
        distanceWarningPopup.gameObject.SetActive(distance < distanceTriggerValue);
    }
}
