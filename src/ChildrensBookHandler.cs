/*
 * Leads a reader through a list of gaze-aware words in order. Only one word is enabled at a time,
 * and looking at it enables the next word after half a second. After the last word, the clip plays
 * and the first word is re-enabled after 3.5 seconds, which restarts the sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class ChildrensBookHandler : MonoBehaviour
{
    [SerializeField] private List<GazeAwareChildrensWord> words;
    [SerializeField] private AudioClip audioClip;
    private AudioSource audioSource;
    private int currentWordIndex = 0;
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        audioSource.clip = audioClip;
        foreach (GazeAwareChildrensWord word in words)
        {
            word.OnLookedAt.AddListener(OnWordLookedAt);
            // Every word starts disabled and only the first is switched on, so gaze events come in
            // list order.
            word.isEnabled = false;
        }
        words[0].isEnabled = true;
    }

    void Update() { }

    /// <summary>
    /// The name argument is ignored. Progress depends only on how many times this has been called,
    /// because each word disables itself before raising its event.
    /// </summary>
    public void OnWordLookedAt(string name)
    {
        currentWordIndex += 1;
        if (currentWordIndex < words.Count)
        {
            EnableAfterDelay(currentWordIndex, 0.5f);
            return;
        }
        audioSource.PlayOneShot(audioClip);
        EnableAfterDelay(0, 3.5f);
        currentWordIndex = 0;
    }

    private void EnableAfterDelay(int index, float delay)
    {
        StartCoroutine(EnableAfterDelayCoroutine(index, delay));
    }

    /// <summary>
    /// The coroutine waits the delay and then enables the word at that index.
    /// </summary>
    private IEnumerator EnableAfterDelayCoroutine(int index, float delay)
    {
        yield return new WaitForSeconds(delay);
        words[index].isEnabled = true;
    }
}
