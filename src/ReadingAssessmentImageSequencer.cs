/*
 * Shows a gaze-plot or heat-map recording on a UI Image, chosen by mapToggle. If a video path is
 * set, it creates two looping, silent video players that render to textures and swaps between two
 * materials holding them. Otherwise it steps through the sprite lists at framerate and builds a
 * fresh material each frame. Start copies the image material so the shared one is not changed.
 * ReStart rewinds both videos and the sprite sequence.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class ReadingAssessmentImageSequencer : MonoBehaviour
{
    public string gazePlotVideoClipPath;
    public string heatMapVideoClipPath;
    public List<Sprite> gazePlotImageSequence;
    public List<Sprite> heatMapImageSequence;
    public int framerate =  60;
    public bool mapToggle;

    private Image image;
    private float fr;
    private int frameSync;
    private int iFrameNo;
    private VideoPlayer gazePlotVideoPlayer;
    private VideoPlayer heatMapVideoPlayer;
    private Material originalMaterial;
    private Material currentMaterial;
    private Material currentGazePlotVideoMaterial;
    private Material currentHeatMapVideoMaterial;

    // Start is called before the first frame update
    void Start()
    {
        image = GetComponent<Image>();
        originalMaterial = new Material(image.material);
        image.material = originalMaterial;
    }

    // Update is called once per frame
    void Update()
    {
        // Video wins: any page with a path set plays as video, even if sprite lists are assigned.
        if(gazePlotVideoClipPath == null && heatMapVideoClipPath == null) {
            HandleImageSequenceUpdate();
        } else {
            HandleVideoUpdate();
        }
    }

    private void HandleVideoUpdate() {
        // Each player is built once, on the first video update, and then reused. Each gets its own
        // material copy that shows its render texture.
        if(gazePlotVideoPlayer == null) {
            gazePlotVideoPlayer = CreateVideoPlayer(gazePlotVideoClipPath, image);
            currentGazePlotVideoMaterial = new Material(image.material);
            currentGazePlotVideoMaterial.SetTexture("_MainTex", gazePlotVideoPlayer.targetTexture);
        }

        if(heatMapVideoPlayer == null) {
            heatMapVideoPlayer = CreateVideoPlayer(heatMapVideoClipPath, image);
            currentHeatMapVideoMaterial = new Material(image.material);
            currentHeatMapVideoMaterial.SetTexture("_MainTex", heatMapVideoPlayer.targetTexture);
        }

        // Switching maps only swaps materials. Both videos keep playing, so a switch shows the
        // other map at its current point.
        image.material = mapToggle? currentHeatMapVideoMaterial : currentGazePlotVideoMaterial;
    }

    private VideoPlayer CreateVideoPlayer(string videoClipPath, Image targetImage) {
        // The render texture matches the image rect at creation time, in whole pixels.
        float width = targetImage.GetComponent<RectTransform>().rect.width;
        float height = targetImage.GetComponent<RectTransform>().rect.height;

        // Create a RenderTexture with alpha support
        RenderTexture renderTexture = new RenderTexture((int)width, (int)height, 24, RenderTextureFormat.ARGB32);

        VideoPlayer instance = targetImage.gameObject.AddComponent<VideoPlayer>();
        // Audio is both muted and turned off, so recordings play silently. Prepare starts loading
        // the URL.
        instance.playOnAwake = true;
        instance.isLooping = true;
        instance.source = VideoSource.Url;
        instance.url = videoClipPath;
        instance.renderMode = VideoRenderMode.RenderTexture; // Render to the assigned RenderTexture
        instance.targetTexture = renderTexture;
        instance.SetDirectAudioMute(0, true);
        instance.audioOutputMode = VideoAudioOutputMode.None;
        instance.Prepare();

        return instance;
    }

    void HandleImageSequenceUpdate() {
        // An empty gaze-plot list stops sequence playback. Its length also bounds the heat-map
        // index, so both lists must be at least as long.
        if(gazePlotImageSequence.Count == 0) {
            return;
        }

        fr += Time.deltaTime;
        frameSync = 0;

        if (fr > 1.0f / framerate)
        {
            // At 60 fps, a 0.04 s frame advances round(2.4) = 2 frames.
            frameSync = (int)Mathf.Round(fr * framerate);
            fr = 0.0f;
        }

        iFrameNo += frameSync;

        // Running past the end wraps to frame 0 and drops any overshoot.
        if (iFrameNo > gazePlotImageSequence.Count - 1)
        {
            iFrameNo = 0;
        }

        // The previous frame's material is destroyed first, so only one sequence material exists
        // at a time.
        if(currentMaterial != null) {
            Destroy(currentMaterial);
        }

        currentMaterial = new Material(originalMaterial);
        currentMaterial.SetTexture("_MainTex", mapToggle? heatMapImageSequence[iFrameNo].texture : gazePlotImageSequence[iFrameNo].texture);
        image.material = currentMaterial;
    }

    public void ReStart() {
        if(gazePlotVideoPlayer != null) {
            gazePlotVideoPlayer.Stop();
            gazePlotVideoPlayer.Play();
        }

        if(heatMapVideoPlayer != null) {
            heatMapVideoPlayer.Stop();
            heatMapVideoPlayer.Play();
        }

        // Rewinds the sprite sequence. The leftover time in fr is kept.
        iFrameNo = 0;
    }

}
