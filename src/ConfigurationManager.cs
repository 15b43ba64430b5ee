using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;using System.Runtime;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Class for managing all the scenes and the configuration
/// </summary>
[ExecuteInEditMode]
public class ConfigurationManager : Singleton<ConfigurationManager>
{
    // Name of the configuration file.
    private const string CONFIG_FILE_NAME = "config.json";
    private const string CONFIG_NEXUS_CONFIG_FILE_NAME = "tobii_nexus_config.json";
    private const string CONFIG_CALIBRATE_ONLY_FILE_NAME = "config_calibrate_only.json";

    public static string ConfigPath;
    public NavDots handleMenuDotGrid; // Reference to the nav dots around the menu pearl for visual feedback to the users, which menu they are in

    /// <summary>
    /// Whether to include the config scene in the scene order
    /// </summary>
    [Tooltip("Whether to include the config scene in the scene order.")]
    public bool bIncludeConfigScene;

    public string displaySetupFile = "";

    public bool bIsCalibrateOnly;

    private bool bSetDisplaySettings;

    private StreamEngineDevice _device;

    /// <summary>
    /// The current loaded configuration
    /// </summary>
    public Configuration LoadedConfig { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        string configFile = CONFIG_FILE_NAME;

        bool darkThemeFlag = false;

        if (Application.productName == "Tobii Nexus Config")
        {
            configFile = CONFIG_NEXUS_CONFIG_FILE_NAME;

            string[] args = Environment.GetCommandLineArgs();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "-calibration" || args[i] == "-calibrate")
                {
                    Debug.Log("flag " + args[i] + " found.");
                    configFile = CONFIG_CALIBRATE_ONLY_FILE_NAME;
                    bIsCalibrateOnly = true;
                }

                if (args[i] == "-displaysetupfile" || args[i] == "-displaysettingsfile")
                {
                    Debug.Log("flag " + args[i] + " found.");
                    bSetDisplaySettings = true;

                    if (args.Length > i + 1 && args[i + 1] != null && args[i + 1][0] != '-')
                    {
                        displaySetupFile = args[i + 1];
                    }

                    Debug.Log("displaySetupFile: " + displaySetupFile);
                }

                if (args[i] == "-darktheme")
                {
                    Debug.Log("flag " + args[i] + " found.");
                    darkThemeFlag = true;
                }
            }
        }

        ConfigPath = Path.Combine(Application.streamingAssetsPath, configFile);
        if (File.Exists(ConfigPath))
        {
            LoadedConfig = LoadConfig(ConfigPath);
        }
        else
        {
            LoadedConfig = InitializeConfigFile(ConfigPath);
        }

        if (darkThemeFlag)
        {
            Singleton<ConfigurationManager>.Instance.LoadedConfig.ConfigConfiguration.UseLightTheme = false;
            foreach (var themeChangeHandler in FindObjectsOfType<SceneThemeChangeHandler>())
            {
                themeChangeHandler.ChangeTheme(Singleton<ConfigurationManager>.Instance.LoadedConfig.ConfigConfiguration.UseLightTheme);
            }
        }
    }

    System.Collections.IEnumerator Start()
    {
        _device = Singleton<StreamEngineDevice>.Instance;
        yield return new WaitUntil(() => _device != null && _device.IsConnected);

        if (bSetDisplaySettings)
        {
            Tobii.ReferenceBool result = new Tobii.ReferenceBool(false);
            string currentPath = "";
            if (displaySetupFile != "")
            {
                currentPath = Application.streamingAssetsPath + "/" + displaySetupFile;
            }
            else
            {
                currentPath = Application.streamingAssetsPath + "/DisplaySettings.json";
            }

            _device.SetDisplaySettingsFromJSON(result, currentPath);
        }

        yield return null;
    }

    /// <summary>
    /// Saves the config into a file
    /// </summary>
    /// <param name="path">Path to the configuration file. Will use default if no path is given</param>
    public void Save(string path = null)
    {
        SaveConfig(LoadedConfig, path != null ? path : ConfigPath);
        handleMenuDotGrid.DrawDotGrid(); // Make sure the nav dots are up to date with the current config
    }

    /// <summary>
    /// Insert a new scene into the configuration
    /// </summary>
    /// <param name="index">The index where the new scene will be place at. 0 index is reserved for the main scene</param>
    /// <param name="sceneName">The name of the new scene</param>
    public void InsertScene(int index, string sceneName)
    {
        LoadedConfig.SceneOrder.Insert(index, sceneName);
        Save();
    }

    /// <summary>
    /// Remove a scene from the configuration
    /// </summary>
    /// <param name="sceneName">The name of the scene that is to be removed</param>
    public void RemoveScene(string sceneName)
    {
        LoadedConfig.SceneOrder.Remove(sceneName);
        Save();
    }

    /// <summary>
    /// Gets the names of all scenes in the build settings
    /// </summary>
    /// <returns>List of all scene names</returns>
    public static List<string> GetAllScenes()
    {
        return Enumerable
            .Range(0, SceneManager.sceneCountInBuildSettings)
            .Select(i => Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i))).ToList();
    }

    /// <summary>
    /// Creates a new config file at defined path using all scenes defined
    /// in the build settings
    /// </summary>
    /// <param name="configPath">Path to the configuration file</param>
    /// <returns>Initialized configuration</returns>
    static Configuration InitializeConfigFile(string configPath)
    {
        Configuration initializedConfig = new Configuration
        {
            SceneOrder = GetAllScenes()
        };
        SaveConfig(initializedConfig, configPath);
        return initializedConfig;
    }

    /// <summary>
    /// Load a config file at a specified absolute path
    /// </summary>
    /// <param name="path">The aboslute path to the config file</param>
    public void LoadConfigFile(string path)
    {
        if (File.Exists(path))
        {
            LoadedConfig = LoadConfig(path);
        }

        Save();
    }

    /// <summary>
    /// Loads a singel config file
    /// </summary>
    /// <param name="configPath">Absolute path to the configuration file</param>
    /// <returns>Loaded configuration</returns>
    static Configuration LoadConfig(string configPath)
    {
        return JsonUtility.FromJson<Configuration>(File.ReadAllText(configPath));
    }

    /// <summary>
    /// Saves a single config file
    /// </summary>
    /// <param name="config">The configuration to be saved</param>
    /// <param name="configPath">Absolute path to the configuration file</param>
    public static void SaveConfig(Configuration config, string configPath)
    {
        string json = JsonUtility.ToJson(config);
        File.WriteAllText(configPath, json);
    }

    /// <summary>
    /// Load a texture file from path
    /// </summary>
    /// <param name="path">Absolute path to texture file</param>
    /// <returns>Texture object, null if load failed</returns>
    public static Texture2D LoadTexture(string path)
    {
        if (!File.Exists(path))
        {
            return null;
        }

        byte[] fileData = File.ReadAllBytes(path);
        Texture2D texture = new Texture2D(1, 1);
        texture.LoadImage(fileData);
        texture.wrapMode = TextureWrapMode.Clamp;
        return texture;
    }

    /// <summary>
    /// Get the new scamle of the texture, so that it will fit in the maz size without
    /// changing the aspect ratio of the texture
    /// </summary>
    /// <param name="maxSize">The maximum size to be fitted into</param>
    /// <param name="texture">The texture that is to be fitted into the max ssize</param>
    /// <returns>The new size to fit the texture inside the max size</returns>
    public static Vector2 ResizeTexture(Vector2 maxSize, Texture texture)
    {
        float xScale = maxSize.x / texture.width;
        float yScale = maxSize.y / texture.height;
        float newScale = xScale < yScale ? xScale : yScale;

        return new Vector2(texture.width * newScale, texture.height * newScale);
    }
}
