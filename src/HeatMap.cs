using UnityEngine;
using UnityEngine.UI;
using Tobii.XR;

public class HeatMap : Map
{
    public RawImage rawImage;
    public bool useResponsiveGazePoint;

    public float bubbleSizeInPixels = 15.0f;   // size (pixels*2) to change the area on which to apply heatmap
    public Vector2Int resolution = new Vector2Int(192, 108);

    public float burnRate = 40f; // this determines the hotness of the heat map representation over the time - bigger value => slower
    private Texture2D texture;

    private float deltaTime = 0.0f;
    private float updateInterval = 0.5f;

    // Start is called before the first frame update
    void Start()
    {
        // assign the rawImage and set it to 192, 108 (imagine WVGA for android phones), this results in a stetched vga image
        texture = new Texture2D(resolution.x, resolution.y);
        rawImage.texture = texture;

        InitialiseTexture();
    }

    //reset to colour red with no brightness - useful to clear the previous heat map
    public override void InitialiseTexture()
    {
        if (this.texture == null)
        {
            texture = new Texture2D(resolution.x, resolution.y);
            rawImage.texture = texture;
        }
        Color[] pixels = new Color[resolution.x * resolution.y];
        for (int y = 0; y < resolution.y; y++)
        {
            for (int x = 0; x < resolution.x; x++)
            {
                pixels[y * resolution.x + x] = new Color(1f, 0f, 0f, 0f);
            }
        }

        texture.SetPixels(pixels);
        texture.Apply();
    }

    // bAdd (brighten) invokes addition of brightness 
    public override void AddHeat(bool bAdd, Tobii_GazePoint gp, int index)
    {
        Vector2 screenPoint = new Vector2(gp.ScreenPoint.x, gp.ScreenPoint.y);

        // Get the actual gaze point in the texture bounds
        int bubbleSize = (int)bubbleSizeInPixels;

        int x = MapFloatToRoundedInt(screenPoint.x, 0, Screen.width, 0, resolution.x);
        int y = MapFloatToRoundedInt(screenPoint.y, 0, Screen.height, 0, resolution.y);

        x = Mathf.Clamp(x, 0, resolution.x);
        y = Mathf.Clamp(y, 0, resolution.y);

        // Clamp the bounds 
        for (int j = y - bubbleSize; j <= y + bubbleSize; j++)
        {
            for (int i = x - bubbleSize; i <= x + bubbleSize; i++)
            {
                // make sure it applies only to the pixels that are in the resolution bounds
                if (i >= 0 && i < resolution.x && j >= 0 && j < resolution.y)
                {
                    // check if i and j are within the circle region
                    float distance = Mathf.Sqrt((i - x) * (i - x) + (j - y) * (j - y));
                    if (distance <= bubbleSize)
                    {
                        float brightness = 1.0f - (distance / bubbleSize);

                        // Create initial new pixelcolor
                        var pixelColor = texture.GetPixel(i, j);

                        Color color = MapValueToColor(pixelColor.a);
   
                        color.a = pixelColor.a + brightness / burnRate * (bAdd ? 1f : -1f);

                        pixelColor = color;

                        texture.SetPixel(i, j, pixelColor);
                    }
                }
            }
        }

        texture.Apply();
    }

    Color MapValueToColor(float value)
    {
        value = Mathf.Clamp01(value); // Ensure value is between 0 and 1

        Color color;

        if (value < 0.5f)
        {
            // Blue to Green
            color = Color.Lerp(Color.blue, Color.green, value * 2.0f);
        }
        else
        {
            // Green to Red
            color = Color.Lerp(Color.green, Color.red, (value - 0.5f) * 2.0f);
        }

        return color;
    }

    int MapFloatToRoundedInt(float value, float inMin, float inMax, int outMin, int outMax)
    {
        // Clamp the float value to the input range
        value = Mathf.Clamp(value, inMin, inMax);

        // Map the float value to a normalized value between 0 and 1
        float normalizedValue = (value - inMin) / (inMax - inMin);

        // Map the normalized value to an integer range and round it
        int mappedValue = Mathf.RoundToInt(outMin + (outMax - outMin) * normalizedValue);

        return mappedValue;
    }

    public override void Update()
    {
        deltaTime += Time.deltaTime;

        if (deltaTime > updateInterval)
        {
            // Subtract the updateInterval from the deltaTime to prevent fps loss like fps=29.xx
            deltaTime -= updateInterval; 
        }
    }
}
