/*
 * Holds the children's book settings and a UI component that shows them and saves each edit. Start
 * copies the loaded configuration into the input fields, turning the stored relative image folder
 * into a full path under the streaming assets folder. The folder browser only fills the path
 * field. The field's change handler strips the prefix again before storing the path. Every change
 * handler calls Save right after setting its field, so each edit is persisted at once.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ChildrensBookConfiguration
{
    public string ImageFolderPath;
    public string InformationScreenTitle;
    public string InformationScreenText;
    public float InformationScreenDuration;
}

public class ChildrensBookConfigurationUI : MonoBehaviour
{
    [SerializeField] private InputField _imageFolderPathInput;
    [SerializeField] private Text _errorMsg;
    [SerializeField] private InputField _informationTitle;
    [SerializeField] private InputField _informationText;

    void Start()
    {
        ChildrensBookConfiguration config = ConfigurationManager.Instance.LoadedConfig.ChildrensBookConfiguration;
        // An empty stored path leaves the field as the scene set it. Otherwise the relative path
        // is shown joined to the streaming assets folder.
        if (!string.IsNullOrEmpty(config.ImageFolderPath))
        {
            _imageFolderPathInput.text = Path.Combine(Application.streamingAssetsPath, config.ImageFolderPath);
        }
        _informationTitle.text = config.InformationScreenTitle;
        _informationText.text = config.InformationScreenText;
    }

    public void BrowseForImageFolder()
    {
        SimpleFileBrowser.FileBrowser.ShowLoadDialog(OnFolderSelected, OnCancel, true, Application.streamingAssetsPath, "Select Image Folder", "Select");
    }
    private void OnCancel() {}
    /// <summary>
    /// Only the input field text is written here; storing and saving happen in
    /// OnImageFolderPathChanged.
    /// </summary>
    private void OnFolderSelected(string path)
    {
        _imageFolderPathInput.text = path;
    }

    public void OnImageFolderPathChanged(string path)
    {
        // The backslash form of the streaming assets path is rewritten to the forward-slash form,
        // so a path with either separator style passes the checks below.
        path = path.Replace(Application.streamingAssetsPath.Replace('/', '\\'), Application.streamingAssetsPath);
        _errorMsg.enabled =  !path.Contains(Application.streamingAssetsPath);
        // Paths outside the streaming assets folder show the error text and are not stored.
        // Example: with streaming assets at C:/App/StreamingAssets, the input
        // C:\App\StreamingAssets\Books\One becomes C:/App/StreamingAssets\Books\One, passes this
        // check, and is stored as Books\One.
        if (!path.Contains(Application.streamingAssetsPath))
        {
            return;
        }
        // Both separators are tried because the character after the prefix may be either one.
        path = path.Replace(Application.streamingAssetsPath + "/", "");
        path = path.Replace(Application.streamingAssetsPath + "\\", "");
        ConfigurationManager.Instance.LoadedConfig.ChildrensBookConfiguration.ImageFolderPath = path;
        ConfigurationManager.Instance.Save();
    }

    public void OnInformationTitleChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.ChildrensBookConfiguration.InformationScreenTitle = s;
        ConfigurationManager.Instance.Save();
    }

    public void OnInformationTextChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.ChildrensBookConfiguration.InformationScreenText = s;
        ConfigurationManager.Instance.Save();
    }
}
