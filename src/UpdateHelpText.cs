/*
 * Fills a help panel's title and description for the scene at a given position in the configured
 * scene order, then asks the help menu to open for a time taken from that scene's configuration.
 * The scene name stored at that position picks one of five per-scene configuration blocks, each
 * supplying text, title and duration. Any other name gets fixed placeholder texts and a zero
 * duration.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UpdateHelpText : MonoBehaviour
{
    public Text textSceneTitle;
    public Text textDescription;
    public GazeAwareFrameworkMenuBtn helpMenu;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// sceneNo indexes the loaded config's SceneOrder, so it must lie inside that list's range. The
    /// string stored there, not the number, decides which block is read. For example, if SceneOrder
    /// is ["Zoom", "Regions"], sceneNo 1 loads the Regions texts and duration.
    /// </summary>
    public void UpdateHelpTextFromSceneNo(int sceneNo)
    {
        float duration = 0;
        
        switch(Singleton<ConfigurationManager>.Instance.LoadedConfig.SceneOrder[sceneNo])
        {
            case "Carousel": 
                textDescription.text = Singleton<ConfigurationManager>.Instance.LoadedConfig.CarouselConfiguration.InformationScreenText;
                textSceneTitle.text = Singleton<ConfigurationManager>.Instance.LoadedConfig.CarouselConfiguration.InformationScreenTitle;
                duration = Singleton<ConfigurationManager>.Instance.LoadedConfig.CarouselConfiguration.InformationScreenDuration;
                break;
            case "Zoom":
                textDescription.text = Singleton<ConfigurationManager>.Instance.LoadedConfig.ZoomConfiguration.InformationScreenText;
                textSceneTitle.text = Singleton<ConfigurationManager>.Instance.LoadedConfig.ZoomConfiguration.InformationScreenTitle;
                duration = Singleton<ConfigurationManager>.Instance.LoadedConfig.ZoomConfiguration.InformationScreenDuration;
                break;
            case "Head Zoom":
                textDescription.text = Singleton<ConfigurationManager>.Instance.LoadedConfig.HeadZoomConfiguration.InformationScreenText;
                textSceneTitle.text = Singleton<ConfigurationManager>.Instance.LoadedConfig.HeadZoomConfiguration.InformationScreenTitle;
                duration = Singleton<ConfigurationManager>.Instance.LoadedConfig.HeadZoomConfiguration.InformationScreenDuration;
                break;
            case "Thumbnails":
                textDescription.text = Singleton<ConfigurationManager>.Instance.LoadedConfig.ThumbnailsConfiguration.InformationScreenText;
                textSceneTitle.text = Singleton<ConfigurationManager>.Instance.LoadedConfig.ThumbnailsConfiguration.InformationScreenTitle;
                duration = Singleton<ConfigurationManager>.Instance.LoadedConfig.ThumbnailsConfiguration.InformationScreenDuration;
                break;
            case "Regions":
                textDescription.text = Singleton<ConfigurationManager>.Instance.LoadedConfig.RegionsConfiguration.InformationScreenText;
                textSceneTitle.text = Singleton<ConfigurationManager>.Instance.LoadedConfig.RegionsConfiguration.InformationScreenTitle;
                duration = Singleton<ConfigurationManager>.Instance.LoadedConfig.RegionsConfiguration.InformationScreenDuration;
                break;
            // Reached for any name that does not match exactly, including a case difference such
            // as "zoom"; the zero duration is still passed on to openTimedHelp.
            default:
                textSceneTitle.text = "No title given";
                textDescription.text = "No help provided for this scene.";
                duration = 0.0f;
                break;
        }

        // Every branch sets both texts before this call, so the menu always opens with the content
        // for the requested scene.
        helpMenu.openTimedHelp(duration);
    }
}
