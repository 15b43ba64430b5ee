using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Linq;
using UnityEngine.UI;
using Tobii.Statistics;
using Tobii.XR;
using System;
using UnityEngine.Events;
using System.Net.NetworkInformation;

public class PlayRecordHandler : MonoBehaviour
{
    public float BackLogTimeInSeconds = 10.0f;
    public float updateRate = 20.00f;
    public string texturePropertyName = "_BaseMap";
    private List<Tobii_GazePoint> gazePoints = new List<Tobii_GazePoint>();
    private StreamEngineDevice streamEngineDevice;
    private bool bRecording = true;

    public bool useResponsiveGazePoint;
    public Map[] maps;

    // Tilable Texture Related
    public RectTransform bufferOnSliderBG;
    public Material recordingSliderMaterial;

    // Slider Related
    public Slider slider;
    public Button recordButton;
    public TMP_Text sliderEndTime;

    public RectTransform playRecBar;

    private float timer = 0;
    private float bufferTime;

    private bool bPlaying = false;
    private long playHeadTimestamp = 0;
    private float lastSliderValue = 0;

    IEnumerator Start()
    {
        streamEngineDevice = Singleton<StreamEngineDevice>.Instance;
        while (!streamEngineDevice.IsConnected)
        {
            yield return null;
        }

        if (!streamEngineDevice.bResponsiveGaze && useResponsiveGazePoint)
        {
            useResponsiveGazePoint = false;
        }

        //  if start is back to fullscreen listen to OnFullScreen event, set the initial state: false
        if (Singleton<SceneHandler>.IsInitialized)
        {
            Singleton<SceneHandler>.Instance.OnFullScreen.AddListener(OnFullScreen);
            OnFullScreen(Singleton<SceneHandler>.Instance.GetFullScreenState());
        }

        init();

        // buffer automatically - used should select when to stop
        InvokeRepeating("UpdateFunction", 1.0f / updateRate, 1.0f / updateRate);
    }

    private void init()
    {
        CancelInvoke("UpdateFunction");

        recordingSliderMaterial.SetTextureOffset(texturePropertyName, new Vector2(0, 0));
        // set x, y tiling in both texture = set x tiling in slider
        recordingSliderMaterial.SetTextureScale(texturePropertyName, new Vector2(2, 1));

        bPlaying = false;
        bRecording = true;
        timer = 0;

        // setup slider range - 10 seconds
        slider.maxValue = BackLogTimeInSeconds;
        slider.SetValueWithoutNotify(0);

        sliderEndTime.text = slider.maxValue.ToString("F0") + "s";

        bufferOnSliderBG.anchorMax = new Vector2(0, 1);

        foreach (var item in maps)
        {
            item.InitialiseTexture();
        }

        gazePoints.Clear();
        bufferTime = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // playback the buffered gazepoints - Offline
        if (bPlaying)
        {
            timer += Time.deltaTime;

            // playback only the buffered gazepoints
            if (gazePoints.Count == 0 || (timer * 10e5) > (gazePoints[gazePoints.Count - 1].Timestamp - gazePoints[0].Timestamp))
            {
                bPlaying = false;
            }
            // update the slider
            slider.value = timer;
        }

        if(bRecording && recordingSliderMaterial != null && bufferTime >= slider.maxValue)
        {
            // visually indicate that we are recording
            Vector2 offset = recordingSliderMaterial.GetTextureOffset(texturePropertyName);
            Vector2 scale = recordingSliderMaterial.GetTextureScale(texturePropertyName);
            offset.x = offset.x + (Time.deltaTime / BackLogTimeInSeconds * scale.x);

            recordingSliderMaterial.SetTextureOffset(texturePropertyName, offset);
        }

        // disable record button - when recording
        recordButton.interactable = bRecording ? false : true;

        // keyboard shortcuts
        if (Input.GetKey(KeyCode.LeftControl))
        {
            if (Input.GetKeyDown(KeyCode.Alpha5) && bRecording)
            {
                OnStop();
            }
            if (Input.GetKeyDown(KeyCode.Alpha6) && !bRecording)
            {
                OnRecord();
            }
            if (Input.GetKeyDown(KeyCode.Alpha9) && !bPlaying)
            {
                OnPlay();
            }
        }
    }

    /// <summary>
    /// Live update of Shape - add continous heatmap representation, apply buffer 
    /// </summary>
    private void UpdateFunction()
    {
        // Live - update value continuously for real time feedback
        Tobii_GazePoint gazePointInfo = streamEngineDevice.GazePoint;

        if (gazePointInfo.IsValid && bRecording && gazePointInfo.Point.x >= 0 && gazePointInfo.Point.x <= 1)
        {
            // new gaze point
            gazePoints.Add(gazePointInfo);

            foreach (var item in maps)
            {
                item.AddHeat(true, gazePointInfo, gazePoints.Count - 1);
            }

            if (bufferTime < slider.maxValue)
            {
                // add find out time for buffering
                bufferTime = (gazePoints[gazePoints.Count - 1].Timestamp - gazePoints[0].Timestamp) / 10e5f;
            }
            else
            {
                bufferTime = slider.maxValue;
            }
            bufferOnSliderBG.anchorMax = new Vector2(bufferTime / slider.maxValue, 1);

            // visually restore the playhead location farthest to right of buffer
            // visually restore the playhead location
            playHeadTimestamp = gazePoints[gazePoints.Count - 1].Timestamp - gazePoints[0].Timestamp;
            lastSliderValue = playHeadTimestamp / 10e5f;
            // move the slider without callbacks
            slider.SetValueWithoutNotify(lastSliderValue);
        }

        // remove gazepoints and their mapValue that are older than the 10s
        for (int i = 0; i < gazePoints.Count;)
        {
            if(!((gazePoints[gazePoints.Count - 1].Timestamp - gazePoints[i].Timestamp) > (BackLogTimeInSeconds * 10e5)))
            {
                break;
            }
            foreach (var item in maps)
            {
                // delete the heatmap that is going to be removed
                item.AddHeat(false, gazePoints[i], i);
            }
            gazePoints.RemoveAt(i);
        }       
    }

    ////////////////////////////
    /// LISTENERS BELOW
    ///

    public void OnPlay()
    {
        if (bRecording)
        {
            // store gazepoints and stop updatefunction
            OnStop();
        }

        bPlaying = true;
        timer = lastSliderValue;
    }

    public void OnStop()
    {
        CancelInvoke();
        bPlaying = false;
        bRecording = false;
    }

    public void OnClear()
    {
        foreach (var item in maps)
        {
            item.InitialiseTexture();
        }
    }

    public void OnReset()
    {
        init();
    }

    public void OnRecord()
    {
        init();

        bRecording = true;
        // start listening to gaze point - buffer automatically
        InvokeRepeating("UpdateFunction", 1.0f / updateRate, 1.0f / updateRate);
    }

    public void OnTimeSlider(float value)
    {
        // zero is false athough we want to start at 0:00 and move to positive only => -0.0001
        if (value == 0)
        {
            value = -0.0001f;
        }

        // on slider movement dont record anymore instead OnStop converts automatically from record to playback
        if (bRecording)
        {
            OnStop();
        }

        // +++ is playing forwards from now ... --- playing backwards
        long newPlayHeadTimestamp = Convert.ToInt64(value * 10e5f);
        long lastPlayHeadTimestamp = Convert.ToInt64(lastSliderValue * 10e5f);
        if (lastSliderValue < value)
        {
            for (int i = 0; i < gazePoints.Count; ++i)
            {
                long diffTimestamp = gazePoints[i].Timestamp - gazePoints[0].Timestamp;
                // check if the timestamps are in bounds of playHead - new slider timestamp
                // apply only until playHeadTimestamp for keeping track
                if (diffTimestamp > lastPlayHeadTimestamp && diffTimestamp <= newPlayHeadTimestamp)
                {  
                    foreach (var item in maps)
                    {
                        item.AddHeat(true, gazePoints[i], i);
                    }
                }
            }
        }
        else
        {
            for (int i = gazePoints.Count-1; i >= 0; --i)
            {
                long diffTimestamp = gazePoints[i].Timestamp - gazePoints[0].Timestamp;
                // check if the timestamps are in bounds of playHead - new slider timestamp
                // apply only until playHeadTimestamp for keeping track
                if (diffTimestamp <= lastPlayHeadTimestamp && diffTimestamp >= newPlayHeadTimestamp)
                {
                    foreach (var item in maps)
                    {
                        item.AddHeat(false, gazePoints[i], i);
                    }
                }
            }
        }
        lastSliderValue = value;
    }

    public void OnFullScreen(bool state)
    {
        playRecBar.anchoredPosition = new Vector2(0, state ? 0 : 85);
    }

    public void OnPlotFrequencyChanged(float value)
    {
        updateRate = value;
        // restart
        CancelInvoke();
        InvokeRepeating("UpdateFunction", 1.0f / updateRate, 1.0f / updateRate);
    }

}
