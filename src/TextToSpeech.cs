/*
 * Turns text into speech with the Azure synthesizer and plays it through a streaming AudioClip.
 * The synthesizer is set to produce raw 24 kHz 16-bit mono PCM, and the clip's read callback pulls
 * bytes from the result stream and converts them to float samples as Unity requests them. The
 * callback only sets fields: Update then stops the audio source when the stream has run dry, shows
 * the status message and raises OnSpeakingChanged whenever isPlaying changes. RegisterVoice must
 * run before Speak, because it creates the synthesizer.
 */
using UnityEngine;
using UnityEngine.UI;
using Microsoft.CognitiveServices.Speech;
using Microsoft.CognitiveServices.Speech.Audio;
using System.Threading;
using UnityEngine.Events;


/// <summary>
/// Uses the Speech SDK to convert text to speech
/// </summary>
public class TextToSpeech : MonoBehaviour
{
    public string strVoice = ""; // voice to use for text to speech

    public string SubscriptionKey = ""; // azure cognitive speech key
    public string Region = "westeurope"; // endpoint region
    public Text outputText; // text that shows the synthesis status
    public AudioSource audioSource; // audio source to play the converted speech
    
    public bool busy; // used to detect if the text to speech is busy converting text to speech

    public  bool bPlaying; // used to detect if the text to speech is playing
    
    public UnityEvent<bool> OnSpeakingChanged; // event to invoke when the text to speech is speaking

    /// <summary>
    /// Must match the 24 kHz output format set in RegisterVoice, or playback would run at the wrong
    /// speed and pitch.
    /// </summary>
    private const int SampleRate = 24000; // sample rate of the audio source

    private readonly object threadLocker = new object(); // locker for thread synchronization
    private bool waitingForSpeak; // used to detect if the text to speech is waiting for a sentence to be spoken
    private bool audioSourceNeedStop; // used to detect if the audio source needs to stop playing
    private string message; // message to display in the output text

    private SpeechConfig speechConfig; // speech configuration
    private SpeechSynthesizer synthesizer; // speech synthesizer

    /// <summary>
    /// Speaks the given text.
    /// </summary>
    public void Speak(string text)
    {
        // Marks the component busy under the same lock that Update reads.
        lock (threadLocker)
        {
            waitingForSpeak = true;
            busy = true;
        }

        string newMessage = null;
        var startTime = System.DateTime.Now;

        // Waits on the task, so this call blocks until synthesis has started; the audio is then
        // read bit by bit from the result stream.
        using (var result = synthesizer.StartSpeakingTextAsync(text).Result)
        {
            var audioDataStream = AudioDataStream.FromResult(result);

            bool isFirstAudioChunk = true;
            // The clip is 24000 × 600 = 14,400,000 samples long and is streamed, so its data comes
            // only from the callback below.
            var audioClip = AudioClip.Create(
                "Speech",
                SampleRate * 600, // Can speak 10 mins audio as maximum
                1,
                SampleRate,
                true,
                (float[] audioChunk) =>
                {
                    int chunkSize = audioChunk.Length;
                    // Each 16-bit sample needs two bytes, so e.g. a request for 4096 samples reads
                    // up to 8192 bytes.
                    byte[] audioData = new byte[chunkSize * 2];
                    uint readBytes = audioDataStream.ReadData(audioData);
                    if (isFirstAudioChunk && readBytes > 0)
                    {
                        var endTime = System.DateTime.Now;
                        var latency = endTime.Subtract(startTime).TotalMilliseconds;
                        newMessage = string.Format("Speech synthesis succeeded!\nLatency: {0} ms.", latency);
                        lock (threadLocker) message = newMessage;
                        isFirstAudioChunk = false;
                    }

                    // No bytes read and no latency message yet means the stream has produced no
                    // audio on any call so far.
                    if (readBytes == 0 && newMessage == null)
                    {
                        Singleton<GeneralErrorHandler>.Instance.Error( "Speech synthesis failed.", "Could be invalid Azure Speech key!");
                    }
                    
                    for (int i = 0; i < chunkSize; ++i)
                    {
                        if (i < readBytes / 2)
                        {
                            // Little-endian: the low byte comes first and the high byte is shifted
                            // up, then the result is cast to a signed short and divided by 32768.
                            // E.g. bytes 0x00 and 0x40 give 16384, which becomes 0.5. Samples past
                            // the bytes read are filled with silence.
                            audioChunk[i] = (short)(audioData[i * 2 + 1] << 8 | audioData[i * 2]) / 32768.0F;
                        }
                        else
                        {
                            audioChunk[i] = 0.0f;
                        }
                    }

                    // An empty read marks the end of the stream; Update stops the source on its
                    // next frame.
                    if (readBytes == 0)
                    {
                        Thread.Sleep(200); // Leave some time for the audioSource to finish playback
                        audioSourceNeedStop = true;
                    }
                });
            audioSource.clip = audioClip;
            audioSource.Play();
        }
        // Publishes the latency message and clears the busy flags under the lock.
        lock (threadLocker)
        {
            if (newMessage != null)
            {
                message = newMessage;
            }
            waitingForSpeak = false;
            busy = false;
        }
    }

    private void Start()
    {
    }
    
    public void Initialize()
    {
        // Uses the voice set on the component; the handler later registers its configured voice,
        // which replaces this synthesizer.
        RegisterVoice(strVoice);
    }

    public void RegisterVoice(string strVoice)
    {
        if (synthesizer != null)
            synthesizer.Dispose();
        speechConfig = SpeechConfig.FromSubscription(SubscriptionKey, Region);
        speechConfig.SpeechSynthesisVoiceName = strVoice;
        speechConfig.SetSpeechSynthesisOutputFormat(SpeechSynthesisOutputFormat.Raw24Khz16BitMonoPcm);
        // With null audio output the synthesizer plays nothing by itself; its audio reaches the
        // speakers only through the stream read in Speak.
        synthesizer = new SpeechSynthesizer(speechConfig, null);
        
        // Any cancellation is formatted into the status message and also reported through the
        // general error handler.
        synthesizer.SynthesisCanceled += (s, e) =>
        {
            var cancellation = SpeechSynthesisCancellationDetails.FromResult(e.Result);
            message = string.Format(
                "CANCELED:\nReason=[{0}]\nErrorDetails=[{1}]\nDid you update the subscription info?",
                cancellation.Reason,
                cancellation.ErrorDetails);
            
            Singleton<GeneralErrorHandler>.Instance.Error(message, "");
        };
    }

    // Update is called once per frame
    void Update()
    {
        lock (threadLocker)
        {
            // busy mirrors waitingForSpeak.
            busy = waitingForSpeak;

            if (outputText != null)
            {
                outputText.text = message;
            }
            if (audioSourceNeedStop)
            {
                audioSource.Stop();
                audioSourceNeedStop = false;
            }
        }
        
        // check if the audio source is playing and invoke the event if it is playing and has changed state
        if (bPlaying != audioSource.isPlaying)
        {
            // Compared every frame, so OnSpeakingChanged fires once per change: true when playback
            // begins and false when it stops.
            bPlaying = audioSource.isPlaying;
            OnSpeakingChanged.Invoke(bPlaying);
        }
    }

    private void OnDestroy()
    {
        // The synthesizer exists only after RegisterVoice has run.
        if (synthesizer != null)
            synthesizer.Dispose();
    }
}
