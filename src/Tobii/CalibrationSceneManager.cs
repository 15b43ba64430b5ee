/*
 * Drives the calibration screen as a chain of coroutines. Start waits for the shared tracker
 * device to connect, picks one of two calibration managers from the device name and saves the
 * gaze-bubble visibility. It then either calibrates at once (auto-start) or shows the eye-choice
 * UI. The start button runs a countdown that ends in Calibrate, which hides the UI and cursor,
 * runs the chosen manager's calibration, and then either changes scene on an auto-start success or
 * restores the UI and reports the result. The eye toggles write the enabled-eye setting to the
 * tracker and dim and freeze the matching eye model, and isCalibrating blocks them while a run is
 * in progress.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Tobii.StreamEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Tobii
{
    public class CalibrationSceneManager : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("Text field for reporting calibration progress/errors.")]
        private TMP_Text InfoText;

        [SerializeField]
        [Tooltip("Main canvas.")]
        private GameObject mainCanvas;

        [SerializeField]
        [Tooltip("Calibration BG for optimal pupil dilation.")]
        private GameObject canvasCalibrationBG;

        [SerializeField]
        [Tooltip("Critical error popup canvas.")]
        private GameObject criticalErrorCanvas;

        [SerializeField]
        [Tooltip("Critical error text.")]
        private TMP_Text criticalErrorText;

        [SerializeField]
        [Tooltip("Toggle button to enable/disable use of left eye during calibration.")]
        private Toggle leftEyeToggle;

        [SerializeField]
        [Tooltip("Toggle button to enable/disable use of right eye during calibration.")]
        private Toggle rightEyeToggle;

        [SerializeField]
        [Tooltip("Left eye model for animating.")]
        private GameObject leftEye;

        [SerializeField]
        [Tooltip("Right eye model for animating.")]
        private GameObject rightEye;

        /// <summary>
        /// Shared tracker device, assigned in Start and used by every coroutine once the connection
        /// wait has passed.
        /// </summary>
        private StreamEngineDevice _device;

        [SerializeField]
        [Tooltip("Access to stream engine eye enablement/disablement routines.")]
        private StreamEnableEyes streamEnabledEyes;

        [SerializeField]
        [Tooltip("Access to stream engine gaze point.")]
        private StreamGazePoint streamGazePoint;

        [SerializeField]
        [Tooltip("Access to calibration manager.")]
        private CalibrationManager calibrationManagerET;

        [SerializeField]
        [Tooltip("Access to Nexus calibration manager.")]
        private CalibrationManager calibrationManagerNexus;

        [SerializeField]
        [Tooltip("Calibration background image for light theme.")]
        private Image imageCalibrationBGLight;

        [SerializeField]
        [Tooltip("Calibration background image for Dark theme.")]
        private Image imageCalibrationBGDark;

        /// <summary>
        /// Stays false when the device name cannot be read, so the regular calibration manager is
        /// then used.
        /// </summary>
        private bool isNexus; // Set at start
        /// <summary>
        /// Every calibration call and OnDestroy go through this reference; it stays null until
        /// Start has passed the connection wait, which is why OnDestroy checks it.
        /// </summary>
        private CalibrationManager calibrationManager; // set at start
        /// <summary>
        /// True from the first countdown step until the manager's calibration returns; while it is
        /// set, the start button and both eye toggles ignore input.
        /// </summary>
        private bool isCalibrating = false;

        /// <summary>
        /// Captured in Start before Calibrate hides the bubbles, and written back in OnDestroy (once
        /// captured) so the user's bubble visibility survives the scene.
        /// </summary>
        private bool bSaveGazeBubbleState;
        private bool bSaveSystemGazeBubbleState;

        /// <summary>
        /// Runs as a coroutine so the scene can wait for the tracker before it chooses a
        /// calibration manager or touches the UI.
        /// </summary>
        IEnumerator Start()
        {
            _device = Singleton<StreamEngineDevice>.Instance;

            // Polls every frame until the singleton device exists and reports a connection;
            // nothing below runs before that, and the wait has no time limit.
            yield return new WaitUntil(() => (_device != null && _device.IsConnected) == true);

            string sDeviceName = "";
            _device.GetTobiiDeviceName(out sDeviceName);

            // Only a successful name read changes isNexus: a device named SENSE or NEXUS selects
            // the Nexus manager, and any other name or a failed read selects the regular one.
            if (_device.GetTobiiDeviceName(out sDeviceName))
            {
                isNexus = sDeviceName == "SENSE" || sDeviceName == "NEXUS";
            }

            calibrationManager = isNexus ? calibrationManagerNexus : calibrationManagerET;

            // Read before any calibration hides the bubbles, so these hold what the user had on
            // entering the scene.
            bSaveGazeBubbleState = Singleton<SceneHandler>.Instance.GetGazeBubbleState();
            bSaveSystemGazeBubbleState = Singleton<SceneHandler>.Instance.GetSystemGazeBubbleState();

            GazeCalibrationConfiguration pCalibCfg = Singleton<ConfigurationManager>.Instance.LoadedConfig.GazeCalibrationConfiguration;

            int index = pCalibCfg.StimuliIndex;
            // Auto-start skips the eye-choice UI and the countdown and calibrates straight away in
            // full screen; on success Calibrate then moves on to the next scene.
            if (pCalibCfg.AutoStart)
            {
                if (Singleton<SceneHandler>.IsInitialized)
                {
                    Singleton<SceneHandler>.Instance.FullScreen(true);
                }
                mainCanvas.SetActive(false);
                StartCoroutine(Calibrate());
            }
            else
            {
                mainCanvas.SetActive(true);
                StartCoroutine(SetupUpUI());
            }

            // Both branches above reach this line, so the configured theme's background image is
            // always applied on entry.
            OnThemeChange(Singleton<ConfigurationManager>.Instance.LoadedConfig.ConfigConfiguration.UseLightTheme);
        }

        /// <summary>
        /// Gives the device up to 2 seconds of frame time to connect, then either shows the
        /// critical error popup or loads the tracker's current enabled-eye setting into the
        /// toggles.
        /// </summary>
        public IEnumerator SetupUpUI()
        {
            var timeout = 2f;
            var elapsedTime = 0f;
            while (!_device.IsConnected && elapsedTime < timeout)
            {
                elapsedTime += Time.deltaTime;
                yield return null;
            }

            if (!_device.IsConnected)
            {
                criticalErrorCanvas.SetActive(true);
                criticalErrorText.text = "Timeout occurred. Failed to connect to tracker.";
                InfoText.text = "Timeout occurred. Failed to connect to tracker.";
                yield break;
            }

            // Assigning isOn here, unlike SetIsOnWithoutNotify below, fires the toggles'
            // value-changed listeners if the value actually changes.
            if (!streamEnabledEyes.GetEnabledEye(out tobii_enabled_eye_t enabled_eye))
            {
                // Disable buttons if we don't have control over eyes
                leftEyeToggle.isOn = true;
                rightEyeToggle.isOn = true;
                leftEyeToggle.gameObject.SetActive(false);
                rightEyeToggle.gameObject.SetActive(false);
            }
            else
            {
                // SetIsOnWithoutNotify keeps the toggle handlers from running, so loading the
                // current state does not write it back to the tracker. BOTH turns both toggles on,
                // while LEFT or RIGHT turns on only one.
                leftEyeToggle.SetIsOnWithoutNotify((enabled_eye == tobii_enabled_eye_t.TOBII_ENABLED_EYE_LEFT || enabled_eye == tobii_enabled_eye_t.TOBII_ENABLED_EYE_BOTH));
                rightEyeToggle.SetIsOnWithoutNotify((enabled_eye == tobii_enabled_eye_t.TOBII_ENABLED_EYE_RIGHT || enabled_eye == tobii_enabled_eye_t.TOBII_ENABLED_EYE_BOTH));
                // Brings the eye models' opacity and gaze-following in line with the setting just
                // read.
                SetEyesVizState(enabled_eye);
            }
        }

        private void Update()
        {

        }

        /// <summary>
        /// Blinks a growing ellipsis through seven 0.5 s waits (3.5 s in all) before calibrating.
        /// isCalibrating is set first, so the buttons are locked during the countdown as well.
        /// </summary>
        public IEnumerator CountDownToCalibrate()
        {
            isCalibrating = true;
            InfoText.text = "Calibration starting.";
            yield return new WaitForSeconds(.5f);
            InfoText.text = "";
            yield return new WaitForSeconds(.5f);
            InfoText.text = "Calibration starting..";
            yield return new WaitForSeconds(.5f);
            InfoText.text = "";
            yield return new WaitForSeconds(.5f);
            InfoText.text = "Calibration starting...";
            yield return new WaitForSeconds(.5f);
            InfoText.text = "";
            yield return new WaitForSeconds(.5f);
            InfoText.text = "Calibration starting.....";
            yield return new WaitForSeconds(.5f);
            // Yielding the enumerator runs Calibrate inside this coroutine, so the countdown only
            // ends once calibration and its reporting have finished.
            yield return Calibrate();
        }

        /// <summary>
        /// Hides the main UI and cursor and shows the plain calibration background, then waits for
        /// the manager's calibration to finish before deciding what to show next.
        /// </summary>
        private IEnumerator Calibrate()
        {
            mainCanvas.SetActive(false);
            canvasCalibrationBG.SetActive(true);
            Cursor.visible = false;

            // The guard skips hiding the bubbles when no SceneHandler instance has been created.
            if (Singleton<SceneHandler>.IsInitialized)
            {
                Singleton<SceneHandler>.Instance.ShowGazeBubble(false);
                Singleton<SceneHandler>.Instance.ShowSystemGazeBubble(false);
            }

            _device.ClearOnePointCalibrationOffset();
            yield return calibrationManager.Calibrate();

            Cursor.visible = true;
            isCalibrating = false;

            // Only an auto-start run with a successful result leaves the scene; a failure, or any
            // manual run, falls through to restore the UI and report the status.
            if (Singleton<ConfigurationManager>.Instance.LoadedConfig.GazeCalibrationConfiguration.AutoStart && calibrationManager.CalibrationStatus == CalibrationManager.CalibrationState.CalibrationSuccess)
            {
                // After a 2 s pause the target scene is chosen in this order: quit when only
                // calibration was requested, then the accuracy scene, then the design-guide scene,
                // and otherwise the SceneHandler's default next scene.
                yield return new WaitForSeconds(2f);
                Cursor.visible = true;

                if (Singleton<ConfigurationManager>.Instance.bIsCalibrateOnly)
                {
                    Debug.Log("CALIBRATION ONLY - QUITTING");
                    Singleton<SceneHandler>.Instance.ChangeSceneByName("Quit");
                }
                else if (Singleton<SceneHandler>.Instance.isUIDesignGuide)
                {
                    Singleton<SceneHandler>.Instance.ChangeSceneByName("Accuracy And Precision");
                }
                else if (Singleton<SceneHandler>.Instance.isSimpleDesignGuide)
                {
                    Singleton<SceneHandler>.Instance.ChangeSceneByName("Design Guide");
                }
                else
                {
                    Singleton<SceneHandler>.Instance.ChangeScene();
                }

                // Ends here so the UI below is not restored while the scene is changing.
                yield break;
            }

            // Restores the windowed UI after manual runs and after failed auto-start runs.
            mainCanvas.SetActive(true);
            canvasCalibrationBG.SetActive(false);
            if (Singleton<SceneHandler>.IsInitialized)
            {
                Singleton<SceneHandler>.Instance.FullScreen(false);
            }

            // Shows the raw status values for 3 s, then replaces them with a plain success or
            // failure line that stays on screen after the last wait.
            InfoText.text = "Calibration complete.\nCalibrationstatus: " + calibrationManager.CalibrationStatus.ToString() + "\nComponentStatus: " + calibrationManager.ComponentStatus.ToString();
            yield return new WaitForSeconds(3f);
            if (calibrationManager.CalibrationStatus == CalibrationManager.CalibrationState.CalibrationSuccess)
            {
                InfoText.text = "Calibration succeeded";
                yield return new WaitForSeconds(3f);
            }
            else
            {
                InfoText.text = "Calibration failed";
                yield return new WaitForSeconds(3f);
            }
        }

        /// <summary>
        /// Event handler for when calibration start button is pressed 
        /// </summary>
        public void OnStartButtonPressed()
        {
            // Ignores presses while a countdown or calibration is running, so only one Calibrate
            // coroutine exists at a time.
            if (isCalibrating)
            {
                return;
            }

            if (Singleton<SceneHandler>.IsInitialized)
            {
                Singleton<SceneHandler>.Instance.FullScreen(true);
            }

            StartCoroutine(CountDownToCalibrate());
        }

        /// <summary>
        /// Event handler to enable/disable right eye.
        /// </summary>
        public void OnToggleRightEye(bool state)
        {
            // The new setting is derived from the left eye model's LookAt flag, which
            // SetEyesVizState keeps in step with the tracker. Example: with left on, switching
            // right off gives LEFT. With left off, switching right off also gives LEFT and puts
            // the left toggle back on, so this handler never leaves no eye enabled.
            if (isCalibrating)
            {
                return;
            }

            tobii_enabled_eye_t enabled_eye = tobii_enabled_eye_t.TOBII_ENABLED_EYE_BOTH;
            if (leftEye.GetComponent<LookAt>().isEnabled)
            {
                enabled_eye = state ? tobii_enabled_eye_t.TOBII_ENABLED_EYE_BOTH : tobii_enabled_eye_t.TOBII_ENABLED_EYE_LEFT;
            }
            else
            {
                if (state)
                {
                    enabled_eye = tobii_enabled_eye_t.TOBII_ENABLED_EYE_RIGHT;
                }
                else
                {
                    enabled_eye = tobii_enabled_eye_t.TOBII_ENABLED_EYE_LEFT;
                    leftEyeToggle.SetIsOnWithoutNotify(true);
                }
            }

            // Sends the choice to the tracker first, then updates the models so their LookAt flags
            // match what was sent.
            streamEnabledEyes.SetEnabledEye(enabled_eye);
            SetEyesVizState(enabled_eye);
        }

        /// <summary>
        /// Event handler to enable/disable left eye.
        /// </summary>
        public void OnToggleLeftEye(bool state)
        {
            // Mirrors OnToggleRightEye: with the right eye off, switching left off selects RIGHT
            // and turns the right toggle back on without running its handler.
            if (isCalibrating)
            {
                return;
            }

            tobii_enabled_eye_t enabled_eye = tobii_enabled_eye_t.TOBII_ENABLED_EYE_BOTH;
            if (rightEye.GetComponent<LookAt>().isEnabled)
            {
                enabled_eye = state ? tobii_enabled_eye_t.TOBII_ENABLED_EYE_BOTH : tobii_enabled_eye_t.TOBII_ENABLED_EYE_RIGHT;
            }
            else
            {
                if (state)
                {
                    enabled_eye = tobii_enabled_eye_t.TOBII_ENABLED_EYE_LEFT;
                }
                else
                {
                    enabled_eye = tobii_enabled_eye_t.TOBII_ENABLED_EYE_RIGHT;
                    rightEyeToggle.SetIsOnWithoutNotify(true);
                }
            }

            streamEnabledEyes.SetEnabledEye(enabled_eye);
            SetEyesVizState(enabled_eye);
        }

        /// <summary>
        /// An eye model is fully opaque and follows gaze when the setting includes that eye;
        /// otherwise it drops to 0.2 alpha and its LookAt stops, while RGB is kept. Example: LEFT
        /// leaves the left eye at alpha 1 and moving, and sets the right eye to 0.2 and frozen.
        /// </summary>
        private void SetEyesVizState(tobii_enabled_eye_t enabled_eye)
        {
            var meshRenderers = rightEye.GetComponentsInChildren<MeshRenderer>();
            var state = enabled_eye == tobii_enabled_eye_t.TOBII_ENABLED_EYE_BOTH || enabled_eye == tobii_enabled_eye_t.TOBII_ENABLED_EYE_RIGHT;
            for (int i = 0; i < meshRenderers.Length; i++)
            {
                // Reading .material gives each renderer its own material instance, so the alpha
                // change does not alter the shared material asset.
                var color = meshRenderers[i].material.GetColor("_Color");
                meshRenderers[i].material.SetColor("_Color", new Color(color.r, color.g, color.b, state ? 1f : 0.2f));
            }
            rightEye.GetComponent<LookAt>().isEnabled = state;

            meshRenderers = leftEye.GetComponentsInChildren<MeshRenderer>();
            state = enabled_eye == tobii_enabled_eye_t.TOBII_ENABLED_EYE_BOTH || enabled_eye == tobii_enabled_eye_t.TOBII_ENABLED_EYE_LEFT;
            for (int i = 0; i < meshRenderers.Length; i++)
            {
                var color = meshRenderers[i].material.GetColor("_Color");
                meshRenderers[i].material.SetColor("_Color", new Color(color.r, color.g, color.b, state ? 1f : 0.2f));
            }
            leftEye.GetComponent<LookAt>().isEnabled = state;
        }

        /// <summary>
        /// Exactly one of the two background images is active, chosen by the light flag.
        /// </summary>
        public void OnThemeChange(bool light)
        {
            if (light)
            {
                imageCalibrationBGLight.gameObject.SetActive(true);
                imageCalibrationBGDark.gameObject.SetActive(false);
            }
            else
            {
                imageCalibrationBGLight.gameObject.SetActive(false);
                imageCalibrationBGDark.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Stops a calibration still in progress when the object is destroyed mid-run, then stops
        /// this object's coroutines so none resumes afterwards, and restores the cursor and the
        /// saved gaze bubbles.
        /// </summary>
        private void OnDestroy()
        {
            // calibrationManager is still null if the object is destroyed before Start has
            // finished waiting for the tracker.
            if (calibrationManager != null && calibrationManager.streamHandleCalibration != null && calibrationManager.streamHandleCalibration.IsCalibrationStarted)
            {
                calibrationManager.streamHandleCalibration.StopCalibration();
            }
            StopAllCoroutines();
            Cursor.visible = true;
            isCalibrating = false;

            // The bubble states are saved only once Start has passed the connection wait.
            if (calibrationManager != null)
            {
                Singleton<SceneHandler>.Instance.ShowGazeBubble(bSaveGazeBubbleState);
                Singleton<SceneHandler>.Instance.ShowSystemGazeBubble(bSaveSystemGazeBubbleState);
            }
        }
    } // class CalibrationSceneManager

} // namespace Tobii
