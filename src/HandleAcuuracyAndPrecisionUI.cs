/*
 * Drives the settings panel of the accuracy-and-precision scene. Sliders push button scale, button
 * spread and gaze-target (collider) scale onto each plate's PlateHandler, and every change is also
 * written to PlayerPrefs. Start is a coroutine that waits for the gaze bubble handler, applies the
 * configured theme, restores saved values when PersistentSceneSettings is on, and then pushes the
 * slider values to the plates. MirrorSettingsInAllViews decides whether a change reaches every
 * plate or only the selected one. The static showColliders and interactionMode are read each frame
 * by HandleButtonCollider and ImageSequenceButtonHandler.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HandleAcuuracyAndPrecisionUI : MonoBehaviour
{
    /// <summary>
    /// Plate 0 is the only plate whose dragged position is saved and restored.
    /// </summary>
    public GameObject[] plates;

    public Animator plateCanvasAnimator;

    /// <summary>
    /// Index into plates for the selected plate. It starts at 0 and is changed only by
    /// OnPlateButtonPressed.
    /// </summary>
    private int _targetPlateNo = 0;

    [SerializeField]
    private ChangeThemeVirtualDisplay virtualDisplay;

    [SerializeField]
    private ChangeThemeToolBar toolBar;

    [SerializeField]
    private ChangeThemeToolBar toolBar2;

    [SerializeField]
    private ChangeTheme changeTheme;

    public Slider sliderButtonScale;

    public Slider sliderGazeTargetXScale;

    public Slider sliderGazeTargetYScale;

    public Slider sliderXButtonSpread;

    public Slider sliderYButtonSpread;

    public Toggle gazeBubbleToggle;

    public GazeBubbleHandler gazeBubbleHandler;

    /// <summary>
    /// Static, so a single value is shared by every button and outlives this component.
    /// </summary>
    public static bool showColliders = false;

    public enum InteractionMode
    {
        Default,
        Dwell,
        Key,
        Voice
    }

    /// <summary>
    /// Static mode that decides how buttons are selected.
    /// </summary>
    public static InteractionMode interactionMode = InteractionMode.Default;

    public RectTransform mainRectTransform;
    public GameObject ruler;

    IEnumerator Start()
    {
        StreamEngineDevice ense = Singleton<StreamEngineDevice>.Instance;

        // Prevent race conditions with GazeBubbleHandler Initialisation
        while (!gazeBubbleHandler.isReady)
        {
            // Checks once per frame until the bubble handler reports it is ready, because the
            // restore below calls into it.
            yield return null;
        }

        // The theme component is switched first, and then the virtual display, plates and toolbars
        // are themed through OnThemeChange.
        changeTheme.SetTheme(Singleton<ConfigurationManager>.Instance.LoadedConfig.ConfigConfiguration.UseLightTheme);
        OnThemeChange(Singleton<ConfigurationManager>.Instance.LoadedConfig.ConfigConfiguration.UseLightTheme);

        // Each value is restored only if its key exists, so on a first run the sliders keep the
        // values set in the scene.
        if (Singleton<ConfigurationManager>.Instance.LoadedConfig.AccuracyAndPrecisionConfiguration.PersistentSceneSettings)
        {
            if (PlayerPrefs.HasKey("AccuracyAndPrecisionButtonScale"))
            {
                sliderButtonScale.value = PlayerPrefs.GetFloat("AccuracyAndPrecisionButtonScale");
            }
            if (PlayerPrefs.HasKey("AccuracyAndPrecisionGazeTargetXScale"))
            {
                sliderGazeTargetXScale.value = PlayerPrefs.GetFloat("AccuracyAndPrecisionGazeTargetXScale");
            }
            if (PlayerPrefs.HasKey("AccuracyAndPrecisionGazeTargetYScale"))
            {
                sliderGazeTargetYScale.value = PlayerPrefs.GetFloat("AccuracyAndPrecisionGazeTargetYScale");
            }
            if (PlayerPrefs.HasKey("AccuracyAndPrecisionButtonXSpread"))
            {
                sliderXButtonSpread.value = PlayerPrefs.GetFloat("AccuracyAndPrecisionButtonXSpread");
            }
            if (PlayerPrefs.HasKey("AccuracyAndPrecisionButtonYSpread"))
            {
                sliderYButtonSpread.value = PlayerPrefs.GetFloat("AccuracyAndPrecisionButtonYSpread");
            }
            if (PlayerPrefs.HasKey("AccuracyAndPrecisionGazeBubble"))
            {
                // The bubble handler is set directly as well as the toggle, so the bubble state
                // does not depend on the toggle's event firing.
                gazeBubbleHandler.OnCheck(PlayerPrefs.GetInt("AccuracyAndPrecisionGazeBubble") == 1);
                gazeBubbleToggle.isOn = PlayerPrefs.GetInt("AccuracyAndPrecisionGazeBubble") == 1;
            }
            if (PlayerPrefs.HasKey("AccuracyAndPrecisionGazeAreaSize"))
            {
                gazeBubbleHandler.SetSizeInCM(PlayerPrefs.GetFloat("AccuracyAndPrecisionGazeAreaSize"));
            }
            if (PlayerPrefs.HasKey("AccuracyAndPrecisionGridDragOffsetX"))
            {
                // The Y offset is read whenever the X key exists, because OnGridDragging always
                // saves both together.
                plates[0].transform.position = new Vector3(PlayerPrefs.GetFloat("AccuracyAndPrecisionGridDragOffsetX"), PlayerPrefs.GetFloat("AccuracyAndPrecisionGridDragOffsetY"), plates[0].transform.position.z);
            }
        }

        // Setting initial values for the plates

        if (Singleton<ConfigurationManager>.Instance.LoadedConfig.AccuracyAndPrecisionConfiguration.MirrorSettingsInAllViews)
        {
            // Mirrored mode gives every plate the current slider values. Otherwise only the
            // selected plate, which is plate 0 at start, gets them.
            for (var i = 0; i < plates.Length; i++)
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

        // Plate 0's saved position is set again after the handler calls above, so the saved
        // position is what remains even if those calls moved the plate.
        if (Singleton<ConfigurationManager>.Instance.LoadedConfig.AccuracyAndPrecisionConfiguration.PersistentSceneSettings && PlayerPrefs.HasKey("AccuracyAndPrecisionGridDragOffsetX"))
        {
            plates[0].transform.position = new Vector3(PlayerPrefs.GetFloat("AccuracyAndPrecisionGridDragOffsetX"), PlayerPrefs.GetFloat("AccuracyAndPrecisionGridDragOffsetY"), plates[0].transform.position.z);
        }
    }

    void Update()
    {
        // When a navigation pane exists and more than one scene is configured, the panel's y
        // position is recomputed every frame: 180 while the pane's parent is active and 12
        // otherwise.
        if (Singleton<SceneHandler>.Instance && Singleton<SceneHandler>.Instance.naviPane)
        {
            if (Singleton<ConfigurationManager>.Instance.LoadedConfig.SceneOrder.Count > 1)
            {
                mainRectTransform.anchoredPosition = new Vector2(mainRectTransform.anchoredPosition.x, Singleton<SceneHandler>.Instance.naviPane.transform.parent.gameObject.activeSelf ? 180 : 12);
            }
        }
    }

    /// <summary>
    /// Saved as 1 for on and 0 for off, which Start compares against 1.
    /// </summary>
    public void OnGazeBubbleCheckboxPress(bool state)
    {
        gazeBubbleHandler.OnCheck(state);
        PlayerPrefs.SetInt("AccuracyAndPrecisionGazeBubble", state ? 1 : 0);
    }

    /// <summary>
    /// Only x is used as the size in centimetres.
    /// </summary>
    public void OnGazeAreaSizeSliderChanged(Vector2 val)
    {
        gazeBubbleHandler.SetSizeInCM(val.x);
        PlayerPrefs.SetFloat("AccuracyAndPrecisionGazeAreaSize", val.x);
    }

    /// <summary>
    /// The value is saved in either mode. On the next Start it is applied to all plates when
    /// mirrored, or only to plate 0 when not.
    /// </summary>
    public void OnSliderIconScaleChanged(Vector2 scale)
    {
        if (Singleton<ConfigurationManager>.Instance.LoadedConfig.AccuracyAndPrecisionConfiguration.MirrorSettingsInAllViews)
        {
            for (var i = 0; i < plates.Length; i++)
            {
                plates[i].GetComponent<PlateHandler>().OnSliderIconScaleChanged(scale.x);
            }
        }
        else
        {
            plates[_targetPlateNo].GetComponent<PlateHandler>().OnSliderIconScaleChanged(scale.x);
        }
        PlayerPrefs.SetFloat("AccuracyAndPrecisionButtonScale", scale.x);
    }

    /// <summary>
    /// x drives the horizontal spread and y the vertical spread, and both are saved.
    /// </summary>
    public void OnSliderButtonSpreadChanged(Vector2 spread)
    {
        if (Singleton<ConfigurationManager>.Instance.LoadedConfig.AccuracyAndPrecisionConfiguration.MirrorSettingsInAllViews)
        {
            for (var i = 0; i < plates.Length; i++)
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
        PlayerPrefs.SetFloat("AccuracyAndPrecisionButtonXSpread", spread.x);
        PlayerPrefs.SetFloat("AccuracyAndPrecisionButtonYSpread", spread.y);
    }

    /// <summary>
    /// The ruler is shown only while a spread or display-scale slider is being dragged.
    /// </summary>
    public void OnIconSpreadDragStateChanged(bool state)
    {
        ruler.SetActive(state);
    }
    public void OnDisplayScaleDragStateChanged(bool state)
    {
        ruler.SetActive(state);
    }

    /// <summary>
    /// Sets the gaze-target size per axis, x for width and y for height.
    /// </summary>
    public void OnSliderColliderScaleChanged(Vector2 scale)
    {
        if (Singleton<ConfigurationManager>.Instance.LoadedConfig.AccuracyAndPrecisionConfiguration.MirrorSettingsInAllViews)
        {
            for (var i = 0; i < plates.Length; i++)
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
        PlayerPrefs.SetFloat("AccuracyAndPrecisionGazeTargetXScale", scale.x);
        PlayerPrefs.SetFloat("AccuracyAndPrecisionGazeTargetYScale", scale.y);
    }

    /// <summary>
    /// Collider images on the buttons are visible only while this slider is dragged, because
    /// HandleButtonCollider copies the flag every frame.
    /// </summary>
    public void OnColliderScaleDragStateChanged(bool state)
    {
        showColliders = state;
    }

    /// <summary>
    /// The bool is ignored, so the mode is set whenever this callback fires, whether the checkbox
    /// was turned on or off; the same holds for the two callbacks below.
    /// </summary>
    public void OnDefaultCheckboxPress(bool state)
    {
        interactionMode = InteractionMode.Default;
    }

    public void OnDwellCheckboxPress(bool state)
    {
        interactionMode = InteractionMode.Dwell;
    }

    public void OnKeyCheckboxPress(bool state)
    {
        interactionMode = InteractionMode.Key;
    }

    public int GetTargetPlateNo()
    {
        return _targetPlateNo;
    }

    /// <summary>
    /// Pressing the plate that is already selected does nothing. Otherwise only the index and the
    /// animator trigger change here, and ChangePlateNo does the actual move.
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

    /// <summary>
    /// The selected plate goes to the origin and the others are parked off to the side. For
    /// example, with three plates and index 1, plate 1 sits at (0,0,0) while plates 0 and 2 sit at
    /// (-1000,0,0).
    /// </summary>
    public void ChangePlateNo()
    {
        for (var i = 0; i < plates.Length; i++)
        {
            plates[i].transform.position = i == _targetPlateNo ? Vector3.zero : new Vector3(-1000, 0.0f, 0.0f);
        }
    }

    /// <summary>
    /// Puts plate 0 back at its saved drag offset, for example after ChangePlateNo has set it to
    /// zero. Without a saved offset it stays where it is.
    /// </summary>
    public void Align()
    {
        if (_targetPlateNo == 0)
        {
            var pos = PlayerPrefs.HasKey("AccuracyAndPrecisionGridDragOffsetX") ? new Vector3(PlayerPrefs.GetFloat("AccuracyAndPrecisionGridDragOffsetX"), PlayerPrefs.GetFloat("AccuracyAndPrecisionGridDragOffsetY"), plates[0].transform.position.z) : plates[0].transform.position;
            plates[0].transform.position = pos;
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
    /// Only stores the offset and does not move any plate. Start and Align read it back.
    /// </summary>
    public void OnGridDragging(Vector3 pos)
    {
        PlayerPrefs.SetFloat("AccuracyAndPrecisionGridDragOffsetX", pos.x);
        PlayerPrefs.SetFloat("AccuracyAndPrecisionGridDragOffsetY", pos.y);
    }

    public void OnThemeChange(bool light)
    {
        virtualDisplay.OnThemeChange(light);
        // Plates that have no ChangeThemePlate component are skipped.
        for (var i = 0; i < plates.Length; i++)
        {
            if (plates[i].GetComponent<ChangeThemePlate>() != null)
            {
                plates[i].GetComponent<ChangeThemePlate>().ChangeTheme(light);
            }
        }
        toolBar.ChangeTheme(light);
        toolBar2.ChangeTheme(light);
    }
}
