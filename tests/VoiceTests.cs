/*
 * These xUnit tests drive a Unity player through Harness, feeding it scripted gaze positions,
 * spoken phrases and messages sent to named objects. Start hands Harness.Start a setup callback
 * that writes two generated pictures and a config whose SceneOrder begins with the scene under
 * test, then optionally stores keys in PlayerPrefs and waits for that scene to load. Each test
 * then reads its results from the handler's scrolling text field, the error resolution text or a
 * popup. The exact text "Listening...\n" in the scrolling field marks that the scene is ready for
 * the next question.
 */
using System.IO;
using Microsoft.CognitiveServices.Speech;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class VoiceTests
{
    // Two pictures whose top left quarter is red, the rest dark blue.
    static void Start(string scene, bool keys = true)
    {
        Harness.Start(home =>
        {
            string folder = Path.Combine(home, "StreamingAssets", "Pictures");
            Directory.CreateDirectory(folder);
            // The two sizes differ, so the test can tell when the next picture is shown by
            // comparing texture widths.
            foreach ((string name, int w, int h) in new[] { ("a.png", 64, 48), ("b.png", 48, 48) })
            {
                var picture = new Texture2D(w, h);
                for (int x = 0; x < w; x++)
                    for (int y = 0; y < h; y++)
                        picture.SetPixel(x, y, x < w / 2 && y >= h / 2 ? Color.red : new Color(0f, 0f, 0.3f));
                File.WriteAllBytes(Path.Combine(folder, name), picture.EncodeToPNG());
            }
            // ImageFolderPath names the Pictures folder written above.
            File.WriteAllText(Path.Combine(home, "StreamingAssets", "config.json"), "{\"SceneOrder\":[\"" + scene + "\",\"Config Scene\"]," +
                "\"ArtificialIntelligenceConfiguration\":{\"ImageFolderPath\":\"Pictures\",\"ChatGPTDirectiveText\":\"Be brief.\"}}");
        });
        // With keys false these PlayerPrefs entries are not set here, and the tests that pass
        // false expect the key canvas to open.
        if (keys)
            foreach (string key in new[] { "AzureComputerVisionKey", "AzureSpeechKey", "ChatGPTKey" }) PlayerPrefs.SetString(key, "key");
        Harness.Until(() => SceneManager.GetActiveScene().name == scene);
        Harness.Frames(2);
    }

    static string Sent => Harness.Find<ArtificialIntelligenceHandler>().scrollingTextField.text;

    static string ErrorResolution => GameObject.Find("Text_ErrorResolution")?.GetComponent<Text>().text;

    // The vision service answers in real time, while the frames run as fast as they can.
    static void Await(System.Func<bool> condition) => Harness.Until(() => { System.Threading.Thread.Sleep(2); return condition(); }, 30f);

    /// <summary>
    /// The match is exact, so any other text still in the field means the scene is not ready yet.
    /// </summary>
    static void WaitUntilListening() => Await(() => Sent == "Listening...\n");

    [Fact]
    public void LookAndAskSendsTheRegionsCaptionWithTheQuestion_SpeaksTheReply_ListensAgain_NextPictureForgetsTheRegion()
    {
        Start("Artificial Intelligence");
        WaitUntilListening();
        // The first picture must already have five gaze regions before anything is looked at.
        Assert.Equal(5, Object.FindObjectsOfType<AzureGazeButton>().Length);

        Harness.Input("gaze 0.34 0.29");
        Harness.Frames(5);
        Harness.Input("say what is this");
        Harness.Frames(1);
        // The quoted caption comes from the region under the gaze, so only its start and the
        // appended question are checked.
        Assert.StartsWith("Text sent to ChatGPT:\n\"a mostly red area ", Sent);
        Assert.EndsWith("\". what is this", Sent);
        TextToSpeech speech = Harness.Find<TextToSpeech>();
        // Playback must first start and then stop, allowing up to 20 seconds, before listening
        // resumes.
        Harness.Until(() => speech.bPlaying);
        Harness.Until(() => !speech.bPlaying, 20f);
        WaitUntilListening();

        RawImage image = GameObject.Find("_selectedImage").GetComponent<RawImage>();
        int width = image.texture.width;
        // Gazing near the corner moves off the old region before the picture changes.
        Harness.Input("gaze 0.01 0.01");
        Harness.Input("send ArtificialIntelligenceHandler onNextImageButtonPressed");
        WaitUntilListening();
        Assert.NotEqual(width, image.texture.width);
        Harness.Input("say and this");
        Harness.Frames(1);
        // With no region chosen on the new picture, the caption ends with its size, for example "
        // picture 48x48" if b.png is shown.
        Assert.EndsWith(" picture " + image.texture.width + "x" + image.texture.height + "\". and this", Sent);
    }

    [Fact]
    public void WithoutKeysTheKeyCanvasOpens_ClosedEmptyTheVisionServiceRefusesWithTheGeneralErrorPopup()
    {
        Start("Artificial Intelligence", keys: false);
        Harness.Run(1f);
        // Without stored keys the key canvas is open, and no error popup shows yet.
        Assert.True(Harness.Find<ArtificialIntelligenceHandler>().keysSettingsCanvas.activeSelf);
        Assert.Null(ErrorResolution);

        Harness.Input("send ArtificialIntelligenceHandler OnKeysCloseButtonPressed");
        Await(() => ErrorResolution != null);
        // Closing the canvas with empty fields lets the vision request go out with no key.
        Assert.Contains("The request has no key.", ErrorResolution);
    }

    [Fact]
    public void AnUnreachableVisionServiceShowsItsError_ThePictureListensWithoutRegions_TheQuestionIsSentWithoutACaption()
    {
        Start("Artificial Intelligence", keys: false);
        ArtificialIntelligenceHandler handler = Harness.Find<ArtificialIntelligenceHandler>();
        // The endpoint's host as shipped, not this machine: the request fails with an empty body.
        handler.imageAnalyser.cognitiveServicesEndpoint = "https://vision-resource.example/computervision/imageanalysis:analyze?features=denseCaptions";
        // The fields are filled without change events, because closing the canvas reads their
        // text.
        foreach (string field in new[] { "azureComputerVisionKeyInputField", "azureSpeechKeyInputField", "chatGPTKeyInputField" })
            Harness.Input("send " + field + " SetTextWithoutNotify key");
        Harness.Input("send ArtificialIntelligenceHandler OnKeysCloseButtonPressed");
        WaitUntilListening();
        Assert.StartsWith("Check internet connection.", ErrorResolution);
        // A failed analysis still leaves the next button enabled and creates no gaze regions.
        Assert.True(handler.nextImageButton.enabled);
        Assert.Empty(Object.FindObjectsOfType<AzureGazeButton>());

        Harness.Input("say what is this");
        Harness.Frames(1);
        // With no caption available, the question is sent with an empty quote.
        Assert.Equal("Text sent to ChatGPT:\n\"\". what is this", Sent);
    }

    [Fact]
    public void KeysEnteredWithoutTheChatKeyLetThePictureBeAnalysed_TheChatErrorShowsTheGeneralErrorPopup()
    {
        Start("Artificial Intelligence", keys: false);
        Harness.Input("send azureComputerVisionKeyInputField SetTextWithoutNotify key");
        Harness.Input("send azureSpeechKeyInputField SetTextWithoutNotify key");
        Harness.Input("send ArtificialIntelligenceHandler OnKeysCloseButtonPressed");
        WaitUntilListening();
        // Closing the canvas stored the entered speech key, while the chat key stays empty so the
        // chat request fails.
        Assert.Equal("key", PlayerPrefs.GetString("AzureSpeechKey"));

        Harness.Input("say what is this");
        Await(() => ErrorResolution != null);
        Assert.Equal("For example invalid ChatGPT key!", ErrorResolution);
    }

    [Fact]
    public void WhatsThisDescribesTheLandmarkLookedAt_TheGuideAnswersWithTheLastOtherOne()
    {
        Start("Speak At Gaze");
        InputField answer = Harness.Find<WhatsThisHandler>().inputField;

        // Gaze is at x 0.38 for the landmark and later at 0.86 for the guide; each reply follows
        // the question after a blank line.
        Harness.Input("gaze 0.38 0.5");
        Harness.Frames(5);
        Harness.Input("say what is this");
        Harness.Frames(1);
        Assert.Contains("what is this\n\nThe Walkie Talkie building.", answer.text);

        Harness.Input("gaze 0.86 0.5");
        Harness.Frames(5);
        Harness.Input("say and what is this");
        Harness.Frames(1);
        Assert.StartsWith("and what is this\n\nNow you are looking at me but the last thing you looked at was The Walkie Talkie building.", answer.text);
    }

    [Fact]
    public void DictationRefusedByThePrivacySettingShowsTheWarningPopupWithTheError()
    {
        // The flag is static and outlives this test, so it is cleared before the scene starts and
        // restored in finally for the tests that dictate.
        SpeechInput.PrivacyPolicyAccepted = false;
        try
        {
            Start("Speak At Gaze");
            SetText popup = Harness.Find<SetText>();
            Assert.True(popup.gameObject.activeSelf);
            Assert.Equal("Speech privacy policy was not accepted prior to attempting a speech recognition.", popup.text.text);
        }
        finally
        {
            SpeechInput.PrivacyPolicyAccepted = true;
        }
    }
}
