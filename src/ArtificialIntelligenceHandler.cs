/*
 * Drives the picture-question loop. Once the eye tracker connects and all service keys are
 * present, it loads a picture, sends it for dense captioning, places one gaze-sensitive box per
 * caption and starts listening. A finished spoken sentence gets the caption of the last region
 * looked at as a prefix and goes to the chat component, whose reply is spoken aloud. When playback
 * ends, listening restarts and highlights clear. The methods are wired to the other components'
 * events (analysis complete, sentence spoken, chat response, speaking changed), so the order is
 * always load, analyse, listen, send, speak, then listen again. If keys are missing, Begin waits
 * until the key canvas is closed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Linq;
using ChatGPTWrapper;
using UnityEngine.Networking;
using UnityEngine.Events;

/// <summary>
/// centralized handler for image analysis and chat conversation with ChatGPT
/// </summary>
public class ArtificialIntelligenceHandler : MonoBehaviour
{
    [Header("references to the components in the scene")]
    public TextToSpeech textToSpeech; // reference to the TextToSpeech component
    public ImageAnalyser imageAnalyser; // reference to the ImageAnalyser component
    public SpeechToString speechToString; // reference to the SpeechToString component
    public ChatGPTConversation chatGPTConversation;

    
    [Header("References to the images")]
    public Image earImage; //image of the ear
    public Image workingImage; // working image to distract while waiting for the response
    
    public Button nextImageButton; // button to load the next image from the assets
    public Text scrollingTextField; // text field to display the continuous dictation
    [SerializeField] private RawImage _selectedImage; // image to display

    /// <summary>
    /// Filtered lazily by extension, so each Count or ElementAt call enumerates the folder again.
    /// </summary>
    private IEnumerable<string> files;
    /// <summary>
    /// Index of the next file to load; it wraps to 0 after the last file.
    /// </summary>
    private int imgNo; // to pick a new image from the image files

    /// <summary>
    /// Overlays for the current picture's captions; they are destroyed on each new picture and
    /// reordered largest-first after creation.
    /// </summary>
    private List<GameObject> azureRegionButtonsList = new List<GameObject>();

    public GameObject blRectTransRawImagePrefab; // red outline image azure gaze button prefab

    /// <summary>
    /// Set by a region when gaze enters it; -1 means no region of the current picture has been
    /// looked at yet.
    /// </summary>
    private int lastAzureRegionButtonIndexLookedAt = -1;


    /// <summary>
    /// Kept so OnDictationComplete can read a caption's text by the index an overlay reports.
    /// </summary>
    ImageAnalysis latestAnalysis;

    ArtificialIntelligenceConfiguration config;
    
    /// <summary>
    /// Waits one frame at a time until the eye tracker reports connected, then either shows the key
    /// canvas or starts Begin; in the first case OnKeysCloseButtonPressed starts Begin later.
    /// </summary>
    IEnumerator Start()
    {
        _streamEngineDevice = Singleton<StreamEngineDevice>.Instance;
        while (!_streamEngineDevice.IsConnected) 
            yield return null;

        if (!GetEnvironmentKeys())
            keysSettingsCanvas.SetActive(true);
        else
            StartCoroutine(Begin());
    }
    
    /// <summary>
    /// One-time setup after the keys exist: it builds the image list, loads the first picture,
    /// initializes speech, chat and voice, and sets bRunning so speech events are acted on.
    /// </summary>
    IEnumerator Begin()
    {
        // get the configuration
        config = Singleton<ConfigurationManager>.Instance.LoadedConfig
            .ArtificialIntelligenceConfiguration;
        
        // get the AzureImages folder path
        string imageFolderPath = Path.Combine(Application.streamingAssetsPath, config.ImageFolderPath);
        
        // get the list of files in the folder
        files = Directory.EnumerateFiles(imageFolderPath, "*.*").Where(f => f.EndsWith(".jpeg") || f.EndsWith(".jpg") || f.EndsWith(".gif") || f.EndsWith(".png") || 
                                                                            f.EndsWith(".JPEG") || f.EndsWith(".JPG") || f.EndsWith(".GIF") || f.EndsWith(".PNG"));
        
        // Must come after files is built because it reads files.ElementAt(imgNo); it also sends
        // the first picture for analysis.
        LoadNextImage();

        // scale the image to fit the screen width or height 
        var size = _selectedImage.rectTransform.sizeDelta;
        // LoadNextImage set sizeDelta to the texture's pixel size; this replaces it with the size
        // returned by the configuration helper.
        _selectedImage.rectTransform.sizeDelta = ConfigurationManager.ResizeTexture(size, _selectedImage.texture);
        
        
        // Lets OnTextToSpeechTalking act on events and keeps OnKeysCloseButtonPressed from running
        // Begin a second time.
        bRunning = true; // set the running flag to true   
        
        // initialize the SpeechToString component and listen to spoken sentences
        speechToString.Initialize();
        
        // initialize the ChatGPTConversation component 
        chatGPTConversation.Initialize();
        // Sets the conversation's directive text before any sentence is sent.
        chatGPTConversation.ResetChat(config.ChatGPTDirectiveText);
        
        // initialize the TextToSpeech component
        textToSpeech.Initialize();
        
        // register the voice to use for text to speech from the list of available voices
        var voices = new List<string>()
        {
            "en-GB-ElliotNeural",
            "en-GB-MaisieNeural",
            "sv-SE-MattiasNeural",
            "sv-SE-SofieNeural",
            "en-US-JennyNeural",
            "en-US-DavisNeural"
        };
        // VoiceIndex picks from the list above, so it must be 0 to 5; e.g. 1 picks
        // en-GB-MaisieNeural. RegisterVoice builds a new synthesizer that replaces the one
        // Initialize made.
        textToSpeech.RegisterVoice(voices[config.VoiceIndex]);
              
        // subscribe to the ChatGPTConversation OnError event
        chatGPTConversation.OnError.AddListener(OnChatGPTError);
        
        yield return null;  
    }
    
   
    /// <summary>
    /// Get the keys from the stored player preferences
    /// </summary>
    /// <returns></returns>
    bool GetEnvironmentKeys()
    {
        // get the keys from the player preferences and trim the newline characters
        imageAnalyser.cognitiveServicesApiKey = PlayerPrefs.GetString(azureComputerVisionKeyName).Replace("\r\n", "").Trim();
        // The speech key is shared by synthesis and recognition, so both fields get the same value
        // with CRLF pairs removed and outer whitespace trimmed.
        textToSpeech.SubscriptionKey = speechToString.key = PlayerPrefs.GetString(azureSpeechKeyName).Replace("\r\n", "").Trim();
        chatGPTConversation._apiKey = PlayerPrefs.GetString(chatGPTKeyName).Replace("\r\n", "").Trim();
        
        // Copies the stored keys into the input fields so the settings canvas shows the current
        // values when it is opened.
        azureComputerVisionKeyInputField.text = imageAnalyser.cognitiveServicesApiKey;
        azureSpeechKeyInputField.text = textToSpeech.SubscriptionKey;
        chatGPTKeyInputField.text = chatGPTConversation._apiKey;
        
        // if at least one key is missing, return false
        if (imageAnalyser.cognitiveServicesApiKey == "" || imageAnalyser.cognitiveServicesApiKey == null ||
            textToSpeech.SubscriptionKey == "" || textToSpeech.SubscriptionKey == null ||
            speechToString.key == "" || speechToString.key == null ||
            chatGPTConversation._apiKey == "" || chatGPTConversation._apiKey == null)
            return false;
        
        // Reached only when all four key fields are non-empty.
        return true;
        
    }
    
    /// <summary>
    /// Update the keys from the input fields
    /// </summary>
    void updateKeys()
    {
        // Persists the cleaned text so the next start finds the keys through GetEnvironmentKeys.
        PlayerPrefs.SetString(azureComputerVisionKeyName, azureComputerVisionKeyInputField.text.Replace("\r\n", "").Trim());
        PlayerPrefs.SetString(azureSpeechKeyName, azureSpeechKeyInputField.text.Replace("\r\n", "").Trim());
        PlayerPrefs.SetString(chatGPTKeyName, chatGPTKeyInputField.text.Replace("\r\n", "").Trim());
        
        // Also assigned directly, so a Begin started right after this uses the new keys.
        imageAnalyser.cognitiveServicesApiKey = azureComputerVisionKeyInputField.text.Replace("\r\n", "").Trim();
        textToSpeech.SubscriptionKey = speechToString.key = azureSpeechKeyInputField.text.Replace("\r\n", "").Trim();
        chatGPTConversation._apiKey = chatGPTKeyInputField.text.Replace("\r\n", "").Trim();
        
        Debug.Log("Environment variable set successfully.");
    }
    
    /// <summary>
    /// Load the next image from the assets
    /// </summary>
    private void LoadNextImage()
    {
        // Shows the waiting image and disables the next button until OnImageAnalysed turns them
        // back, so the button cannot start a second analysis while one is pending.
        workingImage.gameObject.SetActive(true);
        nextImageButton.enabled = false;
        scrollingTextField.text = "Analyzing image...\n";
        
        // The old overlays carry the previous picture's positions and caption indices.
        foreach (var button in azureRegionButtonsList)
            Destroy(button);
        
        azureRegionButtonsList.Clear();
        
        // Loads the file at imgNo; with no matching files in the folder, ElementAt throws.
        _selectedImage.texture = ConfigurationManager.LoadTexture(files.ElementAt(imgNo));
        imageAnalyser.UploadImageForAnalysis((Texture2D) _selectedImage.texture);
        
        
        // Sized to the texture's pixels so overlays placed in image pixel units line up;
        // ScaleRawImage later scales the transform instead of this size.
        _selectedImage.rectTransform.sizeDelta =
            new Vector2(_selectedImage.texture.width, _selectedImage.texture.height);
        
        // E.g. with 3 files imgNo goes 0, 1, 2, 0; it advances after loading, so it always points
        // at the next picture.
        if (imgNo == files.Count() - 1)
            imgNo = 0;
        else
            imgNo++;
    }
    
    
    
    /// <summary>
    /// scale the raw image to fit the parent size
    /// </summary>
    /// <param name="rawImage"></param>
    /// <param name="rectTransform"></param>
    void ScaleRawImage(RawImage rawImage, RectTransform rectTransform)
    {
        // calculate the aspect ratio of the raw image
        float aspectRatio = (float)rawImage.texture.width / (float)rawImage.texture.height;
        // The parent rect is the box to fit into.
        float imageWidth = rectTransform.rect.width;
        float imageHeight = rectTransform.rect.height;

        // Fits the width first, then the height if too tall. E.g. a 1600x800 texture (ratio 2) in
        // a 1000x800 parent gives 1000x500, which fits, for a scale of 0.625 on both axes. An
        // 800x800 texture gives 1000x1000, which is too tall, so it becomes 800x800.
        float newWidth = imageWidth;
        float newHeight = newWidth / aspectRatio;

        // The result goes into localScale rather than sizeDelta, so the child overlays, which use
        // pixel units, scale together with the image.
        if (newHeight > imageHeight)
        {
            newHeight = imageHeight;
            newWidth = newHeight * aspectRatio;
        }

        // scale the raw image to fit the parent size
        rawImage.transform.localScale =
            new Vector3(newWidth / rawImage.texture.width,
                newHeight / rawImage.texture.height, 1);
    }
    
    /// <summary>
    /// Called when the image analysis is complete
    /// </summary>
    /// <param name="analysis"></param>
    public void OnImageAnalysed(ImageAnalysis analysis)
    {
        
        // Reached through ImageAnalyser's analysisComplete event; hides the waiting image and
        // re-enables the next button.
        workingImage.gameObject.SetActive(false);
        nextImageButton.enabled = true;
        
        // Stored before the overlays are built; SetGazeAreasOnSameScaleImage then changes the same
        // box objects in place.
        latestAnalysis = analysis;
        lastAzureRegionButtonIndexLookedAt = -1;
        
        // Overlays are placed in texture pixel units as children of the image, so the
        // ScaleRawImage call below scales them along with it.
        SetGazeAreasOnSameScaleImage(analysis.denseCaptionsResult.values);
        
        ScaleRawImage(_selectedImage, _selectedImage.transform.parent.GetComponent<RectTransform>());

        Debug.Log("Analysed!");
        
        // Listening starts only once captions exist, because the dictation handler reads a caption
        // by index.
        speechToString.StartListening();  
        
        scrollingTextField.text = $"Listening...\n";
    }
    
    /// <summary>
    /// Creates one overlay per caption, with its rect and box collider matching the caption's box
    /// and tagged with the caption's list index, then stacks the colliders by area.
    /// </summary>
    private void SetGazeAreasOnSameScaleImage(List<Value> values)
    {
        int ii = 0;
        // create a red outline image azure gaze button for each of the bounding boxes and add it to the azureRegionButtonsList
        foreach (var value in values)
        {
            // Converts y measured from the top edge to y measured from the bottom, in place. E.g.
            // a box 100 high at y=50 in a 600-high image becomes 600-50-100=450.
            value.boundingBox.y = _selectedImage.texture.height - value.boundingBox.y - value.boundingBox.h;
            GameObject obj = Instantiate(blRectTransRawImagePrefab, _selectedImage.transform);
            obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(value.boundingBox.x, value.boundingBox.y);
            obj.GetComponent<RectTransform>().sizeDelta = new Vector2(value.boundingBox.w, value.boundingBox.h);
            // The collider's center is offset by half the box size so that it covers the rect that
            // starts at the anchored corner.
            obj.GetComponent<BoxCollider>().center = new Vector3(value.boundingBox.w / 2f, value.boundingBox.h / 2f, 0);
            obj.GetComponent<BoxCollider>().size = new Vector3(value.boundingBox.w, value.boundingBox.h, 1);
            // ii is the caption's position in values, which OnDictationComplete uses to fetch its
            // text.
            obj.GetComponent<AzureGazeButton>().SetIndex(ii++);
            // Gaze entering the overlay records its index through OnLookedAt.
            obj.GetComponent<AzureGazeButton>().lookedAt.AddListener(OnLookedAt);
            obj.GetComponent<AzureGazeButton>().ShowAzureRegions(config.ShowAzureRegions);
            azureRegionButtonsList.Add(obj);
        }
        
        //order the azureRegionButtonsList by the size of the bounding box
        float zPos = 0;
        // Sorts by collider area, largest first, then gives each a z center 5 lower than the
        // previous one. E.g. areas 400, 100 and 50 get z 0, -5 and -10, so nested regions have
        // distinct collider depths.
        azureRegionButtonsList = azureRegionButtonsList.OrderBy(x =>
            -(x.GetComponent<BoxCollider>().size.x * x.GetComponent<BoxCollider>().size.y)).ToList();
        foreach (var obj in azureRegionButtonsList)
        {
            obj.GetComponent<BoxCollider>().center = new Vector3(obj.GetComponent<BoxCollider>().center.x, obj.GetComponent<BoxCollider>().center.y, zPos);
            zPos -= 5;
        }
    }
    
    /// <summary>
    /// Only records the index; it is read when the next sentence completes.
    /// </summary>
    void OnLookedAt(int index)
    {
        lastAzureRegionButtonIndexLookedAt = index;
    }

    /// <summary>
    /// Called when the user finishes speaking
    /// </summary>
    /// <param name="sentence"></param>
    public void OnDictationComplete(string sentence)
    {
        // stop listening
        speechToString.StopListening();
        
        // Shown while the chat reply is pending; OnTextToSpeechTalking hides it after playback.
        workingImage.gameObject.SetActive(true);
        
        Debug.Log("Dictation complete!");

        scrollingTextField.text = "Text sent to ChatGPT:\n"; 

        // build the sentence to send to ChatGPT based on what the user spoke and the result of the image analysis if the user looked at a gaze button
        string sentenceToSend = "";
        // With nothing looked at yet, caption 0 is used as context.
        if (lastAzureRegionButtonIndexLookedAt == -1) 
            contextNo = 0;
        else
            contextNo = lastAzureRegionButtonIndexLookedAt;
        
        // E.g. a gaze on region 2 followed by "what is it" sends the quoted text of caption 2,
        // then ". what is it"; a picture without captions sends an empty quote.
        if (contextNo < latestAnalysis.denseCaptionsResult.values.Count)
            sentenceToSend = latestAnalysis.denseCaptionsResult.values[contextNo].text;
        
        // Highlights the overlay whose stored index matches; the highlights are cleared when
        // playback stops.
        foreach (var button in azureRegionButtonsList)
        {
            if (button.GetComponent<AzureGazeButton>().GetIndex() == contextNo)
                button.GetComponent<AzureGazeButton>().SetHighlight(true);
        }
        
        sentenceToSend = "\"" + sentenceToSend + "\"";
        sentence = sentenceToSend + ". " + sentence;

        Debug.Log("SENDING THIS TO CHATGPT: " + sentence);
        
        scrollingTextField.text += sentence;

        // The answer comes back through OnChatGPTResponse, which speaks it.
        chatGPTConversation.SendToChatGPT(sentence);
    }

    /// <summary>
    /// Called when ChatGPT responds
    /// </summary>
    /// <param name="response"></param>
    public void OnChatGPTResponse(string response)
    {
        // speak the response
        textToSpeech.Speak(response);
    }

    /// <summary>
    /// Called when the TextToSpeech is speaking
    /// </summary>
    /// <param name="state"></param>
    public void OnTextToSpeechTalking(bool state)
    {
        // Ignores speaking events until Begin has set bRunning.
        if (!bRunning) return;
        
        // Listening stops while the reply plays so the spoken reply is not taken as a new
        // question; when playback stops, the ear shows, listening resumes and highlights clear.
        if (state)
        {
            // stop listening to the user
            speechToString.StopListening();  
        }
        else
        {
            // show the ear
            earImage.gameObject.SetActive(true);
            
            // hide the woring image
            workingImage.gameObject.SetActive(false);
            
            // start listening to the user again
            speechToString.StartListening();    
            
            scrollingTextField.text = "Listening...\n";
            
            foreach (var button in azureRegionButtonsList)
                button.GetComponent<AzureGazeButton>().SetHighlight(false);

        }
    }
    
    /// <summary>
    /// Does nothing when no image component is assigned.
    /// </summary>
    public void onNextImageButtonPressed()
    {
        if (_selectedImage != null)
            LoadNextImage();
    }
    
    /// <summary>
    /// Saves the entered keys and closes the canvas; Begin runs only if it has not run yet.
    /// </summary>
    public void OnKeysCloseButtonPressed()
    {
        updateKeys();
        keysSettingsCanvas.SetActive(false);
        if (!bRunning)
        {
            StartCoroutine(Begin());
        }
    }
    
    /// <summary>
    /// Reloads the stored keys into the fields and components, dropping unsaved edits, before
    /// showing the canvas.
    /// </summary>
    public void OnOpenKeySettingsButtonPressed()
    {
        // restore keys from the player preferences
        GetEnvironmentKeys();
        keysSettingsCanvas.SetActive(true);
    }
    
    public void OnChatGPTError(string error)
    {
        Singleton<GeneralErrorHandler>.Instance.Error(error, 
            "For example invalid ChatGPT key!"); 
    }
    
    /// <summary>
    /// False until Begin reaches its setup point; it is never set back to false.
    /// </summary>
    bool bRunning;
    
    /// <summary>
    /// PlayerPrefs key names under which the three service keys are stored.
    /// </summary>
    string azureComputerVisionKeyName = "AzureComputerVisionKey";
    string azureSpeechKeyName = "AzureSpeechKey";
    string chatGPTKeyName = "ChatGPTKey";
    public GameObject keysSettingsCanvas;
    public InputField azureComputerVisionKeyInputField;
    public InputField azureSpeechKeyInputField;
    public InputField chatGPTKeyInputField;

    private StreamEngineDevice _streamEngineDevice;
    /// <summary>
    /// Caption index used for the last sentence sent.
    /// </summary>
    private int contextNo = 0;
}
