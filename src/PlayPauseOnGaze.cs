/*
 * Plays the video while it is gazed at and pauses it otherwise, showing the border graphic only
 * while the video is paused.
 */
using UnityEngine;
using UnityEngine.Video;
using Tobii.G2OM;

//Workaround because IGazeFocusable cannot be directly attached to a VideoPlayer
[RequireComponent(typeof(VideoPlayer))]
public class PlayPauseOnGaze : MonoBehaviour, IGazeFocusable
{
    private float _speed = 10f;

    VideoPlayer _videoPlayer;
    bool _hasFocus;
    [SerializeField] private UnityEngine.UI.Graphic _borderGraphic;

    float _timer;

    public void GazeFocusChanged(bool hasFocus)
    {
        _hasFocus = hasFocus;
    }

    private void Start()
    {
        _videoPlayer = GetComponent<VideoPlayer>();
    }

    private void Update()
    {
        // The timer counts only while focus and playback disagree, and it grows ten times faster
        // than real time. A change must therefore last just over 0.1 s before playback toggles.
        // Any frame where focus and playback agree resets the timer, which filters out brief
        // glances.
        if (_hasFocus)
        {
            if (_videoPlayer.isPlaying)
            {
                _timer = 0;
                return;
            }
            else
            {
                _timer += Time.deltaTime * _speed;

                if (_timer > 1f)
                {
                    _videoPlayer.Play();
                    _borderGraphic.enabled = false;
                    _timer = 0;
                }
            }
        }
        else
        {
            if (!_videoPlayer.isPlaying)
            {
                _timer = 0;
                return;
            }
            else
            {
                _timer += Time.deltaTime * _speed;

                if (_timer > 1f)
                {
                    _videoPlayer.Pause();
                    _borderGraphic.enabled = true;
                    _timer = 0;
                }
            }
        }
    }
}
