/*
 * Slides a HUD panel between a closed top offset (-0.66) and an open one (-0.24), and runs a dwell
 * countdown after opening. Opening starts a 1 s timer that fills dwellImage from 0 to 1. If the
 * timer expires while open, OnOpen fires. isGazedAt is copied from the DisplayGlass every frame.
 */
using System.Timers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HudHandler : MonoBehaviour
{
    RectTransform rectTransform;
    [SerializeField] DisplayGlass displayGlass;
    [SerializeField] Image dwellImage;
    public bool isGazedAt;


    Vector2 targetOffset;
    Vector2 refOffset;
    Vector2 _saveOffsetMax;

    float dwellTimer;
    bool bOpen;


    float smoothing = 0.2f;
    float dwellTime = 1.0f;

    public UnityEvent OnOpen;

    // Start is called before the first frame update
    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        _saveOffsetMax = rectTransform.offsetMax;
        targetOffset= new Vector2(_saveOffsetMax.x, -0.66f);
    }

    // Update is called once per frame
    void Update()
    {
        rectTransform.offsetMax = Vector2.SmoothDamp(rectTransform.offsetMax, targetOffset, ref refOffset, smoothing);
       isGazedAt = displayGlass.isGazedAt;

       if (dwellTimer > 0)
        {
        
            dwellTimer -= Time.deltaTime;
            dwellImage.fillAmount=1.0f- (dwellTimer / dwellTime);
        }
       // The timer goes negative only on the frame it expires and is then reset to 0, so OnOpen
       // fires once per opening. Closing sets the timer to 0 without firing.
       if(dwellTimer<0.0f)
        {
            dwellTimer = 0;
            dwellImage.fillAmount = 1.0f;

            if (bOpen)
            {
                OnOpen.Invoke();
            }
     
        }
    }

    public void Open(bool state)
    {
        // Repeated calls with the same state are ignored, so the per-frame caller does not restart
        // the timer.
        if (bOpen == state)
        {
            return;
        }

        bOpen = state;

       targetOffset = state ? new Vector2(_saveOffsetMax.x, -0.24f) : new Vector2(_saveOffsetMax.x, -0.66f);
       dwellTimer = state?dwellTime:0.0f;
    }
}
