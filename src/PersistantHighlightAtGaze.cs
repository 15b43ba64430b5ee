/*
 * Gives a UI graphic a highlight colour and scale that stays after the gaze leaves. Gaining gaze
 * focus first reverts every highlighter in the scene and then targets this one, so at most one
 * stays highlighted; losing focus does nothing. Each frame, Update eases the graphic towards the
 * current target colour and scale.
 */
using UnityEngine;
using UnityEngine.UI;
using Tobii.G2OM;

public class PersistantHighlightAtGaze : MonoBehaviour, IGazeFocusable
{
    public Color HighlightColor = Color.red;
    public float HighlightScale = 1.05f;
    public float AnimationTime = 0.1f;

    private Graphic _graphic;
    private Color _originalColor;
    private Color _targetColor;
    private float _originalScale;
    private float _targetScale;
    private bool _hasFocus;

    public void GazeFocusChanged(bool hasFocus)
    {
        // The _hasFocus check stops a repeat trigger while this one is already highlighted. The
        // loop below also reverts this instance, so its own targets have to be set after it.
        if (hasFocus && _hasFocus == false)
        {
            var components = FindObjectsOfType<PersistantHighlightAtGaze>();

            foreach(PersistantHighlightAtGaze component in components)
            {
                component.RevertHighlight();
            }

            _targetColor = HighlightColor;
            _targetScale = HighlightScale;
            _hasFocus = true;

        }
    }

    public void RevertHighlight()
    {
        _targetColor = _originalColor;
        _targetScale = _originalScale;
        _hasFocus = false;
    }

    private void Start()
    {
        _graphic = GetComponent<Graphic>();
        _originalColor = _graphic.color;
        _originalScale = transform.localScale.x;
        _targetColor = _originalColor;
        _targetScale = _originalScale;
    }

    private void Update()
    {
        _graphic.color = Color.Lerp(_graphic.color, _targetColor, Time.deltaTime * (1 / AnimationTime));
        transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * _targetScale, Time.deltaTime * (1 / AnimationTime));
    }
}
