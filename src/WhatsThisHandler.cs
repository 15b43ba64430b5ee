/*
 * Runs the landmark demo with Windows dictation. Recognition starts at once with hour-long silence
 * timeouts. Partial hypotheses are shown as they come in, and any hypothesis containing "this" or
 * "what am i looking at" copies the current gaze index into context. A final result picks one of
 * three fixed answers by context and appends the sentence and answer to the input field; the next
 * hypothesis clears that history. Update scans gazeFocusables each frame, and index 3 stands for
 * an object that redirects the answer to the last other object looked at.
 */
using Tobii.G2OM;
using UnityEngine;
using UnityEngine.Windows.Speech;
using UnityEngine.UI;

/// <summary>
/// Handles the What's this? interaction 
/// </summary>
public class WhatsThisHandler : MonoBehaviour
{
    public InputField inputField;
    /// <summary>
    /// Current partial phrase, shown after the accumulated transcript.
    /// </summary>
    private string m_Hypothesis;
    /// <summary>
    /// Accumulated transcript of sentences and answers since the last clear.
    /// </summary>
    private string m_Recognition;

    // variables created to hold the gaze focus for assigning of an answer to the voice command
    private int focus = -1;
    /// <summary>
    /// Last focused index other than 3; it is used when the user asks while looking at index 3.
    /// </summary>
    private int lastObjectFocus = -1;

    // Creates array for spatial objects
    public GazeFocusable[] gazeFocusables;

    /// <summary>
    /// Gaze index captured when a trigger phrase is heard; -1 until then, which selects the
    /// fallback answer.
    /// </summary>
    private int context = -1;

    public GameObject warningPopup;
     

    private StreamEngineDevice streamEngineDevice;

    private string errorString = "";

    private string answer;
    private bool clearFlag;

    private DictationRecognizer m_DictationRecognizer;

    private void Start()
    {
        streamEngineDevice = Singleton<StreamEngineDevice>.Instance;
        
        // Created and started here, so OnDestroy assumes it exists.
        m_DictationRecognizer = new DictationRecognizer();

        // 1 hour
        m_DictationRecognizer.AutoSilenceTimeoutSeconds = 3600;
        // Both timeouts at 3600 seconds keep a session from ending on silence for an hour.
        m_DictationRecognizer.InitialSilenceTimeoutSeconds = 3600;
        
        m_Hypothesis = "";
        m_Recognition = "";
        answer = "";
        m_DictationRecognizer.DictationResult += DictationResult;
        m_DictationRecognizer.DictationHypothesis += DictationHypothesis;
        m_DictationRecognizer.DictationComplete += DictationComplete;
        m_DictationRecognizer.DictationError += DictationError;

        m_DictationRecognizer.Start();          
    }

    public void DictationResult(string text, ConfidenceLevel confidence)
    {
        Debug.LogFormat("Dictation result: {0}", text);
        m_Recognition += text + "\n\n";
        
        // A question asked while looking at index 3 gets an extra sentence and the last other
        // object's answer. E.g. looking at 1, then at 3 and asking gives the index-1 answer.
        // context keeps that swapped value afterwards.
        if (context == 3)
        {
            m_Recognition += "Now you are looking at me but the last thing you looked at was ";
            context = lastObjectFocus;
        }

        // Cases 0 to 2 follow the order of gazeFocusables; any other value, including -1, gives
        // the default text.
        switch (context) 
        {
            case 0: //TEAM SHARD RESPONSE
                answer = "The Shard.\n\n" +
                         "The Shard is an iconic skyscraper located in the heart of London, United Kingdom. Designed by renowned architect Renzo Piano, it stands as an architectural masterpiece and a symbol of modernity.";
                break;
            case 1: //TEAM WALKIE TALKIE RESPONSE
                answer = "The Walkie Talkie building.\n\n" +
                         "Officially known as 20 Fenchurch Street, is a distinct skyscraper nestled within the bustling city of London, United Kingdom. Designed by architect Rafael Viñoly, this unique building stands out with its curved and reflective glass facade. The name \"Walkie Talkie\" derives from its distinctive shape, resembling an oversized handheld communication device.";
                break;
            case 2: //TEAM TOWER BRIDGE RESPONSE
                answer = "Tower Bridge.\n\n" +
                         "Tower Bridge is an iconic symbol of London, standing majestically over the River Thames. This renowned bascule bridge, with its grand Victorian Gothic architecture, connects the boroughs of Tower Hamlets and Southwark. Tower Bridge is characterized by its two towering stone towers, connected by a central walkway.";
                break;
            default:
                answer = "Due to poor internet connectivity I'm unable to process.";
                break;
        }
        m_Recognition = m_Recognition + answer + "\n\n";
       
        inputField.text = m_Recognition;
        // The next hypothesis clears the shown transcript.
        clearFlag = true;
    }

    /// <summary>
    /// Not case sensitive version of Contains method
    /// </summary>
    /// <param name="input"></param>
    /// <param name="substring"></param>
    /// <returns></returns>
    private static bool ContainsCaseInsensitiveSubstring(string input, string substring)
    {
        // OrdinalIgnoreCase compares characters without culture rules; an empty substring always
        // matches at index 0.
        return input.IndexOf(substring, System.StringComparison.OrdinalIgnoreCase) >= 0;
    }
    /// <summary>
    /// Updates user with the current recognized phrase
    /// </summary>
    public void DictationHypothesis(string text)
    {
        Debug.LogFormat("Dictation hypothesis: {0}", text);
        m_Hypothesis = text;

        // The clear happens on the first hypothesis after a result, so the last question and
        // answer stay visible until the user speaks again.
        if (clearFlag)
        {
            m_Recognition = "";
            clearFlag = false;
        }
        inputField.text = m_Recognition + m_Hypothesis;

        // take the current gaze focus as context when the user asks about what they are looking at
        if (ContainsCaseInsensitiveSubstring(m_Hypothesis, "this"))
        {
            // "this" also matches inside other words such as "thistle"; context keeps the last
            // captured focus until another trigger phrase or a question at index 3 changes it.
            context = focus;
        }
        else if (ContainsCaseInsensitiveSubstring(m_Hypothesis, "what am i looking at"))
        {
            // Same capture as above, for a phrase without "this".
            context = focus;
        }
    }

    public void DictationComplete(DictationCompletionCause completionCause)
    {
        // Only logs; dictation is restarted by Update when an object has focus.
        if (completionCause != DictationCompletionCause.Complete)
            Debug.LogErrorFormat("Dictation completed unsuccessfully: {0}.", completionCause);
        else
            Debug.LogFormat("Dictation completed successfully: {0}.", completionCause);        
    }

    // privacy policy between 1st of march 2023 and 26th of march 2023the windows speech to text service is not correctly set up for microphone access (to develop HoloLens apperently)
    // use the english language in the search field and type computer microphone
    // use Australian english as input language
    // remove gazeaware component on MainCamera in the scene - or alternatively uncheck the box for gaze aware in the inspector
    private const int privacyPolicyHResult = -2147199735;

    /// <summary>
    /// Handles errors of the DictationRecognizer
    /// </summary>
    public void DictationError(string error, int hresult)
    {
        // Errors build up in errorString for the whole session.
        string formattedError = "Dictation error: " + error + "; HResult = " + hresult + "   -EOL\n";
        errorString += formattedError;
        
        Debug.LogErrorFormat("Dictation error: {0}; HResult = {1}.", error, hresult);
        
        // Only this HResult opens the warning popup, with the error text set through its SetText
        // component; other errors are only logged.
        if (hresult == privacyPolicyHResult)
        {   // if there is an error on the speech to test service
            // show a canvas with the error code and text
            warningPopup.GetComponent<SetText>().setText(error);
            warningPopup.SetActive(true);
        }
    }

    /// <summary>
    /// Updates the spatial objects focus
    /// </summary>
    private void Update()
    {
        // Later matches overwrite earlier ones, so the highest focused index wins; when nothing
        // has focus, focus keeps its old value.
        for (int i = 0; i < gazeFocusables.Length; i++)
        {
            if (gazeFocusables[i].HasFocus)
            {
                focus = i;
                // Dictation is started again on every frame that some object has focus.
                m_DictationRecognizer.Start(); 
            }
        }
        // enabling last object looked at
        if (focus != 3)//if the gaze is not on the object with index 3
        {
            // Records any real focus except index 3, so lastObjectFocus always names another
            // object.
            if(focus != -1)//if something has been focused
                lastObjectFocus = focus;
        }
        
    }

    private void OnDestroy()
    {
        // Detaches all four handlers, then stops and disposes the recognizer that Start created.
        m_DictationRecognizer.DictationError -= DictationError;
        m_DictationRecognizer.DictationComplete -= DictationComplete;
        m_DictationRecognizer.DictationHypothesis -= DictationHypothesis;
        m_DictationRecognizer.DictationResult -= DictationResult;
        m_DictationRecognizer.Stop();
        m_DictationRecognizer.Dispose();
    }
}
