/*
 * Spawns loaded images as quads at random spots on a timer, moves the camera with the viewer's
 * clamped head position, and steers a lamp and optional particle effect toward the gaze point.
 * Start waits for the tracker, reads settings and loads the images. Update spawns nothing until
 * textures exist, then handles spawning, head pose and gaze each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Tobii.XR;
using System.Linq;
using UnityEngine.VFX;
using Random = UnityEngine.Random;

public class GameTitleHandler : MonoBehaviour
{
    public Transform GazeLamp;
    public float lampZoffset;
    public float lampMovementSmoothing = 0.1f;

    /// <summary>
    /// Last world point from a valid gaze sample; the lamp keeps heading here while samples are
    /// invalid.
    /// </summary>
    private Vector3 lastGoodPos;
    private Vector3 currentVelocity = Vector3.zero;

    private List<Texture2D> textures = new List<Texture2D>();

    public VisualEffect visualEffect;
    public GameObject quadPrefab;

    public Texture2D[] texture2Ds;
    public float interval = 0.1f;
    public float headPoseSmoothTime = 0.2f;
    private float timer = 0;
    private float imageScalingFactor = 5;
    private bool bShowParticleEffect = true;

    public Vector3 minValues = new Vector3(-1, -1, -1);
    public Vector3 maxValues = new Vector3(1, 1, 1);

    public Camera camera;
    public float cameraZOffset;

    private Vector3 smoothedHeadPos;
    private Vector3 headPosVel = Vector3.zero;
    /// <summary>
    /// Starts at 0 and advances before use, so with several textures the first spawn shows texture
    /// 1.
    /// </summary>
    private int index;

    private StreamEngineDevice streamEngineDevice;
    private GameTitlesConfiguration _config;

    // Start is called before the first frame update
    IEnumerator Start()
    {
        streamEngineDevice = Singleton<StreamEngineDevice>.Instance;
        while (!streamEngineDevice.IsConnected)
        {
            yield return null;
        }
        _config = Singleton<ConfigurationManager>.Instance.LoadedConfig.GameTitlesConfiguration;
        imageScalingFactor = _config.ImageScalingFactor;
        interval = _config.ImageInterval;
        bShowParticleEffect = _config.ShowParticleEffect;

        visualEffect.enabled = bShowParticleEffect;

        // Keeps only names ending in one of these extensions in all-lower or all-upper case, so a
        // file ending in .Png is skipped.
        foreach (string path in Directory.EnumerateFiles(Path.Combine(Application.streamingAssetsPath, _config.ImageFolderPath), "*.*").Where(f => f.EndsWith(".jpeg") || f.EndsWith(".jpg") || f.EndsWith(".gif") || f.EndsWith(".png") || f.EndsWith(".JPEG") || f.EndsWith(".JPG") || f.EndsWith(".GIF") || f.EndsWith(".PNG")))
        {
            this.textures.Add(ConfigurationManager.LoadTexture(path));
        }
        yield return null;
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;

        if (timer > interval && textures.Count > 0)
        {
            timer = 0;
            // Wraps to 0 after the last texture: with three textures the order runs 1, 2, 0, 1;
            // with one it stays 0.
            if (index < textures.Count - 1)
            {
                index += 1;
            }
            else
            {
                index = 0;
            }
            // Halving and dividing by ten give x in [-0.5, 0.5] and y in [-0.1, 0.1], a wide,
            // short band of spawn points.
            float x = Random.Range(-1f, 1f);
            x /= 2;

            float y = Random.Range(-1f, 1f);
            y /= 10;

            GameObject go = Instantiate(quadPrefab, new Vector3(x, y, 0.12f), Quaternion.identity, this.transform);
            // Expects the prefab's renderer to have at least two materials; the image goes on the
            // second.
            go.GetComponentInChildren<Renderer>().materials[1].SetTexture("_BaseMap", textures[index]);
            foreach (Transform child in go.transform)
            {
                if (go.transform.Find("Quad"))
                {
                    // Sizes the child named Quad from the image's pixels: a 1000 by 500 image with
                    // factor 5 becomes 0.5 by 0.25.
                    go.transform.Find("Quad").localScale = new Vector3((textures[index].width * imageScalingFactor) / 10000, ((textures[index].height * imageScalingFactor) / 10000), 1);
                }
            }

        }
        HandleHeadPose();
        HandleGazePoint();
    }

    private void HandleHeadPose()
    {
        Tobii_HeadPose headPose = this.streamEngineDevice.GetComponent<StreamEngineDevice>().HeadPose;
        Vector3 headPosePos = new Vector3(headPose.Position.x / 1000, headPose.Position.y / 1000, -headPose.Position.z / 1000);

        Vector3 clampedPos = new Vector3(Mathf.Clamp(headPosePos.x, minValues.x, maxValues.x), Mathf.Clamp(headPosePos.y, minValues.y, maxValues.y), Mathf.Clamp(headPosePos.z, minValues.z, maxValues.z));

        // Added after clamping, so the offset can push the camera beyond the min and max limits.
        clampedPos.z += cameraZOffset;

        smoothedHeadPos = Vector3.SmoothDamp(smoothedHeadPos, clampedPos, ref headPosVel, headPoseSmoothTime);

        this.camera.transform.position = smoothedHeadPos;
    }

    private void HandleGazePoint()
    {
        Tobii_GazePoint point = this.streamEngineDevice.GazePoint;
        if(point.IsValid)
        {
            // The lamp offset sets the distance from the camera at which the screen point is
            // placed in the world.
            lastGoodPos = camera.ScreenToWorldPoint(new Vector3(point.ScreenPoint.x, point.ScreenPoint.y, lampZoffset));
        }

        this.GazeLamp.position = Vector3.SmoothDamp(this.GazeLamp.position, lastGoodPos, ref currentVelocity, lampMovementSmoothing);

        if (bShowParticleEffect)
        {
            visualEffect.SetVector3("GazePosition", GazeLamp.position * 10);
        }
    }
}
