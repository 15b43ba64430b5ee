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

public class HeatMapHandler : MonoBehaviour
{
    public float updateRate = 20.00f;

    public string texturePropertyName = "_MainTex";
    public float scrollSpeed = 0.15f;

    private List<Tobii_GazePoint> gazePoints = new List<Tobii_GazePoint>();
    private StreamEngineDevice streamEngineDevice;

    public bool useResponsiveGazePoint;
    public HeatMap heatMap;

    // Tilable Texture Related
    public RectTransform bufferOnSliderBG;
    public Material recordingSliderMaterial;

    // Slider Related
    public Slider slider;
    public Button playButton, stopButton, recordButton;
    public TMP_Text sliderEndTime;

    private float timer = 0;
    private float bufferTime;
    private float recordingTime;

    private bool bPlaying = false;
    private bool bRecording = false;
    private float saveTilingX = 1;
    private int gpIndex = 0;
    private float playHeadTimestamp = 0;

    IEnumerator Start()
    {
        streamEngineDevice = Singleton<StreamEngineDevice>.Instance;
        while (!streamEngineDevice.IsConnected)
        {
            yield return null;
        }

        streamEngineDevice.OnTobiiGazePoint.AddListener(OnGazePoint);

        init();
    }

    // setup heatmap and slider
    private void init()
    {
        recordingSliderMaterial.SetTextureOffset(texturePropertyName, new Vector2(0, 0));
        // set x, y tiling in both texture = set x tiling in slider
        recordingSliderMaterial.SetTextureScale(texturePropertyName, new Vector2(2, 1));

        saveTilingX = recordingSliderMaterial.GetTextureScale(texturePropertyName).x;

        bPlaying = false;
        bRecording = false;
        timer = 0;
        recordingTime = 0;

        // setup slider range - 10 seconds
        slider.maxValue = 10;
        slider.SetValueWithoutNotify(0);

        sliderEndTime.text = slider.maxValue.ToString("F0") + "s";

        bufferOnSliderBG.anchorMax = new Vector2(0, 1);
        heatMap.InitialiseTexture();
        gazePoints.Clear();
        bufferTime = 0;

        gpIndex = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // stop buffering when the required buffering time is reached
        if (bufferTime <= 10)
        {
            bufferTime += Time.deltaTime;
        }

        // playback only stored gazepoints - Offline
        if (bPlaying)
        {
            timer += Time.deltaTime;

            // playback only the recorded gazepoints
            if (timer >= recordingTime)
            {
                bPlaying = false;
                Debug.Log("Heatmap playback finished");
            }
            else
            {
                if (gpIndex < gazePoints.Count)
                {
                    long timeDiff = gazePoints[gpIndex].Timestamp - gazePoints[0].Timestamp;
                    // apply every gazepoint that the timer has passed - the gaze rate can exceed the frame rate
                    while (timer * 10e5 > timeDiff)
                    {
                        // apply only bAdd action
                        heatMap.AddHeat(true, gazePoints[gpIndex++], 0);
                        if (gpIndex == gazePoints.Count) break;
                        timeDiff = gazePoints[gpIndex].Timestamp - gazePoints[0].Timestamp;
                    }
                    // update the slider independently - don't invoke the callback - onvaluechange
                    slider.SetValueWithoutNotify(timer);
                    playHeadTimestamp = timeDiff;
                }
                else
                {
                    Debug.Log("No more gazepoints");
                    bPlaying = false;
                }
            }
        }
        else
        {
            // reset the replay loop only when not playing - to preserve playhead location and timestamp lookup for timestmap restoration
            gpIndex = 0;
        }

        // Recording - Live
        if (bRecording)
        {
            recordingTime += Time.deltaTime;

            // move slider - to save recording
            if (recordingTime >= slider.maxValue)
            {
                slider.maxValue = recordingTime;

                // tiling of the texture relative to increase in recorded time
                float newTilingX = (recordingTime / (10.0f)) * saveTilingX;

                // get last tilingscale values and only replace the x value
                Vector2 lastTilingScale = recordingSliderMaterial.GetTextureScale(texturePropertyName);
                Vector2 newTilingScale = new Vector2(newTilingX, lastTilingScale.y);

                recordingSliderMaterial.SetTextureScale(texturePropertyName, newTilingScale);
                sliderEndTime.text = recordingTime.ToString("F0") + "s";
            }

            // visually restore the playhead location
            slider.SetValueWithoutNotify(recordingTime);

            // update the buffering arrow
            bufferOnSliderBG.anchorMax = new Vector2(recordingTime / slider.maxValue, 1);

            // visually restore the playhead location linked to gazepoints
            if (gazePoints.Count > 1)
            {
                playHeadTimestamp = gazePoints[gazePoints.Count - 1].Timestamp - gazePoints[0].Timestamp;
            }
        }

        // update the buffer arrow until gazepoint data starts recording - Live
        if (gazePoints.Count == 0 && bufferOnSliderBG != null)
        {
            bufferOnSliderBG.anchorMax = new Vector2(bufferTime / slider.maxValue, 1);
        }

        // buffering gazepoints
        if (recordingSliderMaterial != null && bufferTime >= 10 && gazePoints.Count == 0)
        {
            // visually indicate that we are recording
            Vector2 offset = recordingSliderMaterial.GetTextureOffset(texturePropertyName);
            offset.x = offset.x + Time.deltaTime * scrollSpeed;

            recordingSliderMaterial.SetTextureOffset(texturePropertyName, offset);
        }

        // disable record button - when recording
        recordButton.interactable = bRecording ? false : true;
    }

    // Live update of Shape - add continous heatmap representation
    private void UpdateFunction()
    {
        // Live - update value continuously for real time feedback
        Tobii_GazePoint gazePointInfo = useResponsiveGazePoint ? streamEngineDevice.ResponsiveGazePoint : streamEngineDevice.GazePoint;

        if (gazePointInfo.IsValid)
        {
            // apply only bAdd action (don't delete with UpdateFunction)
            heatMap.AddHeat(true, gazePointInfo, 0);
        }
    }

    public void OnPlay()
    {
        // when the slider is moved into the middle or end
        if (gazePoints.Count == 0)
        {
            gazePoints = new List<Tobii_GazePoint>(streamEngineDevice.TobiiGazePoints);
        }

        timer = playHeadTimestamp / 10e5f;

        // Offline Playback
        bPlaying = true;
        bRecording = false;
    }

    public void OnStop()
    {
        if (gazePoints.Count == 0)
        {
            // store current data segment if live update is on
            recordingTime = bufferTime;
            gazePoints = new List<Tobii_GazePoint>(streamEngineDevice.TobiiGazePoints);
        }

        bPlaying = false;
        timer = 0;

        // reapply gazepoints - don't touch buffering gazepoints
        if (bRecording)
        {
            bRecording = false;

            // applied recorded eye gps as heatmaps       
            foreach (var gp in gazePoints)
            {
                heatMap.AddHeat(true, gp, 0);
            }

            // get the final time stamp for restoring the playback location for playhead location on slider
            playHeadTimestamp = gazePoints[gazePoints.Count - 1].Timestamp - gazePoints[0].Timestamp;
        }
    }

    public void OnPause()
    {
        bPlaying = !bPlaying;
        // the index is reset while paused - resume after the gazepoints the timer has already applied
        if (bPlaying) gpIndex = gazePoints.Count(gp => timer * 10e5 > gp.Timestamp - gazePoints[0].Timestamp);
    }

    public void OnRewind()
    {
        timer = 0;
    }

    public void OnClear()
    {
        heatMap.InitialiseTexture();
    }

    public void OnReset()
    {
        init();
    }

    public void OnRecord()
    {
        gazePoints = new List<Tobii_GazePoint>();
        heatMap.InitialiseTexture();

        timer = 0;
        recordingTime = 0;

        bRecording = true;
        bPlaying = false;
    }

    public void OnToggleRealTime(bool state)
    {
        Debug.Log("OnToggleRealTime: " + state);
        if (state)
        {
            InvokeRepeating("UpdateFunction", 1.0f / updateRate, 1.0f / updateRate);
        }
        else
        {
            CancelInvoke("UpdateFunction");
        }
    }

    // listener of time slider
    public void OnTimeSlider(float value)
    {
        bPlaying = false;
        // on slider movement dont record anymore instead OnStop converts automatically from record to playback
        if (bRecording) { OnStop(); bRecording = false; }

        // if slider is moved into the middle or end
        if (gazePoints.Count == 0)
        {
            gpIndex = 0;
            heatMap.InitialiseTexture();
            gazePoints = new List<Tobii_GazePoint>(streamEngineDevice.TobiiGazePoints);
            // default record time
            recordingTime = bufferTime;
        }

        // +++ is playing forwards from now ... --- playing backwards
        float newPlayHeadTimestamp = value * 10e5f; //initially scaled into seconds
        if (playHeadTimestamp < newPlayHeadTimestamp)
        {
            for (int i = 0; i < gazePoints.Count; ++i)
            {
                // check if the timestamps are in bounds of playHead - new slider timestamp
                // apply only until playHeadTimestamp for keeping track
                if ((gazePoints[i].Timestamp - gazePoints[0].Timestamp) > playHeadTimestamp && (gazePoints[i].Timestamp - gazePoints[0].Timestamp) < newPlayHeadTimestamp)
                {
                    playHeadTimestamp = gazePoints[i].Timestamp - gazePoints[0].Timestamp;
                    heatMap.AddHeat(true, gazePoints[i], 0);
                }
            }
        }
        else
        {
            for (int i = gazePoints.Count - 1; i > 0; --i)
            {          
                // check if the timestamps are in bounds of playHead - new slider timestamp
                // apply only until playHeadTimestamp for keeping track
                if ((gazePoints[i].Timestamp - gazePoints[0].Timestamp) <= playHeadTimestamp && (gazePoints[i].Timestamp - gazePoints[0].Timestamp) > newPlayHeadTimestamp)
                {
                    playHeadTimestamp = gazePoints[i].Timestamp - gazePoints[0].Timestamp;
                    heatMap.AddHeat(false, gazePoints[i], 0);
                }
            }
        }
    }

    // raw mode - true heatmap without smoothing
    public void OnGazePoint(Tobii_GazePoint gazePoint)
    {
        if (bRecording)
        {
          gazePoints.Add(gazePoint);
        }
    }

    private void OnDestroy()
    {
        if (streamEngineDevice != null)
        {
            streamEngineDevice.OnTobiiGazePoint.RemoveListener(OnGazePoint);
        }
    }
}
