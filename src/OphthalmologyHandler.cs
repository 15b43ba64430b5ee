/*
 * Runs the fixation test. Each frame it compares the newest valid gaze point with the mean of the
 * buffered earlier ones, and it restarts a hold timer whenever the gaze lands farther away than
 * the sensitivity range. Once the gaze has stayed in range for the fixation time while the target
 * has focus, the rings spin and are shown one at a time, each for stepTime seconds, with one blip
 * per step. After the last ring a longer beep plays, and the rings then stay hidden until the
 * fixation breaks. Start waits for the tracker to connect before it reads the settings.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Toggle = UnityEngine.UI.Toggle;

[RequireComponent(typeof(AudioSource))]
public class OphthalmologyHandler : MonoBehaviour
{
    private StreamEngineDevice streamEngineDevice;
    private OphthalmologyConfiguration _config;

    public float distance;
    Vector2 lastPos = Vector2.zero;
    public float range = 0.5f;
    Vector2 origin = Vector2.zero;
    bool isFocused;

    [SerializeField]
    RectTransform sensitivityRing;
    [SerializeField] 
    UnityEngine.UI.Image sensitivityRingFillTimer;
    List<Tobii_GazePoint> gazePoints = new List<Tobii_GazePoint>();
    /// <summary>
    /// The gaze average covers at most the last ten valid samples.
    /// </summary>
    int bufferSize = 10;

    [SerializeField]
    List<CurlPrefabHandler> _curlPrefabs = new List<CurlPrefabHandler>();

    float establishOriginTimer = 0;
    float establishOriginTime = 1f;
    float stepTimer = 0;
    float stepTime = 1.5f;

    [SerializeField]
    AudioClip audioClipBlip;
    [SerializeField]
    AudioClip audioClipBeeps;
    AudioSource audioSource;

    bool complete = false;

    // Start is called before the first frame update
    IEnumerator Start()
    {
        audioSource = GetComponent<AudioSource>();
        audioSource.clip = audioClipBlip;

        streamEngineDevice = Singleton<StreamEngineDevice>.Instance;
        while(!streamEngineDevice.IsConnected) {
            yield return null;
        }

        _config = Singleton<ConfigurationManager>.Instance.LoadedConfig.OphthalmologyConfiguration;

        range = _config.Sensitivity;
        establishOriginTime = _config.FixationTime;
    }

    // Update is called once per frame
    void Update()
    {
        sensitivityRing.sizeDelta = new Vector2(range, range);

        establishOriginTimer += Time.deltaTime;
        Vector2 pos = Vector2.zero;
        Tobii_GazePoint gazePoint = streamEngineDevice.ResponsiveGazePoint;
        if(gazePoint.IsValid) {
            foreach (var item in gazePoints)
            {
                pos += item.ScreenPoint;
            }
            // The mean is taken before the new point is added, so the new point is compared with
            // earlier samples only.
            pos /= gazePoints.Count;
            distance = Vector2.Distance(pos, gazePoint.ScreenPoint);
            // Any jump beyond range restarts the hold timer, so spinning needs FixationTime
            // seconds of unbroken steadiness. Invalid samples leave the timer running and distance
            // unchanged.
            if(distance > range) {
                establishOriginTimer = 0;
            }

            gazePoints.Add(gazePoint);
            if(gazePoints.Count > bufferSize) {
                gazePoints.RemoveAt(0);
            }
        }

        // While the hold is still building, the fill ring shows progress if focused. For example,
        // with a 2 s fixation time, 0.5 s of steady gaze fills a quarter.
        if(establishOriginTimer < establishOriginTime) {
            origin = pos;
            if(isFocused) {
                sensitivityRingFillTimer.fillAmount = establishOriginTimer / establishOriginTime;
            }
        }

        stepTimer += Time.deltaTime;

        foreach (CurlPrefabHandler curl in _curlPrefabs)
        {
            // The same state is used for every ring, since it does not depend on the ring.
            bool state = (isFocused && distance < range && establishOriginTimer > establishOriginTime);
            curl.Spin(state);

            // Losing fixation resets the sequence: the step timer goes to zero, the blips stop,
            // and the complete flag clears so rings can show again.
            if(!state) {
                stepTimer = 0;
                CancelInvoke("Beep");
                complete = false;
            }
            
            // Ring k shows only while the step timer is between k and k+1 steps. With stepTime 1.5
            // s, ring 2 shows from 3 s to 4.5 s. The first shown ring starts the repeating blip,
            // one per step.
            if(!complete && stepTimer > stepTime*_curlPrefabs.IndexOf(curl) && stepTimer < stepTime*(_curlPrefabs.IndexOf(curl) + 1) && state ) {
                curl.Show();
                
                if(!IsInvoking("Beep")) {
                    InvokeRepeating("Beep", 0, stepTime);
                }

            } else {
                curl.Hide();
            }
        }
        
        // Once every ring has had its step, the long beep plays and the test is marked complete,
        // which keeps the rings hidden. The step timer restarts, so the long beep recurs each full
        // cycle while the fixation holds.
        if(stepTimer > stepTime*_curlPrefabs.Count) {
            audioSource.PlayOneShot(audioClipBeeps);
            stepTimer = 0;
            complete = true;
            CancelInvoke("Beep");
        }
    }

    /// <summary>
    /// Without focus the rings never spin and the fill ring stops updating.
    /// </summary>
    public void OnGazeFocusChanged(bool hasFocus) {
        isFocused = hasFocus;
    }

    void Beep() {
        audioSource.PlayOneShot(audioClipBlip);
    }
}
