/*
 * Runs an automatic image carousel. It loads each image in the configured folder into a scroll
 * cell, one per frame, then passes the cells to the scroll view and enables it. Update advances to
 * the next image whenever ProgressDelay seconds pass or N is pressed, looping as configured.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class YourImageHandler : MonoBehaviour
{
    [SerializeField]
    private CarouselScrollView scrollView;
    public GameObject TobiiLogo;

    private float _progressTimer;
    private YourImageConfiguration _config;

    IEnumerator Start()
    {
        // Assigned before the first yield, so Update, which reads _config, never sees it null.
        _config = Singleton<ConfigurationManager>.Instance.LoadedConfig.YourImageConfiguration;
        string folder = Path.Combine(Application.streamingAssetsPath, _config.ImageFolderPath);

        var filePaths = Directory.EnumerateFiles(folder, "*.*")
            .Where(f => f.EndsWith(".jpeg") || f.EndsWith(".jpg") || f.EndsWith(".gif") || f.EndsWith(".png")
                     || f.EndsWith(".JPEG") || f.EndsWith(".JPG") || f.EndsWith(".GIF") || f.EndsWith(".PNG"));
        TobiiLogo.SetActive(_config.ShowTobiiLogo);

        var cellData = new List<ScrollCell>();
        foreach (var filePath in filePaths)
        {
            cellData.Add(new ScrollCell
            {
                Message = Path.GetFileName(filePath),
                Texture = ConfigurationManager.LoadTexture(filePath)
            });
            // Wait A Frame so we don't hang the application when loading a lot of assets
            yield return null;
        }
        scrollView.UpdateData(cellData);
        scrollView.enabled = true;
    }

    private void Update()
    {
        _progressTimer += Time.deltaTime;

        if (Input.GetKeyDown(KeyCode.N) || _progressTimer > _config.ProgressDelay)
        {
            scrollView.ScrollToNext(_config.Loop);
            // Resetting after any advance, keyed or timed, gives each image the full delay again.
            _progressTimer = 0f;
        }
    }
}
