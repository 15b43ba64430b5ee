/*
 * Makes a word react to gaze. It grows by scaleMultiplier while focused. When focus arrives while
 * the word is enabled, it plays its clip once, disables itself and raises OnLookedAt with the
 * object's name. Update copies isEnabled onto the box collider every frame.
 */
using UnityEngine;
using Tobii.G2OM;
using UnityEngine.Events;

[RequireComponent(typeof(AudioSource))]
public class GazeAwareChildrensWord : MonoBehaviour, IGazeFocusable
{
    [SerializeField] private AudioClip audioClip;
    AudioSource audioSource;
    bool _hasFocus = false;
    
    private Vector3 velocity = Vector3.zero;
    private float smoothTime = .1f;
    private Vector3 saveScale = Vector3.one;
    private Vector3 targetScale = Vector3.one;
    private BoxCollider boxCollider  = null;
    public float scaleMultiplier = 1.1f;
    public bool isEnabled = false;
    public UnityEvent<string> OnLookedAt;

    private void Start()
    {
        audioSource = GetComponent<AudioSource>();
        // The scale at Start is the resting size that focus scaling multiplies and returns to.
        targetScale = saveScale = transform.localScale;
        boxCollider = GetComponent<BoxCollider>();
    }
    private void Update()
    {
        boxCollider.enabled = isEnabled;
        targetScale = _hasFocus ? saveScale * scaleMultiplier : saveScale;
        transform.localScale = Vector3.SmoothDamp(transform.localScale, targetScale, ref velocity, smoothTime);
    }

    public void GazeFocusChanged(bool hasFocus)
    {
        _hasFocus = hasFocus;

        if (hasFocus && isEnabled)
        {
            audioSource.PlayOneShot(audioClip);
            // The word disables itself before invoking, so a listener that re-enables it is not
            // undone afterwards. Later focus changes do nothing until isEnabled is set again.
            isEnabled = false;
            OnLookedAt.Invoke(name);
        }
    }
}
