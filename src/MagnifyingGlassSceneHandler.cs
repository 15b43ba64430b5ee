/*
 * Runs the magnifying-glass demo scene. Once the eye tracker reports a connection, it lists the
 * image files in the configured folder and shows the first one. It then copies size, magnification
 * and background opacity from the configuration onto the MagnifyingGlassFast component and the
 * background material. Each frame, Space hides or shows the glass, and Shift with 1 or Return
 * toggles the tuning canvas, whose text fields write into the glass's filter settings.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MagnifyingGlassSceneHandler : MonoBehaviour
{
    [SerializeField]
    private MagnifyingGlassFast magnifyingGlassFast;
    [SerializeField]
    private RawImage _selectedImage;

    [SerializeField]
    private Material backgroundMaterial;

    /// <summary>
    /// Index of the image LoadNextImage shows next; after the last file it wraps back to 0.
    /// </summary>
    private int imgNo = 0;

    /// <summary>
    /// Deferred query: each ElementAt and Count call enumerates the directory again.
    /// </summary>
    IEnumerable<string> files;

    public GameObject sliderCanvas;

    public TMP_InputField textBeta;
    public TMP_InputField textMinCutoff;
    public TMP_InputField textDCutOff;
    public TMP_InputField textAcceleration;
    IEnumerator Start()
    {
        StreamEngineDevice _streamEngineDevice = StreamEngineDevice.Instance;
        while (_streamEngineDevice.IsConnected == false)
        {
            yield return null;
        }

        MagnifyingGlassConfiguration magnifyingGlassConfiguration = ConfigurationManager.Instance.LoadedConfig.MagnifyingGlassConfiguration;

        string loadedImgFolderPath = Path.Combine(Application.streamingAssetsPath, magnifyingGlassConfiguration.ImageFolderPath);

        // The extension match is case-sensitive, so only all-lowercase or all-uppercase forms
        // pass: photo.png and PHOTO.PNG are kept, while photo.Png is skipped.
        files = Directory.EnumerateFiles(loadedImgFolderPath, "*.*")
                .Where(f => f.EndsWith(".jpeg") || f.EndsWith(".jpg") || f.EndsWith(".gif") || f.EndsWith(".png") || f.EndsWith(".JPEG") || f.EndsWith(".JPG") || f.EndsWith(".GIF") || f.EndsWith(".PNG"));

        // Shows the first file and moves imgNo to 1. An empty folder makes ElementAt(0) throw,
        // which ends this coroutine before any of the settings below are applied.
        LoadNextImage();

        Vector2 imgTemplateSizeDelta = _selectedImage.rectTransform.sizeDelta;
        // LoadNextImage has already set sizeDelta to the texture's pixel size, so that size is
        // what ResizeTexture receives along with the texture.
        _selectedImage.rectTransform.sizeDelta = ConfigurationManager.ResizeTexture(imgTemplateSizeDelta, _selectedImage.material.mainTexture);

        // Fills the fields with the glass's inspector values without firing their change handlers,
        // so the filter is not reassigned here.
        textBeta.SetTextWithoutNotify(magnifyingGlassFast._beta.ToString("0.000000"));
        textMinCutoff.SetTextWithoutNotify(magnifyingGlassFast._minCutoff.ToString("0.000000"));
        textDCutOff.SetTextWithoutNotify(magnifyingGlassFast._dCutOff.ToString("0.000000"));
        textAcceleration.SetTextWithoutNotify(magnifyingGlassFast._delta.ToString("0.000000"));
        magnifyingGlassFast.magnifyingGlassSizeInCM = magnifyingGlassConfiguration.MagnifyingGlassSize;
        magnifyingGlassFast.magnification = magnifyingGlassConfiguration.Magnification;

        // Only the alpha comes from configuration; the colour stays white.
        backgroundMaterial.color = new Color(1f, 1f, 1f, magnifyingGlassConfiguration.backgroundOpacity);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            magnifyingGlassFast.gameObject.SetActive(!magnifyingGlassFast.gameObject.activeSelf);
        }

        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Return))
            {
                sliderCanvas.SetActive(!sliderCanvas.activeSelf);
            }
        }
    }

    private void LoadNextImage()
    {
        _selectedImage.material.mainTexture = ConfigurationManager.LoadTexture(files.ElementAt(imgNo));
        _selectedImage.rectTransform.sizeDelta = new Vector2(_selectedImage.material.mainTexture.width, _selectedImage.material.mainTexture.height);

        if (imgNo == files.Count() - 1)
        {
            imgNo = 0;
        }
        else
        {
            imgNo++;
        }
    }

    public void OnBetaInputFieldChanged(string str)
    {
        // Input that does not parse is ignored and the previous value stays; parsing follows the
        // current culture.
        if (float.TryParse(str, out var v)) magnifyingGlassFast.beta = v;
    }
    public void OnMinCutOffInputFieldChanged(string str)
    {
        if (float.TryParse(str, out var v)) magnifyingGlassFast.minCutoff = v;
    }
    public void OnDCutOffInputFieldChanged(string str)
    {
        if (float.TryParse(str, out var v)) magnifyingGlassFast.derivateCutoff = v;
    }
    public void OnAccelerationInputFieldChanged(string str)
    {
        // Unlike the other three handlers, this sets a plain field; MagnifyingGlassFast reads it
        // on each gaze sample to set its jump distance.
        if (float.TryParse(str, out var v)) magnifyingGlassFast._delta = v;
    }
}
