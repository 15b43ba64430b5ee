/*
 * Scrolls a vertical list of images by eye gaze. Start waits for the eye tracker to connect, then
 * applies the theme and configuration, loads images from a streaming-assets folder into stacked
 * Image objects, and starts SteadyUpdate at 60 calls per second. Update turns the gaze's vertical
 * position into a target rate. SteadyUpdate smooths that rate and adds it to the scrollbar value,
 * clamped to 0..1. LateUpdate keeps each image as wide as the content while preserving its aspect
 * ratio.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public class AutoScrollHandler : MonoBehaviour
{
    public ScrollRect scrollRect;
    StreamEngineDevice _streamEngineDevice;
    /// <summary>
    /// Velocity state for Mathf.SmoothDamp; it must persist between SteadyUpdate calls or the
    /// easing restarts each time.
    /// </summary>
    float currentVelocity = 0.0f;

    public float smoothing = 0.1f;
    /// <summary>
    /// Target change in scrollbar value per SteadyUpdate call. Update rewrites it every frame, and
    /// it stays zero when the gaze falls outside both scroll bands.
    /// </summary>
    public float rate = 0.0f;
    float smoothedRate;

    public float scrollSpeed = 1.0f;

    /// <summary>
    /// Zone limits as normalised gaze y: below normalisedTopZone gives one scroll band, between
    /// normalisedBottomZone and normalisedDeadEndZone gives the other, and other positions give no
    /// scrolling.
    /// </summary>
    public float normalisedTopZone = 0.2f;
    public float normalisedBottomZone = 0.6f;
    public float normalisedDeadEndZone = 0.8f;
    public bool bEnabled = true;

    public Transform scrollViewContent;
    public GameObject StackableImagePrefab;

    public GameObject longText;

    [SerializeField]
    CircadiumRythmFilterHandler circadianRythmFilterHandler;

    [SerializeField]
    Camera camera;

    /// <summary>
    /// Stays null until Start has finished waiting for the device, so LateUpdate does nothing
    /// before then.
    /// </summary>
    List<Image> images;

    IEnumerator Start ()
    {
        _streamEngineDevice = StreamEngineDevice.Instance;
        // Polls once per frame until the eye tracker reports a connection; nothing below runs
        // before that.
        while (!_streamEngineDevice.IsConnected)
        {
            yield return null;
        }

        OnThemeChange(ConfigurationManager.Instance.LoadedConfig.ConfigConfiguration.UseLightTheme);

        images = new List<Image> ();

        // SteadyUpdate runs on a fixed 1/60 s timer, so the scroll step per call does not depend
        // on the frame rate.
        InvokeRepeating ("SteadyUpdate", 0.0f, 1.0f / 60.0f);

        var autoScrollConfiguration = ConfigurationManager.Instance.LoadedConfig.AutoScrollConfiguration;
        var folderPath = System.IO.Path.Combine (Application.streamingAssetsPath, autoScrollConfiguration.ImageFolderPath);
        scrollSpeed = autoScrollConfiguration.ScrollSpeed;
        circadianRythmFilterHandler.GetComponent<CanvasGroup>().alpha = autoScrollConfiguration.CircadianFilterAlpha;
        circadianRythmFilterHandler.useSystemTimeOfDay = autoScrollConfiguration.UseSystemTimeOfDay;
        circadianRythmFilterHandler.gameObject.SetActive (autoScrollConfiguration.UseCircadianFilter);
        circadianRythmFilterHandler.timeOfDay = autoScrollConfiguration.CircadianFilterTimeOfDay;

        var filePaths = new List<string>();
        if(Directory.Exists(folderPath))
        {
            // Only the listed all-lower-case or all-upper-case extensions qualify; mixed case such
            // as .Png is skipped.
            filePaths = Directory.EnumerateFiles(folderPath, "*.*").Where(f => f.EndsWith(".jpeg")|| f.EndsWith(".jpg") || f.EndsWith(".gif") || f.EndsWith(".png") || f.EndsWith(".JPEG") || f.EndsWith(".JPG") || f.EndsWith(".GIF") || f.EndsWith(".PNG")).ToList<string>();
        }
        // A missing folder or a folder with no matching files leaves the list empty, and the long
        // text is shown instead.
        if(filePaths.Count() == 0)
        {
            longText.SetActive(true);
        }
        else
        {
            longText.SetActive(false);
            for (int i = 0; i < filePaths.Count(); i++)
            {
                var imageToSpawn = Instantiate(StackableImagePrefab, scrollViewContent);
                imageToSpawn.name = "Image" + i;
                imageToSpawn.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                Texture2D tex = ConfigurationManager.LoadTexture(filePaths.ElementAt(i));
                RectTransform rect = imageToSpawn.GetComponent<RectTransform>();

                // Scales each image to the content width. For example, with a width of 800 and a
                // 1600x1200 texture, the factor is 0.5 and the height is 600.
                float newWidth = scrollViewContent.GetComponent<RectTransform>().rect.width;
                float newFactor = newWidth / tex.width;

                rect.sizeDelta = new Vector2(newWidth, tex.height * newFactor);

                Sprite mySprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2());
                imageToSpawn.GetComponent<Image>().sprite = mySprite;
                images.Add(imageToSpawn.GetComponent<Image>());
            }
        }
    }

    private void LateUpdate ()
    {
        // Guards the frames before Start has created the list.
        if (images == null)
        {
            return;
        }

        float width = scrollViewContent.GetComponent<RectTransform> ().rect.width;
        for (int i = 0; i < images.Count; i++)
        {
            // Recomputed every late frame so the images follow changes in the content width.
            float newFactor = width / images[i].sprite.texture.width;

            images[i].GetComponent<RectTransform> ().sizeDelta = new Vector2(width, images[i].sprite.texture.height * newFactor);
        }
    }

    void Update ()
    {
        if (!bEnabled)
        {
            // While disabled, the view is pinned at value 1 each frame and no rate is set.
            scrollRect.verticalNormalizedPosition = 1;
            return;
        }

        rate = 0.0f;
        // Falls back to 0.3 when the gaze is invalid. With the default zones of 0.2 and 0.6, this
        // lies in neither band, so the rate stays zero.
        float normalisedGazePointY = 0.3f;
        Tobii_GazePoint gazez = _streamEngineDevice.GazePoint;
        if (gazez.IsValid)
        {
            normalisedGazePointY = gazez.Point.y;
        }

        // Lower band: Map is given input range normalisedBottomZone..2 and output range 0..-0.007,
        // and the result is then scaled by scrollSpeed/10.
        if (normalisedGazePointY > normalisedBottomZone && normalisedGazePointY < normalisedDeadEndZone)
            rate = normalisedGazePointY.Map (normalisedBottomZone, 2.0f, 0.0f, -0.007f) * scrollSpeed / 10.0f;

        // Upper band: input range -2..normalisedTopZone onto 0.011..0, scaled by scrollSpeed/2.
        // This is checked second, so it would win wherever the bands overlapped.
        if (normalisedGazePointY < normalisedTopZone)
            rate = normalisedGazePointY.Map (-2.0f, normalisedTopZone, 0.011f, 0.0f) * scrollSpeed / 2.0f;
    }

    void SteadyUpdate ()
    {
        // Eases the applied rate toward the latest target over the smoothing time, so gaze jitter
        // does not jerk the list.
        smoothedRate = Mathf.SmoothDamp (smoothedRate, rate, ref currentVelocity, smoothing);
        scrollRect.verticalScrollbar.value += smoothedRate;

        // Clamps to 0..1. The early return only skips the upper check, which cannot apply once the
        // value is 0.
        if (scrollRect.verticalScrollbar.value < 0.0f)
        {
            scrollRect.verticalScrollbar.value = 0.0f;
            return;
        }

        if (scrollRect.verticalScrollbar.value > 1.0f)
            scrollRect.verticalScrollbar.value = 1.0f;
    }

    public void OnThemeChange(bool light)
    {
        // Light theme gives a white camera background, and dark gives black.
        camera.backgroundColor = light ? Color.white : Color.black;
    }
}
