/*
 * Plays a video thumbnail only after it has held gaze focus for videoPlayDelayTime seconds, and
 * reports each focus change through lookedAt. Update keeps a focus timer; past the delay it undims
 * and plays the video, otherwise it dims and pauses it. SetText fills the label and shows the blue
 * band for non-empty text.
 */
using Tobii.G2OM;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Events;
using TMPro;

public class GazeVideoThumbnail : MonoBehaviour, IGazeFocusable
{
    public float videoPlayDelayTime = 1;

    private float smoothing = 0.01f;

    public bool hasFocus = false;

    public VideoPlayer videoPlayer;
    public Image dimImage;
    public Image blueBand;
    public TMP_Text thumbText;
    public UnityEvent<int> lookedAt;
    public int index;

    float refPlayBackSpeed;

    float timer;

    void Start()
    {
        videoPlayer.playbackSpeed = 1;
        videoPlayer.Pause();
    }

    // Update is called once per frame
    void Update()
    {
        if (hasFocus)
        {
            timer += Time.deltaTime;
        }
        else
        {
            timer = 0;
        }

        // Runs every frame, so Play or Pause is called repeatedly. With the default delay of 1 s,
        // the video starts on the first frame after one second of focus.
        if (timer > videoPlayDelayTime)
        {
            videoPlayer.Play();

            dimImage.color = new Color(dimImage.color.r, dimImage.color.g, dimImage.color.b, 0);
        }
        else
        {
            dimImage.color = new Color(dimImage.color.r, dimImage.color.g, dimImage.color.b, 0.2f);
            videoPlayer.Pause();
        }
    }

    public void GazeFocusChanged(bool hasFocus)
    {
        this.hasFocus = hasFocus;
        lookedAt.Invoke((hasFocus == true) ? index : -1);
    }

    public void SetText(string text)
    {
        if (thumbText != null)
        {
            thumbText.text = text;
        }
        if ((blueBand != null) && (text != null) && (text != ""))
        {
            blueBand.gameObject.SetActive(true);
        }
    }
}
