/*
 * Watches the eye tracker every frame. After about four seconds without a visitor it shows a
 * warning popup in interactive scenes, and after six more seconds it loads the configured return
 * scene once. It arms again only when someone is detected. Update first requires the device to be
 * connected, then runs HandlePresence, then refreshes the presence flag, so HandlePresence always
 * sees the previous frame's flag. The same Update also handles the Ctrl shortcuts for operators.
 * HandleHeadPose turns the tracker's head pose into a smoothed rotation and position for the head
 * transform.
 */
using Tobii.G2OM;
using Tobii.XR;
using UnityEngine;
public class AppManager : MonoBehaviour
{
    //to make sure we have a stream engine device in the scene
    public StreamEngineDevice streamEngineDevice;

    //used for smoothing the head pose
    public float headPoseSmoothTime = 0.2f;

    //head stuff
    public Transform head;
    private Quaternion headQuaternion;
    private Vector3 smoothedHeadPos;
    private Vector3 headPosVel;

    //presence
    private bool userPresent = true;
    /// <summary>
    /// Counts down while the flag says absent, and goes back to the full six seconds whenever
    /// presence returns.
    /// </summary>
    private float presenceTimer;
    private float PresenceLostRestartTime = 6.0f;
    public GameObject NewUserWarningPopup;
    public GameObject NoTobiiSensorConnectedPopup;
    /// <summary>
    /// Grace period before an absence counts: with the default, four seconds of missing presence
    /// must pass before userPresent turns false and the popup can appear.
    /// </summary>
    private float popupDelay = 4;
    public GameObject MultipleSensorsFoundPopup;
    public GameObject NaviPane;
    public float limitHeadRotation = 1000f;
    
    //configurations
    private ConfigConfiguration _config;

    [SerializeField]
    public BoxColliderVisualizer boxColliderVisualizer;

    //used to restart the Intro scene after 6 seconds
    private bool bDoneOnce;

    // Start is called before the first frame update
    void Start()
    {
        // configurations and settings
        _config = ConfigurationManager.Instance.LoadedConfig.ConfigConfiguration;

        //presence
        presenceTimer = PresenceLostRestartTime;
    }

    // Update is called once per frame
    void Update()
    {
        // do not check for presence if not connected
        if (!streamEngineDevice.GetComponent<StreamEngineDevice>().IsConnected) {
            // Returning here also disables every keyboard shortcut below while no tracker is
            // connected.
            return;
        }

        // A value of "Off" turns off the automatic return, but the presence flag below still
        // updates.
        if (_config.SceneNameToReturnTo != "Off")
        {
            HandlePresence();
        }
       

        // handle user present

        if (!IsUserPresent())
            popupDelay -= Time.deltaTime;
        else
        {
            userPresent = true;
            popupDelay = 4.0f;
        }

        if (popupDelay <= 0)
            userPresent = false;

        // T is read with GetKey, so holding Ctrl+T reactivates the popup every frame; the other
        // shortcuts use GetKeyDown and flip once per press.
        if (Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl)) {
            //open the "MultipleSensorsFoundPopup" when ctrl+t are pressed
            if (Input.GetKey(KeyCode.T))
                  MultipleSensorsFoundPopup.SetActive(true);
        }

        if (Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl))
        {
            //toggle mouse substitute when ctrl+m is pressed
            if (Input.GetKeyDown(KeyCode.M))
                streamEngineDevice.UseMouseSubstitute = !streamEngineDevice.UseMouseSubstitute;
        }

        if (Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl))
        {
            // Toggles the collider visualizer only when one is assigned.
            if(Input.GetKeyDown(KeyCode.D))
            {
                if (boxColliderVisualizer != null)
                    boxColliderVisualizer.active = !boxColliderVisualizer.active;
            }
        }

        //toggle window/full screen mode when ctrl+H is pressed
        if (Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl))
        {
            if (Input.GetKeyDown(KeyCode.H))
            {
                // Passes the inverse of the current state, so each press switches between full
                // screen and windowed.
                SceneHandler.Instance.FullScreen(!SceneHandler.Instance.GetFullScreenState());
            }
        }
    }

    private void HandlePresence()
    {
        //if the user is not present and it the current scene is an interactive scene
        //add a popup message "is anyone there?" and restart
        if (!userPresent)
        {
            // These non-interactive scenes never show the warning or restart.
            if (SceneHandler.Instance.GetCurrentSceneName() != "Intro" &&
                SceneHandler.Instance.GetCurrentSceneName() != "Shared Gaze" &&
                SceneHandler.Instance.GetCurrentSceneName() != "Config Scene" &&
                SceneHandler.Instance.GetCurrentSceneName() != "Display Setup")
            {
                // bDoneOnce blocks the popup after a restart or a manual cancel, until the visitor
                // is seen again.
                if (!NewUserWarningPopup.activeInHierarchy && !bDoneOnce)
                {
                    NewUserWarningPopup.SetActive(true);
                }
                presenceTimer -= Time.deltaTime;
                // Example with the defaults: the popup appears after 4 s of absence and the scene
                // changes at about 10 s. bDoneOnce then stops a repeat load while the visitor
                // stays away.
                if (presenceTimer <= 0 && !bDoneOnce)
                {
                    SceneHandler.Instance.ChangeSceneByName(ConfigurationManager.Instance.LoadedConfig.ConfigConfiguration.SceneNameToReturnTo);
                    bDoneOnce = true;
                    NewUserWarningPopup.SetActive(false);
                }
            }
        }
        else
        {
            if (NewUserWarningPopup.activeInHierarchy)
            {
                NewUserWarningPopup.SetActive(false);
            }
                // Presence resets both the one-shot guard and the countdown, so the next absence
                // gets the full timeout.
                bDoneOnce = false;
            presenceTimer = PresenceLostRestartTime;
        }
    }

    /// <summary>
    /// Hides the warning and sets the guard, so neither the popup nor the restart comes back until
    /// presence returns and HandlePresence clears it.
    /// </summary>
    public void CancelPresenceLostPopup()
    {
        if (NewUserWarningPopup.activeInHierarchy)
            NewUserWarningPopup.SetActive(false);

        bDoneOnce = true;
    }

    private bool IsUserPresent()
    {
        // When the application's product name matches this value, presence is always reported and
        // the countdown never starts.
        if (Application.productName == "Tobii Nexus Config")
            return true;
        else
            return streamEngineDevice.GetComponent<StreamEngineDevice>().PresenceStatus.status == tobii_presence_status_t.TOBII_PRESENCE_STATUS_PRESENT;
    }

    private void HandleHeadPose()
    {
        //get head pose
        var headCoordinates = streamEngineDevice.GetComponent<StreamEngineDevice>().HeadPose;
        // Rotation arrives in radians. x and y are negated to mirror it, then gains of 1.4 and 1.3
        // and a 25° pitch offset are applied before converting to a quaternion.
        Vector3 rot = headCoordinates.Rotation;

        //smooth it
        Vector3 target = new Vector3(-rot.x * Mathf.Rad2Deg, -rot.y * Mathf.Rad2Deg, rot.z * Mathf.Rad2Deg);

        var targetQuaternion = Quaternion.Euler(new Vector3(target.x * 1.4f + 25.0f, target.y * 1.4f, target.z * 1.3f));
        // Sum of the absolute x, y and z components. These come from a unit quaternion, so the sum
        // is at most about 1.73, and with the default limit of 1000 the scaling branch runs only
        // if the limit is set lower.
        float sum = Mathf.Abs(targetQuaternion.x) + Mathf.Abs(targetQuaternion.y) + Mathf.Abs(targetQuaternion.z);
        if (sum > limitHeadRotation)
        {
            targetQuaternion = new Quaternion(targetQuaternion.x * limitHeadRotation / sum, targetQuaternion.y * limitHeadRotation / sum, targetQuaternion.z * limitHeadRotation / sum, targetQuaternion.w);
        }

            // The slerp fraction is deltaTime × 10.1; at 60 fps that covers about 0.17 of the
            // remaining angle per frame.
            headQuaternion = Quaternion.Slerp(headQuaternion, targetQuaternion, Time.deltaTime * 10.10f); // this line will smooth the head rotation

        Vector3 smoothedTarget = headQuaternion.eulerAngles;

        //rotate the head when appropriate
        if (CameraHelper.GetMainCamera().GetComponent<FollowTobiiHeadSignal>() && CameraHelper.GetMainCamera().GetComponent<FollowTobiiHeadSignal>().followTobiiHeadRotation)
            head.transform.localEulerAngles = smoothedTarget;
        

        //move the head
        var headPos = new Vector3(headCoordinates.Position.x / 1000.0f, headCoordinates.Position.y / 1000.0f, -headCoordinates.Position.z / 1000.0f);


        //set the head pos to 0 if no follow is applied

        if (CameraHelper.GetMainCamera().GetComponent<FollowTobiiHeadSignal>() && !CameraHelper.GetMainCamera().GetComponent<FollowTobiiHeadSignal>().followTobiiHead)
        {
            // When the camera has the follow component with position following off, the head parks
            // at a fixed point 0.73 m back. Otherwise the tracked position is used, converted from
            // millimetres to metres with z negated.
            headPos = new Vector3(0, 0, -0.73f);
        }
        

        // SmoothDamp keeps its velocity in headPosVel between calls, so that field has to persist
        // across frames.
        smoothedHeadPos = Vector3.SmoothDamp(smoothedHeadPos, headPos, ref headPosVel, headPoseSmoothTime);

        head.position = smoothedHeadPos;

    }
}
