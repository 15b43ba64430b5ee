/*
 * Runs a gaze-driven side panel. It slides to openPosition and brightens once gaze dwells on it or
 * on one of its lighting buttons, and slides back and dims otherwise. While a lighting button has
 * focus, the light previews that button's colour. SelectLightingProfile keeps the chosen colour
 * and forces the panel shut until it has nearly returned to its resting position.
 */
using Tobii.G2OM;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
[RequireComponent(typeof(RectTransform))]
public class GazeSidePanel : MonoBehaviour, IGazeFocusable
{
    public GazeAwareUnityButton[] lightingProfileButtons;
    public UnityEngine.Light light;
    public Vector2 openPosition = new Vector2(0, 200);
    
    /// <summary>
    /// Matched to lightingProfileButtons by index, so it needs at least as many entries as there
    /// are buttons.
    /// </summary>
    public Color[] lightingProfileColours;

    private RectTransform rectTransform;
    private bool hasFocus;
    private Vector2 saveAnchorPosition;
    private Vector2 targetAnchorPosition;
    private Vector2 refVel;

    private Color profileColor = Color.white;

    public float dwellTime = 0.5f;

    private CanvasGroup canvasGroup;
    private float openSpeed = 0.1f;
    private float targetAlpha = 0.5f;
    private float refAlpha = 0.0f;
    private float alphaSpeed = 0.5f;
    private float dwellTimer = 0;

    private bool closeNow = false;
    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        targetAnchorPosition = saveAnchorPosition = rectTransform.anchoredPosition;
        canvasGroup = GetComponent<CanvasGroup>();
    }

    private void Update()
    {
        bool aLightingButtonIsFocused = false;
        for (int i = 0; i < lightingProfileButtons.Length; i++)
        {
            if (lightingProfileButtons[i].HasFocus)
            {
                aLightingButtonIsFocused = true;

                // Only the first focused button in array order sets the preview colour.
                light.color = lightingProfileColours[i];

                break;
            }
        }

        if (!aLightingButtonIsFocused)
        {
            light.color = profileColor;
        }

        // After a selection, closeNow lets only gaze on the panel itself keep it open, so the
        // panel closes even while the eyes rest on a button.
        if (hasFocus || (aLightingButtonIsFocused && !closeNow))
        {
            dwellTimer += Time.deltaTime;
            if (dwellTimer > dwellTime)
            {
                Open(true);
            }

            targetAlpha = 1f;
        }
        else
        {
            dwellTimer = 0;
            Open(false);
            targetAlpha = 0.2f;
        }

        // closeNow clears once the panel's y is no more than 10 units below its saved resting y.
        if (rectTransform.anchoredPosition.y >= saveAnchorPosition.y - 10.0f)
        {
            closeNow = false;
        }

        rectTransform.anchoredPosition = Vector2.SmoothDamp(rectTransform.anchoredPosition, targetAnchorPosition, ref refVel, openSpeed);
        canvasGroup.alpha = Mathf.SmoothDamp(canvasGroup.alpha, targetAlpha, ref refAlpha, alphaSpeed);

        // disable the lighting profile buttons if panel is closed
        for (int i = 0; i < lightingProfileButtons.Length; i++)
        {
            // Each button's collider is enabled only while the panel's y is below openPosition.y
            // plus 10.
            lightingProfileButtons[i].GetComponent<BoxCollider>().enabled = rectTransform.anchoredPosition.y < openPosition.y + 10f;
        }
    }

    public void Open(bool state)
    {
        targetAnchorPosition = state ? openPosition : saveAnchorPosition;
    }

    public void SelectLightingProfile(int profileNo)
    {
        profileColor = lightingProfileColours[profileNo];

        closeNow = true;
    }

    public void FadeAll(bool state)
    {
        targetAlpha = state ? 1f : 0.2f;
    }

    public void GazeFocusChanged(bool hasFocus)
    {
        this.hasFocus = hasFocus;
    }
}
