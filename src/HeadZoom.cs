/*
 * At start, loads the head-zoom image named in the loaded configuration from the streaming assets
 * folder into the raw image, then sets the image's size from that texture through
 * ConfigurationManager.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class HeadZoom : MonoBehaviour
{
    [SerializeField] private RawImage _zoomImage;

    private void Start()
    {
        HeadZoomConfiguration headZoomConfiguration = Singleton<ConfigurationManager>.Instance.LoadedConfig.HeadZoomConfiguration;

        string filePath = Path.Combine(Application.streamingAssetsPath, headZoomConfiguration.ImagePath);
        _zoomImage.texture = ConfigurationManager.LoadTexture(filePath);
        _zoomImage.rectTransform.sizeDelta = ConfigurationManager.ResizeTexture(_zoomImage.rectTransform.sizeDelta, _zoomImage.texture);
    }

}
