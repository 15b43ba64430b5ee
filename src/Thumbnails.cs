/*
 * Builds the gaze gallery. Once the tracker connects, it loads every image from the configured
 * streaming-assets folder, shows the first one large, and adds a thumbnail per image whose gaze
 * focus swaps its texture into the large view. One image is loaded per frame. On SENSE or NEXUS
 * devices only three thumbnails are created, each with hand-set collider sizes, and the
 * full-screen event then shifts the container and those colliders. The theme is applied last.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Thumbnails : MonoBehaviour
{
    [SerializeField]
    private Transform _thumbnailsContainer;
    [SerializeField]
    private RawImage _selectedImage;
    [SerializeField]
    private GameObject _thumbnailPrefab;

    private StreamEngineDevice _streamEngineDevice;

    /// <summary>
    /// True when the device reports SENSE or NEXUS; selects the three-thumbnail layout and the
    /// full-screen correction.
    /// </summary>
    private bool isNexus = false;

    /// <summary>
    /// Container position taken after the thumbnails exist; OnFullScreen offsets from it rather
    /// than from the current position.
    /// </summary>
    Vector3 saveThumbnailsLocalPosition = Vector3.zero;
    /// <summary>
    /// Colliders of the three thumbnails in creation order, so OnFullScreen can tell them apart by
    /// index; stays empty on other devices.
    /// </summary>
    List<BoxCollider> thumbnailBoxColliders = new List<BoxCollider>();

    private IEnumerator Start()
    {
        if (_streamEngineDevice == null)
            _streamEngineDevice = Singleton<StreamEngineDevice>.Instance;

        // Device name and layout depend on a live connection, so loading waits here, checking once
        // per frame.
        while (_streamEngineDevice.IsConnected == false)
        {
            yield return null;
        }

        // Get tobii device name
        string deviceName = string.Empty;
        _streamEngineDevice.GetTobiiDeviceName(out deviceName);

        // If the name can't be read, isNexus keeps its false default.
        if (_streamEngineDevice.GetTobiiDeviceName(out deviceName))
        {
            if ((deviceName == "SENSE") || (deviceName == "NEXUS"))
            {
                isNexus = true;
            }
            else
            {
                isNexus = false;
            }
        }

        // Subscribe to the OnFullScreen event so we can correct size and layout
        if (Singleton<SceneHandler>.IsInitialized)
        {
            Singleton<SceneHandler>.Instance.OnFullScreen.AddListener(OnFullScreen);
        }

        // Load images
        ThumbnailsConfiguration configuration = Singleton<ConfigurationManager>.Instance.LoadedConfig.ThumbnailsConfiguration;
        string folder = Path.Combine(Application.streamingAssetsPath, configuration.ImageFolderPath);
        // The extension match is case-sensitive for each listed spelling, so for example .Png is
        // skipped.
        var filePaths = Directory.EnumerateFiles(folder, "*.*")
            .Where(f => f.EndsWith(".jpeg") || f.EndsWith(".jpg") || f.EndsWith(".gif") || f.EndsWith(".png")
                     || f.EndsWith(".JPEG") || f.EndsWith(".JPG") || f.EndsWith(".GIF") || f.EndsWith(".PNG"));

        // Set first image
        var imageSize = _selectedImage.rectTransform.sizeDelta;
        // imageSize is the large view's original size, kept so every later resize starts from it
        // rather than from the last image's size. First throws when no image matched.
        _selectedImage.texture = ConfigurationManager.LoadTexture(filePaths.First());
        _selectedImage.rectTransform.sizeDelta = ConfigurationManager.ResizeTexture(imageSize, _selectedImage.texture);

        // Create thumbnails
        int i = 0;
        foreach (var filePath in filePaths)
        {
            // Wait a frame (stops the application from hanging when loading lots of data)
            yield return null;
            var imageEntry = Instantiate(_thumbnailPrefab, _thumbnailsContainer);
            var img = imageEntry.GetComponent<RawImage>();
            img.texture = ConfigurationManager.LoadTexture(filePath);
            img.rectTransform.sizeDelta = ConfigurationManager.ResizeTexture(img.rectTransform.sizeDelta, img.texture);
            var button = imageEntry.GetComponent<GazeFocusable>();
            // The delegate captures img and imageSize, so each thumbnail shows its own texture.
            button.FocusChanged = delegate (bool hasFocus)
            {
                // Losing focus keeps the current large image until another thumbnail is looked at.
                if (hasFocus == false)
                {
                    return;
                }
                _selectedImage.texture = img.texture;
                _selectedImage.rectTransform.sizeDelta = ConfigurationManager.ResizeTexture(imageSize, _selectedImage.texture);
            };

            if (isNexus)
            {
                _selectedImage.transform.localPosition = new Vector3(_selectedImage.transform.localPosition.x, _selectedImage.transform.localPosition.y + 10, _selectedImage.transform.localPosition.z);

                // Collider boxes for the left, middle and right thumbnails; the outer two are
                // wider and offset 80 sideways.
                if (i == 0)
                {
                    imageEntry.GetComponent<BoxCollider>().size = new Vector3(450, 350, 1);
                    imageEntry.GetComponent<BoxCollider>().center = new Vector3(-80, -70, 0);
                    thumbnailBoxColliders.Add(imageEntry.GetComponent<BoxCollider>());
                }
                if (i == 1)
                {
                    imageEntry.GetComponent<BoxCollider>().size = new Vector3(330, 350, 1);
                    imageEntry.GetComponent<BoxCollider>().center = new Vector3(0, -80, 0);
                    thumbnailBoxColliders.Add(imageEntry.GetComponent<BoxCollider>());
                }
                if (i == 2)
                {
                    imageEntry.GetComponent<BoxCollider>().size = new Vector3(450, 350, 1);
                    imageEntry.GetComponent<BoxCollider>().center = new Vector3(80, -70, 0);
                    thumbnailBoxColliders.Add(imageEntry.GetComponent<BoxCollider>());
                    // Ends creation after the third thumbnail, so extra images get no thumbnail on
                    // these devices.
                    break;
                }
            }
            i++;
        }

        // Get the current image container position so we can correct it later
        saveThumbnailsLocalPosition = _thumbnailsContainer.localPosition;

        // Update the colours
        OnThemeChange(Singleton<ConfigurationManager>.Instance.LoadedConfig.ConfigConfiguration.UseLightTheme);
    }

    /// <summary>
    /// True means full screen: the container moves 70 down and each collider centre moves 40 up,
    /// e.g. the middle centre y of -80 becomes -40. False restores the values set in Start.
    /// </summary>
    private void OnFullScreen(bool state)
    {
        if (isNexus)
        {
            _thumbnailsContainer.localPosition = new Vector3(saveThumbnailsLocalPosition.x, saveThumbnailsLocalPosition.y + ((state) ? -70 : 0), saveThumbnailsLocalPosition.z);
            int i = 0;
            foreach (BoxCollider boxCollider in thumbnailBoxColliders)
            {
                if (i == 0)
                {
                    boxCollider.size = new Vector3(450, 350, 1);
                    boxCollider.center = new Vector3(-80, -70 + ((state) ? 40 : 0), 0);
                }
                if (i == 1)
                {
                    boxCollider.size = new Vector3(330, 350, 1);
                    boxCollider.center = new Vector3(0, -80 + ((state) ? 40 : 0), 0);
                }
                if (i == 2)
                {
                    boxCollider.size = new Vector3(450, 350, 1);
                    boxCollider.center = new Vector3(80, -70 + ((state) ? 40 : 0), 0);
                }
                i++;
            }
        }
    }

    /// <summary>
    /// Forwards to the ChangeTheme component, which must be on this object.
    /// </summary>
    public void OnThemeChange(bool light)
    {
        GetComponent<ChangeTheme>().SetTheme(light);
    }
}
