/*
 * Builds the video gallery from the .mp4 and .mov files in a streaming-assets folder. Each file
 * gets a looping VideoPlayer on this object that renders into its own 1280x720 render texture. It
 * also gets a grid thumbnail showing that texture, and a background image with its own material
 * copy and a Fade. A thumbnail's gaze reports its index through FadeTo, and Update fades in only
 * the background with that index. One file is set up per frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoThumbnailsHandler : MonoBehaviour
{
    public Material templateUnlitTransparentMaterial;
    List<Material> materials;

    public GameObject explorerWindowBGImages;
    public GameObject explorerWindowBGImagePrefab;
    public float fadeDuration = 1;

    /// <summary>
    /// Index of the background to show. -1, the start value and what a thumbnail sends on losing
    /// focus, hides them all.
    /// </summary>
    int currentMaterialIndex = -1;

    public GameObject grid;
    public GameObject videoThumbnailPrefab;
    public string imageFolderPath;

    List<RenderTexture> videoRenderTextures;

    List<Fade> bgImagesList;

    // Start is called before the first frame update
    IEnumerator Start()
    {
        VideoThumbnailsConfiguration configuration = Singleton<ConfigurationManager>.Instance.LoadedConfig.VideoThumbnailsConfiguration;
        // An empty imageFolderPath falls back to the configured folder.
        string folder = Path.Combine(Application.streamingAssetsPath, (imageFolderPath == "") ? configuration.ImageFolderPath : imageFolderPath);
        var filePaths = Directory.EnumerateFiles(folder, "*.*")
            .Where(f => f.EndsWith(".mp4") || f.EndsWith(".MP4") || f.EndsWith(".Mp4") || f.EndsWith(".mP4") 
                     || f.EndsWith(".mov") || f.EndsWith(".Mov") || f.EndsWith(".MOV"));

        videoRenderTextures = new List<RenderTexture>();
        materials = new List<Material>();
        bgImagesList = new List<Fade>();

        // Shared index into the three lists and the thumbnail's identity, so list entries stay
        // aligned with creation order.
        int index = 0;

        foreach ( var filePath in filePaths )
        {
            videoRenderTextures.Add(new RenderTexture(1280, 720, 0));

            VideoPlayer videoPlayer = gameObject.AddComponent<VideoPlayer>();
            videoPlayer.targetTexture = videoRenderTextures[index];
            videoPlayer.url = filePath;
            videoPlayer.isLooping = true;
            // Prepared but not played; the thumbnail's GazeVideoThumbnail plays and pauses it.
            videoPlayer.Prepare();

            materials.Add( new Material(templateUnlitTransparentMaterial));
            materials[index].mainTexture = videoRenderTextures[index];

            GameObject g = Instantiate(videoThumbnailPrefab, grid.transform);
            g.GetComponent<GazeVideoThumbnail>().videoPlayer = videoPlayer;
            g.GetComponent<GazeVideoThumbnail>().index = index;
            g.GetComponent<GazeVideoThumbnail>().lookedAt.AddListener((i) => { FadeTo(i); });
            g.GetComponent<VideoThmbnail>().SetMaterialTexture(videoRenderTextures[index]);
            g.GetComponent<GazeVideoThumbnail>().SetText(Path.GetFileNameWithoutExtension(filePath));

            g = Instantiate(explorerWindowBGImagePrefab, explorerWindowBGImages.transform);
            // A separate material copy per background lets each Fade change its own alpha without
            // touching the thumbnail's material.
            g.GetComponent<Image>().material = new Material(materials[index]);
            g.GetComponent<CanvasRenderer>().SetMaterial(g.GetComponent<Image>().material, null);
            g.GetComponent<Renderer>().UpdateGIMaterials();
            g.GetComponent<Fade>().fadeDuration = fadeDuration;
            bgImagesList.Add(g.GetComponent<Fade>());

            // Wait a frame (stops the application from hanging when loading lots of data)
            yield return null;

            index++;
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        // Skips frames before the first file is set up, and every frame when the folder holds no
        // videos.
        if ((bgImagesList == null) || (bgImagesList.Count == 0))
        {
            return;
        }

        for (int i = 0; i < bgImagesList.Count; i++)
        {
            bgImagesList[i].FadeIn((i == currentMaterialIndex));
        }
    }

    public void FadeTo(int vidNo)
    {
        currentMaterialIndex = vidNo;
    }
}
