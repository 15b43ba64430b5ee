using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System;

public class CircadiumRythmFilterHandler : MonoBehaviour
{
    [SerializeField]
    Image filterImage;

    [SerializeField]
    bool useResponsiveGazePoint = true;

    [SerializeField]
    Color dayColor = Color.blue;
    [SerializeField]
    Color nightColor = Color.red;

    private StreamEngineDevice streamEngineDevice;
    RectTransform canvasRectTransform;
    public bool useSystemTimeOfDay = false;  // Set to true to use the system's local time
    public float timeOfDay = 0.0f; // Time of day from 0 (midnight) to 1 (midnight next day)

    IEnumerator Start()
    {
        canvasRectTransform = GetComponent<RectTransform>();
        streamEngineDevice = Singleton<StreamEngineDevice>.Instance;
        while (!streamEngineDevice.IsConnected)
        {
            yield return null;
        }

        if (!streamEngineDevice.bResponsiveGaze)
            useResponsiveGazePoint = false;

        OnScaleSlider(filterImage.transform.localScale.x);
        OnAlphaSlider(filterImage.color.a);
        OnTimeOfDaySlider(timeOfDay);
    }

    void Update()
    {
        Tobii_GazePoint gazePoint = useResponsiveGazePoint ? streamEngineDevice.ResponsiveGazePoint : streamEngineDevice.GazePoint;
        if (gazePoint.IsValid)
        {
        
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRectTransform, gazePoint.ScreenPoint, Camera.main, out localPoint);
            filterImage.rectTransform.anchoredPosition = localPoint;
        }
        // Calculate the time of day in a 0 to 1 range

        if (useSystemTimeOfDay)
        {
            float systemTimeOfDay = DateTime.Now.Hour + DateTime.Now.Minute / 60f;
            systemTimeOfDay /= 24;
            // Interpolate color based on time of day
            // Note: Using float overload of Color.Lerp for smooth color interpolation
            filterImage.color = Color.Lerp(dayColor, nightColor, systemTimeOfDay);
        } else
        {
            filterImage.color = Color.Lerp(dayColor, nightColor, timeOfDay);
        }
    }

    public void OnTimeOfDaySlider(float val)
    {
        if (useSystemTimeOfDay)
            return;

        timeOfDay = val;
        // Interpolate color based on time of day
        // Note: Using float overload of Color.Lerp for smooth color interpolation
        filterImage.color = Color.Lerp(dayColor, nightColor, val);
    }

    public void OnScaleSlider(float val)
    {
        filterImage.transform.localScale = new Vector3(val, val, 1);
    }

    public void OnAlphaSlider(float val)
    {
        dayColor = new Color(dayColor.r, dayColor.g, dayColor.b, val);
        nightColor = new Color(nightColor.r, nightColor.g, nightColor.b, val);
    }
}
