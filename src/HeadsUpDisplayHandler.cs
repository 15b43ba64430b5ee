/*
 * Animates a dashboard outline while it or the linked HUD panel is looked at, and asks that panel
 * to open after steady gaze. GazeFocusChanged records this object's own focus. Each Update
 * combines that focus with the panel's flag, eases the outline's scale and brightness toward their
 * targets, and counts dwell time. The panel's Open is called every frame with whether 0.7 s of
 * continuous gaze has passed.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using Tobii.G2OM;

public class HeadsUpDisplayHandler : MonoBehaviour, IGazeFocusable
{
    [SerializeField] Image dashBoardOutline;
    [SerializeField]float growFactor=1.02f;
    [SerializeField] float glowFactor = 1.02f;
    float smoothing = 0.2f;
    float dwellTime = 0.7f;


    public bool _isGazedAt;
    public bool _isGazedAtAll;
    Color _saveColor;
    Vector3 _saveScale;

    Vector3 refScale;
    float refGlow;

    float currentGlowFactor;

    float dwellTimeCounter;

    bool dwellTimeReached;

    Material material;

    [SerializeField] HudHandler hudHandler;
    // Start is called before the first frame update
    void Start()
    {
        material = dashBoardOutline.material;
        // The base colour is opaque white, so the tint runs from currentGlowFactor times white.
        // The image's own colour is not kept.
        _saveColor =new Color(1, 1, 1);
        _saveScale =dashBoardOutline.GetComponent<RectTransform>().localScale;
    }

    // Update is called once per frame
    void Update()
    {
        _isGazedAtAll = _isGazedAt || hudHandler.isGazedAt;        
      // x and y grow by growFactor while z stays. SmoothDamp keeps its velocity in refScale.
      dashBoardOutline.GetComponent<RectTransform>().localScale = Vector3.SmoothDamp(dashBoardOutline.GetComponent<RectTransform>().localScale, _isGazedAtAll ? new Vector3(_saveScale.x* growFactor, _saveScale.y * growFactor, _saveScale.z):_saveScale, ref refScale, smoothing);

        float targetGlow = _isGazedAtAll ? glowFactor : 1.0f;
        // currentGlowFactor starts at 0, so the outline eases in from black over the first frames.
        currentGlowFactor = Mathf.SmoothDamp(currentGlowFactor, targetGlow, ref refGlow, smoothing);
        material.color = new Color(_saveColor.r * currentGlowFactor, _saveColor.g * currentGlowFactor, _saveColor.b * currentGlowFactor, _saveColor.a);
        // Every frame the image gets a fresh copy of the tinted template. The previous copy is
        // destroyed first unless it is the template itself, so one copy stays alive.
        if (dashBoardOutline.material != material) Destroy(dashBoardOutline.material);
        dashBoardOutline.material = new Material(material);

        if (_isGazedAtAll)
        {
            dwellTimeCounter += Time.deltaTime;
        }
        else
        {
            dwellTimeCounter = 0; 
        }

        // Reached only by continuous gaze, because any frame without gaze resets the counter to 0.
        if (dwellTimeCounter >= dwellTime)
        {
            dwellTimeReached = true;
        }
        else
        {
            dwellTimeReached = false;
        }

        // Called every frame. HudHandler.Open returns early when the state has not changed.
        hudHandler.Open(dwellTimeReached);

    }

    public void GazeFocusChanged(bool hasFocus)
    {
         _isGazedAt = hasFocus;
    }

   
}
