/*
 * At start, sizes the gaze collider from the configured bounds and points the video player at the
 * configured file under streaming assets. It then waits frame by frame until the player is
 * prepared and starts playback.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Video;

public class LookAway : MonoBehaviour
{
    [SerializeField] private VideoPlayer _videoPlayer;
    [SerializeField] private BoxCollider _gazeCollider;
    private IEnumerator Start()
    {
        LookAwayConfiguration lookAwayConfiguration = Singleton<ConfigurationManager>.Instance.LoadedConfig.LookAwayConfiguration;

        Bounds gazeBounds = lookAwayConfiguration.GazeColliderBounds;

        _gazeCollider.center = gazeBounds.center;
        _gazeCollider.size = gazeBounds.size;

        string filePath = Path.Combine(Application.streamingAssetsPath, lookAwayConfiguration.VideoPath);
        _videoPlayer.url = filePath;
        _videoPlayer.Prepare();

        while (!_videoPlayer.isPrepared)
        {
            yield return null;
        }

        _videoPlayer.Play();
    }

}
