/*
 * Drives the design guide scene's settings panel. Sliders and toggles pass their values to the
 * PlateHandler on every plate, or only on the selected plate, and slider, gaze bubble and
 * grid-drag changes are saved to PlayerPrefs under DesignGuide keys. Start waits for the gaze
 * bubble handler, applies the configured theme, restores saved values when persistent scene
 * settings are on, and pushes the slider values to the plates. Selecting a plate records its index
 * and fires an animator trigger. ChangePlateNo then moves the selected plate to the origin and
 * parks the others off to the side.
 */
using UnityEngine;
using UnityEngine.UI;
using Tobii.GameIntegration.Net;
using UICoroutine = System.Collections.IEnumerator;

public class HandleDesignGuideUI : MonoBehaviour
{
	/// <summary>
	/// Plate roots, indexed by plate number. Every plate needs a PlateHandler, because calls go
	/// straight through GetComponent. Plate 0 is the one whose position follows the saved grid drag
	/// offset.
	/// </summary>
	public GameObject[] plates;
	/// <summary>
	/// Index into plates of the plate that receives slider changes when mirroring is off. It starts
	/// at 0, and only OnPlateButtonPressed changes it.
	/// </summary>
	private int _targetPlateNo = 0;
	public Animator plateCanvasAnimator;

	/// <summary>
	/// Taken from the singleton in Start. OnOnePointCalibrateButtonClicked depends on it being set.
	/// </summary>
	private StreamEngineDevice streamEngineDevice;

	public enum InteractionMode
	{
		Default,
		Dwell,
		Key,
		Voice
	}

	[SerializeField]
	private ChangeThemeVirtualDisplay virtualDisplay;
	[SerializeField]
	private ChangeThemeToolBar toolBar;
	[SerializeField]
	private ChangeThemeToolBar advancedToolBar;
	[SerializeField]
	private ChangeThemeToolBar ivtToolBar;
	[SerializeField]
	private ChangeTheme changeTheme;
	[SerializeField]
	private GameObject advancedToolBarToggleGameObject;

	[SerializeField]
	private GameObject helpPopupPrefab;

	private UICoroutine Start()
	{
		streamEngineDevice = Singleton<StreamEngineDevice>.Instance;

		// Polls once per frame until the gaze bubble handler reports ready. Nothing below,
		// including the OnCheck and SetSizeInCM calls, runs before then.
		while (!gazeBubbleHandler.isReady)
		{
			yield return null;
		}

		// The eye openness panel is shown only when the connected device supports eye openness.
		eyeOpennessPanel.SetActive(streamEngineDevice.IsEyeOpennessSupported);

		// The theme is read from the loaded config on each start. OnThemeChange then recolours the
		// virtual display, the plates and all three toolbars to match.
		changeTheme.SetTheme(Singleton<ConfigurationManager>.Instance.LoadedConfig.ConfigConfiguration.UseLightTheme);
		OnThemeChange(Singleton<ConfigurationManager>.Instance.LoadedConfig.ConfigConfiguration.UseLightTheme);

		DesignGuideConfiguration config = Singleton<ConfigurationManager>.Instance.LoadedConfig.DesignGuideConfiguration;
		// Saved values are restored only when persistent scene settings are on. A missing key
		// leaves that control at its scene value, and that value is still pushed to the plates
		// below.
		if (config.PersistentSceneSettings)
		{
			if (PlayerPrefs.HasKey("DesignGuideButtonScale"))
			{
				sliderButtonScale.value = PlayerPrefs.GetFloat("DesignGuideButtonScale");
			}
			if (PlayerPrefs.HasKey("DesignGuideGazeTargetXScale"))
			{
				sliderGazeTargetXScale.value = PlayerPrefs.GetFloat("DesignGuideGazeTargetXScale");
			}
			if (PlayerPrefs.HasKey("DesignGuideGazeTargetYScale"))
			{
				sliderGazeTargetYScale.value = PlayerPrefs.GetFloat("DesignGuideGazeTargetYScale");
			}
			if (PlayerPrefs.HasKey("DesignGuideButtonXSpread"))
			{
				sliderXButtonSpread.value = PlayerPrefs.GetFloat("DesignGuideButtonXSpread");
			}
			if (PlayerPrefs.HasKey("DesignGuideButtonYSpread"))
			{
				sliderYButtonSpread.value = PlayerPrefs.GetFloat("DesignGuideButtonYSpread");
			}
			if (PlayerPrefs.HasKey("DesignGuideGazeBubble"))
			{
				// The flag is stored as 1 or 0, so any other stored int reads as off. Both the
				// handler and the toggle are set, so the checkbox shows the restored state.
				gazeBubbleHandler.OnCheck(PlayerPrefs.GetInt("DesignGuideGazeBubble") == 1);
				gazeBubbleToggle.isOn = PlayerPrefs.GetInt("DesignGuideGazeBubble") == 1;
			}
			if (PlayerPrefs.HasKey("DesignGuideGazeAreaSize"))
			{
				gazeBubbleHandler.SetSizeInCM(PlayerPrefs.GetFloat("DesignGuideGazeAreaSize"));
			}
			// Only the X key is checked. OnGridDragging always writes X and Y together, so Y
			// exists whenever X does.
			if (PlayerPrefs.HasKey("DesignGuideGridDragOffsetX"))
			{
				plates[0].transform.position = new Vector3(
				PlayerPrefs.GetFloat("DesignGuideGridDragOffsetX"),
				PlayerPrefs.GetFloat("DesignGuideGridDragOffsetY"),
				plates[0].transform.position.z);
			}
		}

		// Whatever the sliders now hold, restored or not, is applied. It goes to every plate when
		// mirroring is on, and otherwise only to the plate at _targetPlateNo, which is still 0
		// here.
		if (Singleton<ConfigurationManager>.Instance.LoadedConfig.DesignGuideConfiguration.MirrorSettingsInAllViews)
		{
			for (int i = 0; i < plates.Length; i++)
			{
				plates[i].GetComponent<PlateHandler>().OnSliderIconScaleChanged(sliderButtonScale.value);
				plates[i].GetComponent<PlateHandler>().OnSliderXButtonSpreadChanged(sliderXButtonSpread.value);
				plates[i].GetComponent<PlateHandler>().OnSliderYButtonSpreadChanged(sliderYButtonSpread.value);
				plates[i].GetComponent<PlateHandler>().OnSliderColliderXScaleChanged(sliderGazeTargetXScale.value);
				plates[i].GetComponent<PlateHandler>().OnSliderColliderYScaleChanged(sliderGazeTargetYScale.value);
			}
		}
		else
		{
			plates[_targetPlateNo].GetComponent<PlateHandler>().OnSliderIconScaleChanged(sliderButtonScale.value);
			plates[_targetPlateNo].GetComponent<PlateHandler>().OnSliderXButtonSpreadChanged(sliderXButtonSpread.value);
			plates[_targetPlateNo].GetComponent<PlateHandler>().OnSliderYButtonSpreadChanged(sliderYButtonSpread.value);
			plates[_targetPlateNo].GetComponent<PlateHandler>().OnSliderColliderXScaleChanged(sliderGazeTargetXScale.value);
			plates[_targetPlateNo].GetComponent<PlateHandler>().OnSliderColliderYScaleChanged(sliderGazeTargetYScale.value);
		}

		// The saved grid offset is written to plate 0 again after the plates have received their
		// slider values. This makes it the last position set on plate 0 during Start.
		if (config.PersistentSceneSettings && PlayerPrefs.HasKey("DesignGuideGridDragOffsetX"))
		{
			plates[0].transform.position = new Vector3(
			PlayerPrefs.GetFloat("DesignGuideGridDragOffsetX"),
			PlayerPrefs.GetFloat("DesignGuideGridDragOffsetY"),
			plates[0].transform.position.z);
		}

		// The advanced toolbar toggle is visible only in advanced mode.
		advancedToolBarToggleGameObject.SetActive(config.UseAdvancedMode);
    }

	/// <summary>
	/// Restored from PlayerPrefs in Start and read there to set up the plates. Later changes arrive
	/// through the Vector2 handlers below, which take their values from the argument, not from
	/// these sliders.
	/// </summary>
	public Slider sliderButtonScale;
	public Slider sliderGazeTargetXScale;
	public Slider sliderGazeTargetYScale;
	public Slider sliderXButtonSpread;
	public Slider sliderYButtonSpread;

	public Toggle gazeBubbleToggle;
	public GazeBubbleHandler gazeBubbleHandler;

	public static bool showColliders = false;

	public static InteractionMode interactionMode = InteractionMode.Default;
    public RectTransform mainRectTransform;

    private void Update()
    {
        // Runs each frame, but only when a scene handler with a navigation pane exists and the
        // config lists more than one scene. The main panel's y anchor is then 180 while the pane's
        // parent is active and 12 otherwise; x is kept.
        if (Singleton<SceneHandler>.Instance && Singleton<SceneHandler>.Instance.naviPane && Singleton<ConfigurationManager>.Instance.LoadedConfig.SceneOrder.Count > 1)
        {
            mainRectTransform.anchoredPosition= new Vector2(mainRectTransform.anchoredPosition.x, 
                Singleton<SceneHandler>.Instance.naviPane.transform.parent.gameObject.activeSelf ? 180:12);
        }
    }

    /// <summary>
    /// Applies the gaze bubble state and stores it as 1 or 0, the form Start reads back.
    /// </summary>
    public void OnGazeBubbleCheckboxPress(bool state)
	{
		gazeBubbleHandler.OnCheck(state);
		PlayerPrefs.SetInt("DesignGuideGazeBubble", state ? 1 : 0);
	}

	/// <summary>
	/// Only the x component is used, both as the size in centimetres and as the saved value.
	/// </summary>
	public void OnGazeAreaSizeSliderChanged(Vector2 val)
	{
		gazeBubbleHandler.SetSizeInCM(val.x);
		PlayerPrefs.SetFloat("DesignGuideGazeAreaSize", val.x);
	}

	/// <summary>
	/// Uses scale.x only. It goes to all plates or only the selected one, depending on the mirror
	/// setting, and is then saved for Start.
	/// </summary>
	public void OnSliderIconScaleChanged(Vector2 scale)
	{
		if (Singleton<ConfigurationManager>.Instance.LoadedConfig.DesignGuideConfiguration.MirrorSettingsInAllViews)
		{
			for (int i = 0; i < plates.Length; i++)
			{
				plates[i].GetComponent<PlateHandler>().OnSliderIconScaleChanged(scale.x);
			}
		}
		else
		{
			plates[_targetPlateNo].GetComponent<PlateHandler>().OnSliderIconScaleChanged(scale.x);
		}

		PlayerPrefs.SetFloat("DesignGuideButtonScale", scale.x);
	}

	/// <summary>
	/// Sets X spread from spread.x and Y spread from spread.y on all plates or only the selected
	/// one, then saves both.
	/// </summary>
	public void OnSliderButtonSpreadChanged(Vector2 spread)
	{
		if (Singleton<ConfigurationManager>.Instance.LoadedConfig.DesignGuideConfiguration.MirrorSettingsInAllViews)
		{
			for (int i = 0; i < plates.Length; i++)
			{
				plates[i].GetComponent<PlateHandler>().OnSliderXButtonSpreadChanged(spread.x);
				plates[i].GetComponent<PlateHandler>().OnSliderYButtonSpreadChanged(spread.y);
			}
		}
		else
		{
			plates[_targetPlateNo].GetComponent<PlateHandler>().OnSliderXButtonSpreadChanged(spread.x);
			plates[_targetPlateNo].GetComponent<PlateHandler>().OnSliderYButtonSpreadChanged(spread.y);
		}

		PlayerPrefs.SetFloat("DesignGuideButtonXSpread", spread.x);
		PlayerPrefs.SetFloat("DesignGuideButtonYSpread", spread.y);

		// The icon scale follows the X spread as spread.x / 13. For example, a spread.x of 26
		// gives an icon scale of 2, and 6.5 gives 0.5.
		if (Singleton<ConfigurationManager>.Instance.LoadedConfig.DesignGuideConfiguration.MirrorSettingsInAllViews)
		{
			for (int i = 0; i < plates.Length; i++)
			{
				plates[i].GetComponent<PlateHandler>().OnSliderIconScaleChanged(spread.x / 13f);
			}
		}
		else
		{
			plates[_targetPlateNo].GetComponent<PlateHandler>().OnSliderIconScaleChanged(spread.x / 13f);
		}

		// This overwrites the button scale that OnSliderIconScaleChanged saves. Whichever of the
		// two handlers ran last decides the scale Start restores.
		PlayerPrefs.SetFloat("DesignGuideButtonScale", spread.x / 13f);
	}

	/// <summary>
	/// Shown only while a spread drag or a display-scale drag is in progress. Both drag-state
	/// handlers switch this same object.
	/// </summary>
	public GameObject ruler;

	public void OnIconSpreadDragStateChanged(bool state)
	{
		ruler.SetActive(state);
	}

	public void OnDisplayScaleDragStateChanged(bool state)
	{
		ruler.SetActive(state);
	}

	/// <summary>
	/// Gaze target collider size. The x and y scales are applied separately and saved under their
	/// own keys.
	/// </summary>
	public void OnSliderColliderScaleChanged(Vector2 scale)
	{
		if (Singleton<ConfigurationManager>.Instance.LoadedConfig.DesignGuideConfiguration.MirrorSettingsInAllViews)
		{
			for (int i = 0; i < plates.Length; i++)
			{
				plates[i].GetComponent<PlateHandler>().OnSliderColliderXScaleChanged(scale.x);
				plates[i].GetComponent<PlateHandler>().OnSliderColliderYScaleChanged(scale.y);
			}
		}
		else
		{
			plates[_targetPlateNo].GetComponent<PlateHandler>().OnSliderColliderXScaleChanged(scale.x);
			plates[_targetPlateNo].GetComponent<PlateHandler>().OnSliderColliderYScaleChanged(scale.y);
		}

		PlayerPrefs.SetFloat("DesignGuideGazeTargetXScale", scale.x);
		PlayerPrefs.SetFloat("DesignGuideGazeTargetYScale", scale.y);
	}

	/// <summary>
	/// Sets the static showColliders flag on HandleAcuuracyAndPrecisionUI for as long as the
	/// collider-scale drag is active.
	/// </summary>
	public void OnColliderScaleDragStateChanged(bool state)
	{
		HandleAcuuracyAndPrecisionUI.showColliders = state;
	}

	public void OnHelpButtonPressed()
	{
		// Each press creates a new popup under this object. SetParent with false keeps the local
		// values, and then the popup is placed at the parent's origin with unit scale.
		GameObject helpPopup = Instantiate<GameObject>(helpPopupPrefab, transform);
		helpPopup.transform.SetParent(transform, false);
		helpPopup.transform.localPosition = new Vector3(0f, 0f, 0f);
		helpPopup.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	/// <summary>
	/// The bool argument is ignored. Each of these checkbox handlers sets the static mode on
	/// HandleAcuuracyAndPrecisionUI whether the box was checked or unchecked.
	/// </summary>
	public void OnDefaultCheckboxPress(bool state)
	{
		HandleAcuuracyAndPrecisionUI.interactionMode = HandleAcuuracyAndPrecisionUI.InteractionMode.Default;
	}

	public void OnDwellCheckboxPress(bool state)
	{
		HandleAcuuracyAndPrecisionUI.interactionMode = HandleAcuuracyAndPrecisionUI.InteractionMode.Dwell;
	}

	public void OnKeyCheckboxPress(bool state)
	{
		HandleAcuuracyAndPrecisionUI.interactionMode = HandleAcuuracyAndPrecisionUI.InteractionMode.Key;
	}

	public int GetTargetPlateNo()
	{
		return _targetPlateNo;
	}

	/// <summary>
	/// Pressing the current plate does nothing. Otherwise the index changes at once and the
	/// StartTransition trigger fires, but the plates stay where they are until ChangePlateNo runs.
	/// </summary>
	public void OnPlateButtonPressed(int b)
	{
		if (b == _targetPlateNo)
		{
			return;
		}

		_targetPlateNo = b;
		plateCanvasAnimator.SetTrigger("StartTransition");
	}

    public GameObject eyeOpennessPanel;

	/// <summary>
	/// Puts the target plate at the world origin and every other plate at x = -1000, so only one
	/// plate is in place. Any dragged offset on plate 0 is replaced until Align restores it.
	/// </summary>
	public void ChangePlateNo()
	{
		for (int i = 0; i < plates.Length; i++)
		{
			plates[i].transform.position = (i == _targetPlateNo) ? Vector3.zero : new Vector3(-1000f, 0f, 0f);
		}
	}

	/// <summary>
	/// Acts only when plate 0 is selected. If no offset has been saved, plate 0 keeps its current
	/// position.
	/// </summary>
	public void Align()
	{
		if (_targetPlateNo == 0)
		{
			Vector3 origPos = PlayerPrefs.HasKey("DesignGuideGridDragOffsetX") ? new Vector3(
				PlayerPrefs.GetFloat("DesignGuideGridDragOffsetX"),
				PlayerPrefs.GetFloat("DesignGuideGridDragOffsetY"),
				plates[0].transform.position.z) : plates[0].transform.position;

			plates[0].transform.position = origPos;
		}
	}

	public void OnCalibrateButtonClicked()
	{
		if (Singleton<SceneHandler>.Instance != null)
		{
			Singleton<SceneHandler>.Instance.ChangeSceneByName("Gaze Calibration");
		}
	}

	/// <summary>
	/// Sets the one-point flag on the device before switching to the calibration scene. Without a
	/// SceneHandler, neither step happens.
	/// </summary>
	public void OnOnePointCalibrateButtonClicked()
	{
		if (Singleton<SceneHandler>.Instance != null)
		{
			streamEngineDevice.ForceOnePointCalibration = true;
			Singleton<SceneHandler>.Instance.ChangeSceneByName("Gaze Calibration");
		}
	}

	/// <summary>
	/// Saves the dragged grid position. Start and Align read it back for plate 0.
	/// </summary>
	public void OnGridDragging(Vector3 pos)
	{
		PlayerPrefs.SetFloat("DesignGuideGridDragOffsetX", pos.x);
		PlayerPrefs.SetFloat("DesignGuideGridDragOffsetY", pos.y);
	}

	public void OnToggleAdvancedInteractionsToolBar(bool state)
	{
		advancedToolBar.gameObject.SetActive(state);
	}

	/// <summary>
	/// Plates without a ChangeThemePlate are skipped. The virtual display and all three toolbars
	/// are always updated.
	/// </summary>
	public void OnThemeChange(bool light)
	{
		virtualDisplay.OnThemeChange(light);

		for (int i = 0; i < plates.Length; i++)
		{
			if (plates[i].GetComponent<ChangeThemePlate>() != null)
			{
				plates[i].GetComponent<ChangeThemePlate>().ChangeTheme(light);
			}
		}

		toolBar.ChangeTheme(light);
		advancedToolBar.ChangeTheme(light);
		ivtToolBar.ChangeTheme(light);
	}
}
