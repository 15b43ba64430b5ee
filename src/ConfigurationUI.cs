/*
 * Drives the configuration scene by building the unchosen and chosen scene lists from the loaded
 * configuration, then waiting for StreamEngineDevice to connect before it fills the dropdowns and
 * toggles and fades out a cover image. The settings handlers write straight into
 * ConfigurationManager.Instance.LoadedConfig, the state every method here shares, and save it at
 * once; changes to Nexus mode or the Nexus webcam settings also turn the restart notice red.
 * Dragging items into or out of the chosen list inserts or removes scenes in the config's scene
 * order by title. File dialogs publish the working directory as a zip and load or save the config
 * as JSON. Loading reloads scene 0, so the UI is rebuilt from the new file.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI.Extensions.ReorderableList;
using TMPro;
using UnityEngine.UI;
using System.IO.Compression;
using SimpleFileBrowser;
using System;


public class ConfigurationUI : MonoBehaviour
{
    [SerializeField]
    private SceneListElement _sceneListElementPrefab;

    [SerializeField]
    private RectTransform _unselectedListContent;

    [SerializeField]
    private RectTransform _selectedListContent;

    [SerializeField]
    private Transform SceneConfigPanelsParent;

    [SerializeField]
    private TMP_Dropdown DropDownReturnSceneName;

    [SerializeField]
    private Toggle ToggleForceNexus;

    [SerializeField]
    private GameObject overridenFOVText;

    [SerializeField]
    private GameObject overridenARText;

    [SerializeField]
    private Toggle ToggleUseLightTheme;

    [SerializeField]
    private Toggle ToggleUse3DDisplay;

    [SerializeField]
    private TMP_InputField WebCamFovInput;

    [SerializeField]
    private TMP_Dropdown WebCamAspectRatioDropdown;

    [SerializeField]
    private TMP_Text textRestartRequired;

    [SerializeField]
    private Image imageSceneFader;

    /// <summary>
    /// Seconds the cover image stays fully opaque after setup before the fade starts.
    /// </summary>
    [SerializeField]
    private float sceneFaderDelay;

    /// <summary>
    /// Roughly how many seconds the fade lasts: each frame, alpha falls by deltaTime /
    /// sceneFaderSpeed, with deltaTime read once when the fade begins. At 60 fps and a speed of
    /// 0.5, that is about 0.033 per frame, so an alpha of 1 reaches 0 in about 30 frames.
    /// </summary>
    [SerializeField]
    private float sceneFaderSpeed;

    private bool _includeConfigScene;

    /// <summary>
    /// Runs as a coroutine. The scene lists appear at once, but every other control and the fade
    /// wait until the device is connected, so the cover image stays up until then. The device
    /// reference is read once before waiting, and the lambda tests that same reference each frame.
    /// </summary>
    private IEnumerator Start()
    {
        ConfigConfiguration configConfiguration = ConfigurationManager.Instance.LoadedConfig.ConfigConfiguration;

        InitializeSceneLists();

        StreamEngineDevice _device = StreamEngineDevice.Instance;
        yield return new WaitUntil(() =>
        {
            return _device != null && _device.IsConnected;
        });
        // The notice appears only when the device override is enabled and gives a positive
        // diagonal angle; a zero angle counts as no override.
        if (_device.deviceOverridesData.camera.fov.enabled && _device.deviceOverridesData.camera.fov.diagonal_degrees > 0)
        {
            overridenFOVText.SetActive(true);
        }
        // A positive product of width and height stands for a usable ratio: 16 x 9 = 144 shows the
        // notice, while a zero width gives 0 and hides it.
        if (_device.deviceOverridesData.camera.aspect_ratio.enabled && _device.deviceOverridesData.camera.aspect_ratio.width * _device.deviceOverridesData.camera.aspect_ratio.height > 0)
        {
            overridenARText.SetActive(true);
        }

        // Option 0 is Off and option i + 1 holds SceneOrder[i], so dropdown indices run one ahead
        // of scene order indices. The options are built once from SceneOrder here and do not
        // follow later list edits.
        DropDownReturnSceneName.options = new List<TMP_Dropdown.OptionData>();
        DropDownReturnSceneName.options.Add(new TMP_Dropdown.OptionData("Off"));
        for (int i = 0; i < ConfigurationManager.Instance.LoadedConfig.SceneOrder.Count; i++)
        {
            DropDownReturnSceneName.options.Add(new TMP_Dropdown.OptionData(ConfigurationManager.Instance.LoadedConfig.SceneOrder[i]));
        }
        int returnSceneNameIndex = ConfigurationManager.Instance.LoadedConfig.SceneOrder.IndexOf(ConfigurationManager.Instance.LoadedConfig.ConfigConfiguration.SceneNameToReturnTo);
        // A missing scene gives -1, which maps to 0, the off setting.
        DropDownReturnSceneName.SetValueWithoutNotify(returnSceneNameIndex + 1);

        ToggleForceNexus.isOn = configConfiguration.ForceNexus;

        ToggleUseLightTheme.isOn = configConfiguration.UseLightTheme;

        ToggleUse3DDisplay.isOn = configConfiguration.Use3DDisplay;

        WebCamFovInput.text = configConfiguration.NexusWebCamFov.ToString();
        WebCamAspectRatioDropdown.options = new List<TMP_Dropdown.OptionData> { new TMP_Dropdown.OptionData("16:9"), new TMP_Dropdown.OptionData("4:3"), new TMP_Dropdown.OptionData("1:1"), new TMP_Dropdown.OptionData("3:2"), new TMP_Dropdown.OptionData("5:4"), new TMP_Dropdown.OptionData("16:10") };
        // SetValueWithoutNotify keeps setup from calling OnWebCamAspectRatioChanged and saving. A
        // stored ratio that is not one of the six options makes FindIndex return -1.
        WebCamAspectRatioDropdown.SetValueWithoutNotify(WebCamAspectRatioDropdown.options.FindIndex(x => x.text == configConfiguration.NexusWebCamAspectRatio));

        StartCoroutine(FadeOutSceneFader());
    }

    /// <summary>
    /// Scenes in SceneOrder go to the chosen list in their saved order, and every other known scene
    /// goes to the other list, except Quit, which is left out of the unchosen list. A name repeated
    /// in SceneOrder gives one element per occurrence.
    /// </summary>
    private void InitializeSceneLists()
    {
        List<string> selectedScenes = ConfigurationManager.Instance.LoadedConfig.SceneOrder;

        IEnumerable<string> unselectedScenes = ConfigurationManager.GetAllScenes().Where(s => !selectedScenes.Contains(s));

        foreach (var scene in unselectedScenes)
        {
            if (scene != "Quit")
                InstantiateSceneListElement(scene, _unselectedListContent);
        }

        foreach (string scene in selectedScenes)
        {
            InstantiateSceneListElement(scene, _selectedListContent);
        }
    }

    /// <summary>
    /// The config button shows only when a matching panel exists. Its click is routed through
    /// OnSceneConfigurationOpen, which looks the panel up again.
    /// </summary>
    private SceneListElement InstantiateSceneListElement(string scene, Transform parent)
    {
        var element = Instantiate(_sceneListElementPrefab, parent);
        element.Initialize(scene, "");
        element.OnConfigurationOpen += OnSceneConfigurationOpen;

        element.OpenConfigButton.SetActive(GetSceneConfigurationPanel(element, out SceneConfigPanel _));

        return element;
    }

    /// <summary>
    /// Searches inactive children too and compares names with all spaces removed, so a panel for
    /// Config Scene matches an element titled ConfigScene. The first match wins, and the whole
    /// search runs again on every call.
    /// </summary>
    private bool GetSceneConfigurationPanel(SceneListElement element, out SceneConfigPanel panel)
    {
        var panelList = SceneConfigPanelsParent.GetComponentsInChildren<SceneConfigPanel>(true);

        panel = panelList.Where(s => s.Scene.SceneName.Replace(" ", "") == element.Title.Replace(" ", "")).FirstOrDefault();

        return panel != null;
    }

    private void OnSceneConfigurationOpen(SceneListElement element)
    {
        if (GetSceneConfigurationPanel(element, out SceneConfigPanel panel))
        {
            panel.Open();
        }
    }

    public void Save()
    {
        ConfigurationManager.Instance.Save(null);
    }

    /// <summary>
    /// ToIndex is the drop position in the chosen list and becomes the insert index in the scene
    /// order, which keeps the saved order matching the list from top to bottom.
    /// </summary>
    public void SelectedItemAdded(ReorderableListEventStruct eventStruct)
    {
        string title = eventStruct.SourceObject.GetComponent<ListElement>().Title;

        ConfigurationManager.Instance.InsertScene(eventStruct.ToIndex, title);
    }

    /// <summary>
    /// Removal goes by title rather than index, so the element title must equal the scene order
    /// entry exactly.
    /// </summary>
    public void SelectedItemRemoved(ReorderableListEventStruct eventStruct)
    {
        string title = eventStruct.SourceObject.GetComponent<ListElement>().Title;

        ConfigurationManager.Instance.RemoveScene(title);
    }

    void OnCancel()
    {
        // no-op
    }

    public void Test()
    {
        SceneHandler.Instance.ChangeScene();
    }

    private IEnumerator FadeOutSceneFader()
    {
        yield return new WaitForSeconds(sceneFaderDelay);

        // The step is computed once from the first frame's deltaTime, so a slow first frame makes
        // the whole fade faster.
        float fadeOutStep = Time.deltaTime / sceneFaderSpeed;

        Color currentColor = imageSceneFader.color;

        while (currentColor.a > 0)
        {
            currentColor.a -= fadeOutStep;
            imageSceneFader.color = currentColor;

            yield return null;
        }
        // The loop can overshoot below zero, for example 0.02 - 0.033 = -0.013, so alpha is pinned
        // to exactly 0 at the end.
        currentColor.a = 0;
        imageSceneFader.color = currentColor;
    }

    /// <summary>
    /// The removal happens before the dialog opens, whether or not a file is then chosen.
    /// </summary>
    public void Publish()
    {
        // No need to delete this scene from the file structure, all files will be used but it will not show up on the Headset
        if (!ConfigurationManager.Instance.bIncludeConfigScene)
        {
            ConfigurationManager.Instance.RemoveScene("Config Scene");
        }

        FileBrowser.SetFilters(true, new FileBrowser.Filter("Zip", ".zip"));
        FileBrowser.SetDefaultFilter(".zip");
        FileBrowser.ShowSaveDialog(OnPublishFileSelected, OnCancel, false, Application.persistentDataPath /* arbitrary */, "Publish Demo", "Save");
    }

    public void IncludeConfigToggle(bool bState)
    {
        ConfigurationManager.Instance.bIncludeConfigScene = bState;
    }

    /// <summary>
    /// Zips the whole working directory, resolved from the relative path ".", into the chosen file,
    /// then opens the folder that holds it through the OS shell. ZipFile.CreateFromDirectory throws
    /// IOException if a file already exists at that path.
    /// </summary>
    private void OnPublishFileSelected(string path)
    {
        ZipFile.CreateFromDirectory(System.IO.Path.GetFullPath("."), path);

        System.Diagnostics.Process.Start(System.IO.Path.GetDirectoryName(path));
    }

    public void LoadConfigFile()
    {
        FileBrowser.SetFilters(true, new FileBrowser.Filter("Config", ".json"));
        FileBrowser.SetDefaultFilter(".json");
        FileBrowser.ShowLoadDialog(OnLoadConfigFileSelected, OnCancel, false, Application.streamingAssetsPath /* arbitrary */, "Select Config File", "Select");
    }

    /// <summary>
    /// Choosing the file already in use does nothing. Both paths are fully resolved first, so
    /// relative and absolute forms of it match. Any other file is loaded, and scene 0 is reloaded
    /// so the UI reads the new config in Start.
    /// </summary>
    private void OnLoadConfigFileSelected(string path)
    {
        if (System.IO.Path.GetFullPath(path).Equals(System.IO.Path.GetFullPath(ConfigurationManager.ConfigPath)))
        {
            return;
        }

        ConfigurationManager.Instance.LoadConfigFile(path);

        Debug.Log("Loaded " + path);

        SceneManager.LoadScene(0);
    }

    public void SaveConfigFile()
    {
        FileBrowser.SetFilters(true, new FileBrowser.Filter("Config", ".json"));
        FileBrowser.SetDefaultFilter(".json");
        FileBrowser.ShowSaveDialog(OnSaveConfigFileSelected, OnCancel, false, Application.streamingAssetsPath /* arbitrary */, "Save Config File", "Save");
    }

    /// <summary>
    /// Refuses to overwrite the active config file and any name that does not end in .json. The
    /// suffix test is case-sensitive, so a name ending in .JSON is also dropped without notice.
    /// </summary>
    private void OnSaveConfigFileSelected(string path)
    {
        if (System.IO.Path.GetFullPath(path).Equals(System.IO.Path.GetFullPath(ConfigurationManager.ConfigPath)))
        {
            return;
        }

        if (!path.EndsWith(".json"))
        {
            return;
        }

        ConfigurationManager.Instance.Save(path);

        Debug.Log("Saved as " + path);
    }

    /// <summary>
    /// value indexes the options built in Start, so 0 stores the text Off and i + 1 stores
    /// SceneOrder[i] as it was at startup.
    /// </summary>
    public void OnDropDownPresenceLostReturnToSceneChanged(int value)
    {
        ConfigurationManager.Instance.LoadedConfig.ConfigConfiguration.SceneNameToReturnTo = DropDownReturnSceneName.options[value].text;

        Save();
    }

    public void OnToggleForceNexus(bool state)
    {
        // Returning on an unchanged state keeps repeated events from saving and from turning the
        // restart notice red.
        if (ConfigurationManager.Instance.LoadedConfig.ConfigConfiguration.ForceNexus == state)
        {
            return;
        }

        ConfigurationManager.Instance.LoadedConfig.ConfigConfiguration.ForceNexus = state;
        Save();

        // Red marks that a restart is needed; no code here sets it back.
        textRestartRequired.color = Color.red;
    }

    public void OnToggleLightTheme(bool state)
    {
        ConfigurationManager.Instance.LoadedConfig.ConfigConfiguration.UseLightTheme = state;
        Save();
    }

    public void OnToggle3DDisplay(bool state)
    {
        ConfigurationManager.Instance.LoadedConfig.ConfigConfiguration.Use3DDisplay = state;
        Save();
    }

    public void OnWebCamFovChanged(string s)
    {
        // Text that does not parse as a float, such as an empty field, is ignored. Parsing uses
        // the current culture, matching the ToString in Start.
        if (float.TryParse(s, out float fov))
        {
            if (ConfigurationManager.Instance.LoadedConfig.ConfigConfiguration.NexusWebCamFov == fov)
            {
                return;
            }

            ConfigurationManager.Instance.LoadedConfig.ConfigConfiguration.NexusWebCamFov = fov;
            ConfigurationManager.Instance.Save(null);
            textRestartRequired.color = Color.red;
        }
    }

    public void OnWebCamAspectRatioChanged(int value)
    {
        // value indexes the six ratio options from Start. Choosing the ratio already stored
        // returns without saving or flagging a restart.
        if (WebCamAspectRatioDropdown.options[value].text == ConfigurationManager.Instance.LoadedConfig.ConfigConfiguration.NexusWebCamAspectRatio)
        {
            return;
        }

        ConfigurationManager.Instance.LoadedConfig.ConfigConfiguration.NexusWebCamAspectRatio = WebCamAspectRatioDropdown.options[value].text;
        ConfigurationManager.Instance.Save(null);
        textRestartRequired.color = Color.red;
    }
}
