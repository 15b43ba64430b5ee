/*
 * Sets up a gaze analytics scene from the saved configuration. Start looks for image files in the
 * configured folder under StreamingAssets. It shows the first one found as the scene image, or
 * shows the text object when none is found. It then instantiates the analytics overlay prefab as a
 * child, copies its own display flags and the configured recording and plot values into the
 * prefab's CanvasAnalyticsHandler, and calls OnInit to apply them.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;

using UnityEngine.UI;

public class GazeAnalyticsSceneHandler : MonoBehaviour
{
    [SerializeField]
    GameObject analyticsOverlayPrefab;

    [SerializeField]
    Image sceneImage;

    [SerializeField]
    TMP_Text text;

    public bool DisplayAnalyticsTab = true;
    [Tooltip("Shortcut key: 'a'")]
    public bool ShowAnalyticsPanel = true;
    public bool ShowScrubBar = true;
    public bool ShowGrid = true;
    public bool SlideIn = true;
    public bool ShowFixationCount = true;

    CanvasAnalyticsHandler canvasAnalyticsHandler;

    GazeAnalyticsConfiguration _config;

    void Start()
    {
        _config = Singleton<ConfigurationManager>.Instance.LoadedConfig.GazeAnalyticsConfiguration;

        string folder = Path.Combine(Application.streamingAssetsPath, _config.ImageFolderPath);
        IEnumerable<string> files = new List<string>();
        if (Directory.Exists(folder))
        {
            // Only the top folder is searched. Extensions match only in all-lower or all-upper
            // case, so a .Png file is skipped.
            files = Directory.EnumerateFiles(folder, "*.*")
            .Where(f => f.EndsWith(".jpeg") || f.EndsWith(".jpg") || f.EndsWith(".gif") || f.EndsWith(".png") || f.EndsWith(".JPEG") || f.EndsWith(".JPG") || f.EndsWith(".GIF") || f.EndsWith(".PNG"));
        }

        if (text != null)
        {
            // files is lazily evaluated, so each Count and ElementAt call enumerates the folder
            // again.
            text.gameObject.SetActive(files.Count() == 0);
        }

        if (files.Count() > 0)
        {
            // Which file comes first depends on the file system's enumeration order; the list is
            // not sorted. The sprite pivot is its bottom-left corner.
            Texture2D texture = ConfigurationManager.LoadTexture(files.ElementAt(0));
            Sprite s = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            if (sceneImage != null)
            {
                sceneImage.sprite = s;                
            }
        }

        GameObject AnalyticsOverlay = Instantiate(analyticsOverlayPrefab, transform);
        if (AnalyticsOverlay != null)
        {
            canvasAnalyticsHandler = AnalyticsOverlay.GetComponent<CanvasAnalyticsHandler>();
            if (canvasAnalyticsHandler != null)
            {
                canvasAnalyticsHandler.DisplayAnalyticsTab = DisplayAnalyticsTab;
                canvasAnalyticsHandler.ShowAnalyticsPanel = ShowAnalyticsPanel;
                canvasAnalyticsHandler.ShowScrubBar = ShowScrubBar;
                canvasAnalyticsHandler.GetComponent<Canvas>().worldCamera = Camera.main;
                canvasAnalyticsHandler.SlideIn = SlideIn;
                canvasAnalyticsHandler.ShowGrid = ShowGrid;
                canvasAnalyticsHandler.ShowFixationCount = ShowFixationCount;
                // Gaze plot alpha is forced to 1 here instead of being read from the
                // configuration; heat map alpha keeps the prefab's value.
                canvasAnalyticsHandler.gazePlotAlpha = 1;
                canvasAnalyticsHandler.fixationRadiusInPixels = _config.FixationRadiusInPixels;
                canvasAnalyticsHandler.gazePointRecordFrequency = _config.GazePointRecordFrequency;
                canvasAnalyticsHandler.recordBufferLengthInSeconds = _config.RecordBufferLengthInSeconds;
                canvasAnalyticsHandler.heatMapHeat = _config.HeatMapHeat;
                // Applies the values just copied; the handler's own Start calls OnInit again
                // later, which restarts recording.
                canvasAnalyticsHandler.OnInit();
            }
        }
    }
}
