using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Outro : MonoBehaviour
{
    [SerializeField]
    private CarouselScrollView scrollView;

    public Text headingText;
    public Text subHeadingText;
    public Text subSubHeadingText;
    public GameObject TobiiLogo;
    public GameObject DimPanel;
    [SerializeField]
    private Text __learnMoreURLText;

    private float _progressTimer;
    private OutroConfiguration _config;
    private StreamEngineDevice _streamEngineDevice;

    /// <summary>
    /// Handle setup including loading thumbnail images from the configurations images folder.
    /// Images support a variety of formats as long as their file extension is contained in the filter
    /// </summary>
    private IEnumerator Start()
    {
        _streamEngineDevice = StreamEngineDevice.Instance;

        _config = ConfigurationManager.Instance.LoadedConfig.OutroConfiguration;

        __learnMoreURLText.text = _config.LearnMoreURL.Replace("https://", "").Replace("http://", "");
        headingText.text = _config.SceneHeadingText;
        subHeadingText.text = _config.SceneSubHeadingText;
        subSubHeadingText.text = _config.SceneSubSubHeadingText;
        TobiiLogo.SetActive(_config.ShowTobiiLogo);
        DimPanel.SetActive(_config.DimBackground);
        this.GetComponent<ChangeTheme>().SetTheme(ConfigurationManager.Instance.LoadedConfig.ConfigConfiguration.UseLightTheme);

        if (_config.ImageFolderPath == "")
        {
            Debug.LogError("Outro scene. No image folder path set in configuration file, using default graphic.");
        }
        else
        {
            IEnumerable<string> filePathList = Directory.EnumerateFiles(Path.Combine(Application.streamingAssetsPath, _config.ImageFolderPath), "*.*").Where(f => f.EndsWith(".jpeg") || f.EndsWith(".jpg") || f.EndsWith(".gif") || f.EndsWith(".png") || f.EndsWith(".JPEG") || f.EndsWith(".JPG") || f.EndsWith(".GIF") || f.EndsWith(".PNG"));
            List<ScrollCell> cellData = new List<ScrollCell>();
            foreach (string filePath in filePathList)
            {
                cellData.Add(new ScrollCell { Message = Path.GetFileName(filePath), Texture = ConfigurationManager.LoadTexture(filePath) });
                yield return null;
            }

            scrollView.UpdateData(cellData);
            scrollView.enabled = true;
        }
    }

    /// <summary>
    /// Update timers etc
    /// </summary>
    private void Update()
    {
        _progressTimer += Time.deltaTime;

        if (Input.GetKeyDown(KeyCode.N) || _progressTimer > _config.ProgressDelay)
        {
            scrollView.ScrollToNext(_config.Loop);
            _progressTimer = 0;
        }
    }

    /// <summary>
    /// callback when user clicks on contact us button
    /// </summary>
    public void HandleContactButton()
    {
        Application.OpenURL(_config.ContactURL);
    }

    /// <summary>
    /// callback when user clicks on learn more button
    /// </summary>
    public void HandleLearnMoreButton()
    {
        Application.OpenURL(_config.LearnMoreURL);
    }

    /// <summary>
    /// Open a URL to a survey or feedback website
    /// </summary>
    public void HandleFeedbackButton()
    {
        Application.OpenURL(_config.FeedbackURL);
    }

    /// <summary>
    /// change scene back to the first scene
    /// </summary>
    public void HandleReturnToTheBeginningButton()
    {
        SceneHandler.Instance.ChangeSceneByName(_config.SceneNameToReturnTo);
    }
}
