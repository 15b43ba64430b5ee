using System.Collections;
using UnityEngine;


[RequireComponent(typeof(RectTransform))]
public class EyeInTrackboxHandler : MonoBehaviour
{
    public bool isLeftEye = true;
    public float movementScale = 0.5f;
    private RectTransform rectTransform;
    private float normalizedX = 0.5f;
    private float normalizedY = 0.5f;
    private float eyeSeparation = 0.4f; // Adjust this value to set how much the eyes separate


    private StreamEngineDevice _streamEngineDevice;



    IEnumerator Start()
    {
        _streamEngineDevice = Singleton<StreamEngineDevice>.Instance;

        yield return new WaitUntil(() => _streamEngineDevice != null && _streamEngineDevice.IsConnected);
        if (isLeftEye)
        {
            normalizedX = 0.25f;
        }
        else {
            normalizedX = 0.75f;
        }
        _streamEngineDevice.OnTobiiUserPositionGuide.AddListener(OnUserPositionGuide);
    }

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        UpdatePosition();
    }

    private void OnUserPositionGuide(Tobii.StreamEngine.tobii_user_position_guide_t upg)
    {
        if (upg.right_position_validity == Tobii.StreamEngine.tobii_validity_t.TOBII_VALIDITY_INVALID ||
            upg.left_position_validity == Tobii.StreamEngine.tobii_validity_t.TOBII_VALIDITY_INVALID)
        {
            // Only proceed when both eye positions are valid
            return;
        }
        

        if (isLeftEye)
        {
            // Skip update if left eye position is not valid
            if (upg.left_position_validity != Tobii.StreamEngine.tobii_validity_t.TOBII_VALIDITY_VALID)
            {
                return;
            }
            normalizedX = upg.left_position_normalized_xyz.x;
            normalizedY = upg.left_position_normalized_xyz.y; // Use Y axis
        }
        else
        {
            // Skip update if right eye position is not valid
            if (upg.right_position_validity != Tobii.StreamEngine.tobii_validity_t.TOBII_VALIDITY_VALID)
            {
                return;
            }
            normalizedX = upg.right_position_normalized_xyz.x;
            normalizedY = upg.right_position_normalized_xyz.y; // Use Y axis
        }

        UpdatePosition();
    }

    void Update()
    {
        // Update position if we're in editor but not playing
        if (!Application.isPlaying)
        {
            UpdatePosition();
        }
    }

    private void UpdatePosition()
    {
        if (rectTransform == null || rectTransform.parent == null)
        {
            return;
        }

        RectTransform parentRect = rectTransform.parent.GetComponent<RectTransform>();
        if (parentRect == null)
        {
            return;
        }

        movementScale = eyeSeparation;

        // Calculate new position with movement scaling
        float x = (normalizedX - 0.5f) * parentRect.rect.width * movementScale;
        float y = (normalizedY - 0.5f) * parentRect.rect.height; // Y axis uses normalizedY

        // Apply eye separation manually
        if (isLeftEye)
        {
            x += eyeSeparation / 2f * parentRect.rect.width; // Shift left eye to the right
        }
        else
        {
            x -= eyeSeparation / 2f * parentRect.rect.width; // Shift right eye to the left
        }

        // Update position
        rectTransform.anchoredPosition = new Vector2(1f - x, 1f - y);
    }
    private void OnDestroy()
    {
        if (_streamEngineDevice != null)
        {
            _streamEngineDevice.OnTobiiUserPositionGuide.RemoveListener(OnUserPositionGuide);
        }
    }
}
