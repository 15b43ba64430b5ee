using System;
using System.IO;
using System.Linq;
using Tobii.StreamEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ImageDemoTests
{
    /// <summary>Starts the player with only the given scene configured (plus the given config sections) and waits until it is loaded.</summary>
    static void StartIn(string scene, string sections = "", Action<string> files = null)
    {
        Harness.Start(home =>
        {
            string assets = Path.Combine(home, "StreamingAssets");
            File.WriteAllText(Path.Combine(assets, "config.json"), "{\"SceneOrder\":[\"" + scene + "\"]" + sections + "}");
            files?.Invoke(assets);
        });
        Harness.Until(() => SceneManager.GetActiveScene().name == scene);
    }

    /// <summary>Writes a PNG of the given size and colour.</summary>
    static void Png(string path, int width, int height, Color color)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        var texture = new Texture2D(width, height);
        texture.SetPixels(Enumerable.Repeat(color, width * height).ToArray());
        File.WriteAllBytes(path, texture.EncodeToPNG());
    }

    static void Gaze(float x, float y)
    {
        SimulatedVisitor.GazeX = x;
        SimulatedVisitor.GazeY = y;
    }

    [Fact]
    public void ThumbnailsSwapTheLargeImageForTheOneLookedAt()
    {
        StartIn("Thumbnails", ",\"ThumbnailsConfiguration\":{\"ImageFolderPath\":\"Pictures\"}", assets =>
        {
            Png(Path.Combine(assets, "Pictures", "a.png"), 40, 20, Color.red);
            Png(Path.Combine(assets, "Pictures", "b.png"), 20, 40, Color.blue);
        });
        RawImage large = GameObject.Find("_selectedImage").GetComponent<RawImage>();
        Harness.Until(() => UnityEngine.Object.FindObjectsOfType<GazeFocusable>().Length == 2);
        Assert.Equal(40, large.texture.width);

        // The second thumbnail's cell: 320 px right of the first at the container's left.
        Gaze((60f + 150f + 320f) / 1920f, (540f + 380f - 120f + 100f) / 1080f);
        Harness.Until(() => large.texture.width == 20, 2f);
        Assert.Equal(new Vector2(320, 640), large.rectTransform.sizeDelta);
    }
}
