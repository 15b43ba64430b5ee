/*
 * On start, applies the configured theme and then loads each image file from the configured
 * streaming-assets folder into a ScrollCell labelled with its file name. It waits one frame after
 * each load, then hands the full list to the scroll view and enables it.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class CarouselScroll : MonoBehaviour
{
    [SerializeField] CarouselScrollView scrollView;

    StreamEngineDevice _streamEngineDevice;
    IEnumerator Start()
    {
        GetComponent<ChangeTheme>().SetTheme(ConfigurationManager.Instance.LoadedConfig.ConfigConfiguration.UseLightTheme);
        if (_streamEngineDevice == null)
        {
            _streamEngineDevice = StreamEngineDevice.Instance;
        }

        CarouselConfiguration configuration = ConfigurationManager.Instance.LoadedConfig.CarouselConfiguration;

        IEnumerable<string> filePaths = Directory.EnumerateFiles(Path.Combine(Application.streamingAssetsPath, configuration.ImageFolderPath), "*.*")
            .Where(f => f.EndsWith(".jpeg") || f.EndsWith(".jpg") || f.EndsWith(".gif") || f.EndsWith(".png") || f.EndsWith(".JPEG") || f.EndsWith(".JPG") || f.EndsWith(".GIF") || f.EndsWith(".PNG"));
        var cellData = new List<ScrollCell>();
        foreach (string filePath in filePaths)
        {
            cellData.Add(new ScrollCell { Message = Path.GetFileName(filePath), Texture = ConfigurationManager.LoadTexture(filePath) });
            // Spreads texture loading over frames; the view stays disabled until every cell has
            // been added.
            yield return null;
        }

        scrollView.UpdateData(cellData);
        scrollView.enabled = true;
    }
}
