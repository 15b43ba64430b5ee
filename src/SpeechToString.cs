/*
 * Wraps an Azure continuous speech recognizer. Initialize captures the main-thread context and
 * builds the recognizer from key and region, which must be set before it runs; StartListening and
 * StopListening then turn recognition on and off. Final sentences arrive on an SDK thread and are
 * posted back to the captured context before onSentenceSpoken fires, so listeners run on Unity's
 * thread. Partial results are only logged.
 */
using Microsoft.CognitiveServices.Speech;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using System.Threading;

/// <summary>
/// A class that uses the Speech Recognition SDK to convert speech to text
/// and invokes an event when a sentence is spoken.
/// </summary>
public class SpeechToString : MonoBehaviour
{
    [System.Serializable]
    public class StringEvent : UnityEvent<string> { }

    public StringEvent onSentenceSpoken; // event to invoke when a sentence is spoken

    public string key = ""; // azure cognitive speech key
    public string region = "westeurope"; // endpoint region

    async void Start()
    {

    }

    private SpeechRecognizer recognizer;
    SynchronizationContext unityContext;

    public async void Initialize()
    {
        // get the synchronization context of the main thread to be able to delegate an action which needs to be executed on the main thread from inside the recognizer thread
        unityContext = SynchronizationContext.Current;
        // Called from Unity's main thread, so the context captured above is the one that later
        // callbacks post to.
        await InitializeSpeechRecognizer();
    }

    /// <summary>
    /// Initializes the SpeechRecognizer with subscription details and event handlers.
    /// </summary>
    private async Task InitializeSpeechRecognizer()
    {
        // Key and region are read only here; changing them afterwards does not affect this
        // recognizer.
        var config = SpeechConfig.FromSubscription(key, region);
        recognizer = new SpeechRecognizer(config);
        recognizer.Recognizing += Recognizer_Recognizing;
        recognizer.Recognized += Recognizer_Recognized;
    }

    /// <summary>
    /// <b> Callback. </b> Invoked when it recieves input from the microphone.
    /// <b> NOTE:</b> `SpeechRecognitionEventHandler` executes on a non-Unity thread, so they may not call any Unity functionality inside their thread.
    /// Instead, any UI-bound work should be delegated to the main thread.
    /// </summary>
    private void Recognizer_Recognizing(object sender, SpeechRecognitionEventArgs e)
    {
        if (e.Result.Reason == ResultReason.RecognizingSpeech)
        {
            string recognizedText = e.Result.Text;
            Debug.Log("RECOGNIZING: " + recognizedText);
        }
    }

    /// <summary>
    /// <b> Callback. </b> Invoked when the microphone has listened and has returned a string.
    /// </summary>
    private void Recognizer_Recognized(object sender, SpeechRecognitionEventArgs e)
    {
        var reason = e.Result.Reason;

        if (reason == ResultReason.RecognizedSpeech)
        {
            string spokenText = e.Result.Text;
            // Empty results are dropped; non-empty ones are posted to the captured context because
            // the listeners update the UI.
            Debug.Log("RECOGNIZED: " + spokenText);

            // non-empty sentence handling
            if (spokenText != "" && spokenText != null)
                unityContext.Post(_ => { onSentenceSpoken.Invoke(spokenText); }, null);
        }

    }

    /// <summary>
    /// Starts continuous speech recognition.
    /// </summary>
    public async Task StartListening()
    {
        await recognizer.StartContinuousRecognitionAsync();
    }

    /// <summary>
    /// Stops continuous speech recognition.
    /// </summary>
    public async Task StopListening()
    {
        await recognizer.StopContinuousRecognitionAsync();
    }

    // Release the recognizer resources
    private async void OnDestroy()
    {
        // Nothing to release if Initialize never ran; otherwise recognition is stopped before the
        // recognizer is disposed.
        if (recognizer == null)
            return;
        await StopListening();
        recognizer.Dispose();
    }
}
