/*
 * Plays frames loaded from Resources as a looping texture on a renderer. The frame rate eases
 * toward 60 fps while the object is gazed at and toward 0 otherwise, and the audio pitch and
 * volume follow that rate.
 */
using UnityEngine;
using Tobii.G2OM;

public class HandleImageSeqMaterial : MonoBehaviour, IGazeFocusable
{
    public float _fps = 30;

    public Renderer renderer;

    Material _material;
    UnityEngine.Object[] _framesArr;

    int _frameNo;
    bool _hasFocus;
    float _timer;
    float _targetFps;
    float _targetFpsRef;

    public AudioSource audioSource;

    void Start()
    {
        _material = renderer.material;
        _framesArr = Resources.LoadAll("LookAwaySequence", typeof(Texture2D));
    }

    // Update is called once per frame
    void Update()
    {
        _timer += Time.deltaTime;

        if (_timer > 1f / _fps)
        {
            _timer = 0;
            //Loop
            if (_frameNo < _framesArr.Length - 1)
                _frameNo++;
            else
                _frameNo = 0;
        }

        var frame = (Texture2D)_framesArr[_frameNo];
        _material.SetTexture("_BaseMap", frame);

        _fps = Mathf.SmoothDamp(_fps, _targetFps, ref _targetFpsRef, 0.2f);
        // At 60 fps the pitch is 2.2 and the volume 0.3. At 0 fps the pitch is 0.2 and the volume
        // 0, and since 1 / 0 is never exceeded, the frame stops advancing.
        audioSource.pitch = _fps / 30f + 0.2f;
        audioSource.volume = _fps / 200f;
    }

    public void GazeFocusChanged(bool hasFocus)
    {
        _hasFocus = hasFocus;
        _targetFps = _hasFocus ? 60 : 0;
    }
}
