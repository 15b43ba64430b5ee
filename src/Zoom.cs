/*
 * Loads the single configured zoom image from streaming assets into the RawImage once at start. It
 * sizes the image by passing its current size to ResizeTexture.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class Zoom : MonoBehaviour
{
    [SerializeField]
    private RawImage _zoomImage;

    private void Start()
    {
        ZoomConfiguration configuration = Singleton<ConfigurationManager>.Instance.LoadedConfig.ZoomConfiguration;
        string filePath = Path.Combine(Application.streamingAssetsPath, configuration.ImagePath);

        // Set first image
        _zoomImage.texture = ConfigurationManager.LoadTexture(filePath);
        _zoomImage.rectTransform.sizeDelta = ConfigurationManager.ResizeTexture(_zoomImage.rectTransform.sizeDelta, _zoomImage.texture);
    }
}
