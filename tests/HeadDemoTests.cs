using System.IO;
using System.Linq;
using Tobii.GameIntegration.Net;
using Tobii.StreamEngine;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HeadDemoTests
{
    /// <summary>Starts the player with the scene first in SceneOrder (and the given config sections) and waits until it runs.</summary>
    static void Load(string scene, string sections = "", System.Action<string> files = null)
    {
        Harness.Start(home =>
        {
            string assets = Path.Combine(home, "StreamingAssets");
            files?.Invoke(assets);
            File.WriteAllText(Path.Combine(assets, "config.json"), "{\"SceneOrder\":[\"" + scene + "\"]" + sections + "}");
        });
        Harness.Until(() => SceneManager.GetActiveScene().name == scene);
        Harness.Frames(2);
    }

    static Transform Named(string name) => Object.FindObjectsOfType<Transform>(true).First(t => t.name == name);

    static void Image(string path, int width, int height)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, new Texture2D(width, height).EncodeToPNG());
    }

    [Fact]
    public void FridgeCameraFollowsTheHead()
    {
        Load("Fridge");
        Harness.Input("head 100 -50 500");
        Harness.Run(2f);

        Vector3 camera = Named("camera").position;
        Assert.Equal(0.1f, camera.x, 2);
        Assert.Equal(-0.05f, camera.y, 2);
        Assert.Equal(-0.5f, camera.z, 2);
    }

    [Fact]
    public void HeadZoomZoomsTheConfiguredImageByHeadDistanceAndPansTowardTheGaze()
    {
        Load("Head Zoom", ",\"HeadZoomConfiguration\":{\"ImagePath\":\"zoom.png\",\"InformationScreenTitle\":\"Lean in\",\"InformationScreenDuration\":1}",
            assets => Image(Path.Combine(assets, "zoom.png"), 400, 200));
        RawImage image = Harness.Find<HeadZoom>().GetComponent<RawImage>();
        Assert.Equal(400, image.texture.width);
        Assert.Equal(960f, image.rectTransform.sizeDelta.y, 1);
        Assert.Equal("Lean in", Harness.Find<HeadZoomInfoScreen>().transform.Find("_title").GetComponent<Text>().text);

        Harness.Input("head 0 0 500");
        Harness.Input("gaze 0.9 0.5");
        Harness.Run(3f);
        Assert.InRange(image.transform.localScale.x, 5.6f, 6f);
        Assert.True(image.rectTransform.anchoredPosition.x < -100f);
        Assert.False(Harness.Find<HeadZoomInfoScreen>().gameObject.activeSelf);

        Harness.Input("head 0 0 800");
        Harness.Run(3f);
        Assert.Equal(1f, image.transform.localScale.x, 1);
        Assert.Equal(0f, image.rectTransform.anchoredPosition.x, 0);
    }

    [Fact]
    public void HeadZoomIsClampedToTenAndIgnoresSmallChanges()
    {
        Load("Head Zoom", ",\"HeadZoomConfiguration\":{\"ImagePath\":\"zoom.png\"}", assets => Image(Path.Combine(assets, "zoom.png"), 40, 20));
        Transform image = Harness.Find<HeadPoseZoom>().transform;

        Harness.Input("head 0 0 300");
        Harness.Run(3f);
        Assert.Equal(10f, image.localScale.x, 1);

        Harness.Input("head 0 0 500");
        Harness.Run(3f);
        float steady = image.localScale.x;
        Harness.Input("head 0 0 505");
        Harness.Run(3f);
        Assert.Equal(steady, image.localScale.x, 3);
        Harness.Input("head 0 0 550");
        Harness.Run(3f);
        Assert.InRange(image.localScale.x, 4f, 4.35f);
    }

    [Fact]
    public void AngleBlurBlursWithTheSidewaysHeadOffset()
    {
        Load("Angle Blur");
        var blur = Harness.Find<HandleAngleBlur>();
        blur.GetComponent<UnityEngine.Rendering.Volume>().profile.TryGet(out DepthOfField depth);

        Harness.Input("head 0 0 600");
        Harness.Run(0.5f);
        Assert.Equal(5f, depth.focusDistance.value, 2);
        Assert.Equal(1f, blur.viewRenderer.material.color.a, 2);

        Harness.Input("head 80 0 600");
        Harness.Run(0.5f);
        Assert.Equal(1.8f, depth.focusDistance.value, 2);
        Assert.Equal(0.818f, blur.viewRenderer.material.color.a, 2);

        Harness.Input("head -300 0 600");
        Harness.Run(0.5f);
        Assert.Equal(0.1f, depth.focusDistance.value, 2);
        Assert.Equal(0.09f, blur.viewRenderer.material.color.a, 2);

        Harness.Input("away");
        Harness.Run(0.5f);
        Assert.Equal(0.09f, blur.viewRenderer.material.color.a, 2);
    }

    [Fact]
    public void ClassroomLightBlursAndWarnsByDistanceAndMixesTheAudioByGaze()
    {
        Load("Classroom Light", ",\"ClassroomLightConfiguration\":{\"UseLEDToggle\":true,\"UseAudioToggle\":true,\"FarBlurDistanceCm\":60,\"FullBlurDistanceCm\":50}");
        var blur = Harness.Find<DistanceBlurImageSequence>();
        var sprites = (System.Collections.Generic.List<Sprite>)typeof(DistanceBlurImageSequence)
            .GetField("sprites", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(blur);
        GameObject warning = Harness.Find<StayNearHead>().gameObject;
        Texture Shown() => blur.GetComponent<Renderer>().material.mainTexture;

        Harness.Input("head 0 0 700");
        Harness.Frames(2);
        Assert.Same(sprites[0].texture, Shown());
        Assert.False(warning.activeSelf);
        Harness.Input("head 0 0 530");
        Harness.Frames(2);
        Assert.Same(sprites[2].texture, Shown());
        Harness.Input("head 0 0 450");
        Harness.Frames(2);
        Assert.Same(sprites[4].texture, Shown());
        Assert.True(warning.activeSelf);
        Assert.Equal(0.25f, warning.transform.position.z, 2);

        AudioSource voice = Named("teachersVoiceAudioSource").GetComponent<AudioSource>(), room = Named("noisyRoomAudioSource").GetComponent<AudioSource>();
        Harness.Input("gaze 0.38 0.5");
        Harness.Run(2f);
        Assert.Equal(1f, voice.volume, 2);
        Assert.Equal(0.05f, room.volume, 2);
        Harness.Input("gaze 0.75 0.75");
        Harness.Run(2f);
        Assert.Equal(0.05f, voice.volume, 2);
        Assert.False(Named("laptopLight").gameObject.activeSelf);
        Harness.Input("gaze 0.1 0.1");
        Harness.Run(2f);
        Assert.Equal(0.9f, voice.volume, 2);
        Assert.Equal(1f, room.volume, 2);
        Assert.True(Named("laptopLight").gameObject.activeSelf);
    }

    [Fact]
    public void GameTitlesSpawnsTheFolderImagesAtItsIntervalAndFollowsHeadAndGaze()
    {
        Load("Game Titles", ",\"GameTitlesConfiguration\":{\"ImageFolderPath\":\"Titles\",\"ImageScalingFactor\":5,\"ImageInterval\":0.5,\"ShowParticleEffect\":true}",
            assets =>
            {
                Image(Path.Combine(assets, "Titles", "a.png"), 200, 100);
                Image(Path.Combine(assets, "Titles", "b.PNG"), 400, 100);
                Image(Path.Combine(assets, "Titles", "c.Png"), 800, 100);
            });
        Transform handler = Harness.Find<GameTitleHandler>().transform;
        int before = handler.childCount;

        Harness.Run(1.1f);
        Assert.Equal(before + 2, handler.childCount);
        var widths = new System.Collections.Generic.HashSet<float>();
        for (int i = before; i < handler.childCount; i++)
        {
            Transform quad = handler.GetChild(i).Find("Quad");
            Assert.Equal(quad.GetComponent<Renderer>().materials[1].GetTexture("_BaseMap").width / 2000f, quad.localScale.x, 4);
            widths.Add(quad.localScale.x);
        }
        Assert.Equal(new[] { 0.1f, 0.2f }, widths.OrderBy(w => w));

        Harness.Input("head 3000 0 600");
        Harness.Input("gaze 0.5 0.5");
        Harness.Run(2f);
        Transform camera = Named("camera");
        Assert.Equal(1f, camera.position.x, 2);
        Assert.Equal(-0.6f, camera.position.z, 2);
        Assert.True(Vector3.Distance(camera.position + camera.forward, Named("GazeLamp").position) < 0.01f);
    }
}
