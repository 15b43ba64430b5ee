/*
 * A gaze-aware menu button that grows when looked at. After 0.4 s of gaze plus Space, it opens a
 * linked big menu and closes its paired menu. Update picks target scales, alphas and positions
 * from focus, the open flag and the help timer, then eases the button and big menu toward them
 * with SmoothDamp. A big menu named "HelpWindow" closes itself when its timer runs out and shows
 * the remaining time as a shrinking progress bar. openTimedHelp opens it from code for a given
 * duration.
 */
using UnityEngine;
using Tobii.G2OM;

public class GazeAwareFrameworkMenuBtn : MonoBehaviour, IGazeFocusable
{
    private bool _hasFocus;

    public float lookedAtScale = 2.0f;
    public float openScale = 10.0f;
    public float animationDuration = 0.2f;
    public float bigMenuOpenScale = 1.0f;

    public CanvasGroup symbolsCanvasGroup;

    public Transform bigMenu;

    public GazeAwareFrameworkMenuBtn otherGazeAwareMenu; // to close it if open while the other is opening

    private Vector3 saveScale;
    private Vector3 targetScale;
    private Vector3 scaleRef;

    private float targetAlpha;
    private float targetAlphaRef;

    private Vector3 bigMenuTargetScale;
    private Vector3 bigMenuScaleRef;

    private float bigMenuTargetAlpha;
    private float bigMenuTargetAlphaRef;

    public Vector3 bigMenuStartPosition;
    public Vector3 bigMenuOpenPosition;
    private Vector3 bigMenuTargetPositionRef;
    private Vector3 bigMenuTargetPosition;

    private CanvasGroup bigMenuCanvasGroup;
    private CanvasGroup canvasGroup;

    public bool toggleOpen;

    private float gazeTime;

    private float helpWindowTime = 4.0f;
    private float helpWindowTimer;

    private float defaultHelpWindowTime = 6.0f;

    private float targetSymbolsCanvasGroupAlpha;
    private float symbolsAlphaRef;

    public Transform progressBar;
    private float saveProgressWidth;

    // Start is called before the first frame update
    void Start()
    {
        saveScale = GetComponent<Transform>().localScale;
        canvasGroup = GetComponent<CanvasGroup>();

        bigMenuCanvasGroup = bigMenu.GetComponent<CanvasGroup>();

        saveProgressWidth = progressBar.localScale.x;
    }

    // Update is called once per frame
    void Update()
    {
        // The timer counts down only until the frame it crosses zero; from then on a help window
        // is forced closed every frame.
        if (helpWindowTimer > 0)
            helpWindowTimer -= Time.deltaTime;
        else
        {
            if (bigMenu.name == "HelpWindow")
                toggleOpen = false;
        }



        // A running help timer counts as focus, so an opened help window stays open even when the
        // visitor looks away.
        if (_hasFocus || helpWindowTimer > 0)
        {
            gazeTime += Time.deltaTime;

            if (toggleOpen)
            {
                targetScale = new Vector3(openScale, openScale, 1);
                targetAlpha = 0;

                bigMenuTargetScale = new Vector3(bigMenuOpenScale, bigMenuOpenScale, bigMenuOpenScale);
                bigMenuTargetAlpha = 1;
                bigMenuTargetPosition = bigMenuOpenPosition;
            }
            else
            {
                targetScale = new Vector3(lookedAtScale, lookedAtScale, 1);
                targetAlpha = 1;

                bigMenuTargetScale = new Vector3(0,0,0);
                bigMenuTargetAlpha = 0;
                bigMenuTargetPosition = bigMenuStartPosition;
            }


        }
        else
        {
            // When the button is not focused but is open, the targets are left unchanged. A
            // non-help big menu therefore stays open until its paired menu opens and clears
            // toggleOpen.
            if (!toggleOpen)
            {
                gazeTime = 0;
                targetScale = saveScale;
                targetAlpha = 0.9f;

                bigMenuTargetScale = new Vector3(0, 0, 0);
                bigMenuTargetAlpha = 0;
                bigMenuTargetPosition = bigMenuStartPosition;
            }
                
        }

        GetComponent<Transform>().localScale = Vector3.SmoothDamp(GetComponent<Transform>().localScale, targetScale, ref scaleRef, animationDuration);
        bigMenu.localScale = Vector3.SmoothDamp(bigMenu.localScale, bigMenuTargetScale, ref bigMenuScaleRef, animationDuration);
        bigMenu.localPosition = Vector3.SmoothDamp(bigMenu.localPosition, bigMenuTargetPosition, ref bigMenuTargetPositionRef, animationDuration);
        bigMenuCanvasGroup.alpha = Mathf.SmoothDamp(bigMenuCanvasGroup.alpha, bigMenuTargetAlpha, ref bigMenuTargetAlphaRef, animationDuration / 2);

        // Checked first, so Space on an open help window closes it instead of reopening it through
        // the branch below.
        if (toggleOpen && Input.GetKeyDown(KeyCode.Space) && bigMenu.name == "HelpWindow")
        {
            toggleOpen = false;
            helpWindowTimer = 0;
        }
        else if (gazeTime > 0.4f)
        {
            if (_hasFocus && Input.GetKeyDown(KeyCode.Space))
            {
                // Needs focus plus 0.4 s of gaze; a zero helpWindowTime falls back to the 6 s
                // default.
                helpWindowTimer = helpWindowTime == 0 ? defaultHelpWindowTime : helpWindowTime;
                toggleOpen = true;
                otherGazeAwareMenu.toggleOpen = false;
            }

            targetSymbolsCanvasGroupAlpha = 1;
        }
        else
            targetSymbolsCanvasGroupAlpha = 0;

        // Symbols fade out faster (0.1 s) than they fade in (0.2 s).
        symbolsCanvasGroup.alpha = Mathf.SmoothDamp(symbolsCanvasGroup.alpha, targetSymbolsCanvasGroupAlpha, ref symbolsAlphaRef, targetSymbolsCanvasGroupAlpha == 0 ? 0.1f : 0.2f);

        canvasGroup.alpha = Mathf.SmoothDamp(canvasGroup.alpha, targetAlpha, ref targetAlphaRef, animationDuration/2);

        // Bar width is the saved width times the remaining fraction. For example, 3 s left of 6
        // gives half width, and the bar reaches zero when the timer runs out.
        progressBar.localScale = new Vector3(saveProgressWidth * (helpWindowTimer / (helpWindowTime == 0 ? defaultHelpWindowTime : helpWindowTime)), progressBar.localScale.y, progressBar.localScale.z);
         
    }

    public void GazeFocusChanged(bool hasFocus) {
        _hasFocus = hasFocus;
    }

    public void openTimedHelp(float timer)
    {
        // The duration is kept in helpWindowTime, so later Space-opens and the progress bar reuse
        // it.
        helpWindowTimer = helpWindowTime = timer;

        toggleOpen = true;
        otherGazeAwareMenu.toggleOpen = false;

    }

    /// <summary>
    /// Straight line through (x1, y1) and (x2, y2); for example, Map(5, 0, 10, 0, 100) gives 50.
    /// Equal x1 and x2 divide by zero.
    /// </summary>
    public float Map(float x, float x1, float x2, float y1, float y2)
    {
        float m = (y2 - y1) / (x2 - x1);
        float c = y1 - m * x1;

        return m * x + c;
    }
}
