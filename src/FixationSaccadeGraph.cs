using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))] // required for this script to work
public class FixationSaccadeGraph : MonoBehaviour
{
    [Header("Source")]
    [SerializeField] private IVTHandler source; // IVT handler source that this script uses to read movement states

    [Header("Target")]
    [SerializeField] private RawImage target; // target raw image to display the graph on 

    [Header("Graph Settings")]
    [SerializeField] private int width = 400; // graph width in pixels 
    [SerializeField] private int height = 24; // graph height in pixel rows 
    [SerializeField] private float windowSeconds = 10f; // total time window shown across the image

    [Header("Colors")]
    [SerializeField] private Color fixationColor = Color.green; // fixation color
    [SerializeField] private Color saccadeColor = Color.red; // saccade color
    [SerializeField] private Color unknownColor = Color.white; // unknown color
    [SerializeField] private Color backgroundColor = new Color(0f, 0f, 0f, 0f); // back color (completely transparent)

    private Texture2D _tex; // the texture that will be drawn on the UI image
    private Color32[] _columnBuffer; // preallocated array with color for one full column (one per row)

    private float _stepInterval; // seconds that must pass before a new column is written — controls how fast the graph scrolls
    private float _accum; // accumulated time since the last column was written
    private int _x; // current write index (which column is written)

    private void Awake()
    {
        // if no target was assigned in the inspector, grab the RawImage attached to the same GameObject
        if (target == null)
        {
            target = GetComponent<RawImage>();
        }

        _tex = new Texture2D(width, height, TextureFormat.RGBA32, false, false); // create a new texture with Grapg settings

        _tex.wrapMode = TextureWrapMode.Clamp; // keeps edge pixels from bleeding across the borders
        _tex.filterMode = FilterMode.Point; // keeps the columns crisp and blocky

        ClearTexture(); // clears it with backgroundColor color
        target.texture = _tex;// assigns this texture to the RawImage
        _columnBuffer = new Color32[height]; // allocate one reusable column array — used every frame to fill a single column

        _stepInterval = Mathf.Max(0.01f, windowSeconds / Mathf.Max(1, width)); // convert from total window width to time per column
        _accum = 0f; // start accumulator at zero
        _x = 0; // point write head at the first column
    }

    private void OnValidate()
    {
        if (windowSeconds <= 0f)
            windowSeconds = 1f;
        if (width < 8)
            width = 8;
        if (height < 4)
            height = 4;
    }

    private void Update()
    {
        if (source == null || _tex == null)
            return;

        _accum += Time.unscaledDeltaTime;
        while (_accum >= _stepInterval)
        {
            _accum -= _stepInterval;

            IVTHandler.EyeMovementType movement = source.GetCurrentMovementType();
            Color32 col = movement switch
            {
                IVTHandler.EyeMovementType.Fixation => fixationColor,
                IVTHandler.EyeMovementType.Saccade => saccadeColor,
                _ => unknownColor
            };

            for (int y = 0; y < height; y++)
            {
                _columnBuffer[y] = col;
            }
            for (int y = 0; y < height; y++)
            {
                _tex.SetPixel(_x, y, _columnBuffer[y]);
            }

            _x++;
            if (_x >= width)
            {
                _x = 0;
            }

            _tex.Apply(false, false);
        }
    }

    private void ClearTexture()
    {
        Color32[] clear = new Color32[width * height];
        Color32 bg = backgroundColor;
        for (int i = 0; i < clear.Length; i++)
            clear[i] = bg;
        _tex.SetPixels32(clear);
        _tex.Apply(false, false);
    }
}
