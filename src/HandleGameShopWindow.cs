/*
 * Opens and closes a gaze-driven store window by easing its scale toward one or zero. It fades the
 * window in and out depending on whether the window or any child video thumbnail has gaze focus.
 * With the default fadeSpeed, fading in uses a 0.3 s smooth time and fading out uses 3 s. Update
 * turns on auto scrolling only once the window is fully open, closes the window again after it has
 * faded out, and slightly enlarges the inner browser window while it is looked at.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(CanvasGroup))]
public class HandleGameShopWindow : MonoBehaviour
{
	/// <summary>
	/// Starts at zero, so the window stays collapsed until OnOpen(true) is called.
	/// </summary>
	private Vector3 targetScale = new Vector3(0f, 0f, 0f);
	private bool bOpen = false;
	public AutoScrollHandler autoScrollHandler;

	private RectTransform rectTransform;
	private Vector3 refScale;

	private float smoothing = 0.2f;
	public float fadeSpeed = 3f;
	public GameStoreExplorerWindow window;
	private Vector3 refWindowScale;
	private Vector3 saveWindowScale;
	private float windowSmoothing = 0.05f;
	private Vector3 windowScaleFactor = new Vector3(1.02f, 1.02f, 1.02f);

	private CanvasGroup canvasGroup;
	private float refCanvasAlpha;
	private float lookAwayTimer = 0f;

	void Start()
	{
		rectTransform = GetComponent<RectTransform>();
		canvasGroup = GetComponent<CanvasGroup>();
		// The browser window's scale at start is its resting scale. Looking at the window targets
		// 1.02 times this scale.
		saveWindowScale = window.GetComponent<RectTransform>().localScale;
	}

	void Update()
	{
		rectTransform.localScale = Vector3.SmoothDamp(rectTransform.localScale, targetScale, ref refScale, smoothing);
		autoScrollHandler.bEnabled = rectTransform.localScale.x > 0.99f;

		// Switch on/off the automatic scrolling
		if (rectTransform.localScale.x > 0.99f)
		{
			autoScrollHandler.bEnabled = true;
			// A fully open window whose alpha has dropped below 0.1 closes itself.
			if (canvasGroup.alpha < 0.1f)
			{
				OnOpen(false);
			}
		}
		else
		{
			autoScrollHandler.bEnabled = false;
		}

		// Check if anything is being looked at
		bool bLookingAt = delayLookAwayBySeconds(0.5f);

		//Update the transparency of Game Store
		canvasGroup.alpha = Mathf.SmoothDamp(canvasGroup.alpha, bLookingAt ? 1 : 0, ref refCanvasAlpha, bLookingAt ? fadeSpeed / 10 : fadeSpeed);

		//Update the scale of the store browser window when not looking at it.
		Vector3 targetWindowScale = new Vector3(
			bLookingAt == false ? saveWindowScale.x : saveWindowScale.x * windowScaleFactor.x,
			bLookingAt == false ? saveWindowScale.y : saveWindowScale.y * windowScaleFactor.y,
			bLookingAt == false ? saveWindowScale.z : saveWindowScale.z * windowScaleFactor.z);

		window.GetComponent<RectTransform>().localScale = Vector3.SmoothDamp(window.GetComponent<RectTransform>().localScale, targetWindowScale, ref refWindowScale, windowSmoothing);
	}

	/// <summary>
	/// Returns true while something has focus, and for the given number of seconds after focus is
	/// lost. With 0.5, someone who looked away 0.3 s ago still counts as looking; from 0.5 s on,
	/// they do not.
	/// </summary>
	private bool delayLookAwayBySeconds(float seconds)
	{
		// If window is being looked at
		if (IsAnythingBeingLookedAt() == true)
		{
			lookAwayTimer = 0.0f;
			return true;
		}

		// Wait for a bit after something has lost focus
		lookAwayTimer += Time.deltaTime;
		if (lookAwayTimer >= seconds)
		{
			return false;
		}

		return true;
	}
	/// <summary>
	/// Checks the window first, then every child GazeVideoThumbnail, including inactive ones. The
	/// first one found with focus ends the search.
	/// </summary>
	public bool IsAnythingBeingLookedAt()
	{
		if (window.hasFocus == true)
		{
			return true;
		}
		// iterate thumbnails
		GazeVideoThumbnail[] myScripts = GetComponentsInChildren<GazeVideoThumbnail>(true);
		foreach (var script in myScripts)
		{
			if (script.hasFocus == true)
			{
				return true;
			}
		}

		return false;
	}


	public void OnOpen(bool state)
	{
		bOpen = state;
		this.targetScale = state ? Vector3.one : Vector3.zero;
	}
}
