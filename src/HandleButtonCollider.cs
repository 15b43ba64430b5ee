/*
 * Sizes a button's gaze-target area, which is both a collider image and a BoxCollider. The size is
 * the image's starting sizeDelta times the current X and Y scale, times lookedAtScaleFactor while
 * the button has focus. For example, a base size of (100, 50), an X scale of 1.5 and focus give a
 * width of 100 × 1.5 × 1.1 = 165 for both image and collider. OnFocusChanged reapplies both stored
 * scales, and Update shows the image only while the global showColliders flag is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class HandleButtonCollider : MonoBehaviour
{
    [SerializeField]
    private Transform colliderImage;

    [SerializeField]
    private BoxCollider boxCollider;

    private Vector2 _saveColliderSizeDelta;

    [SerializeField]
    private float lookedAtScaleFactor = 1.1f;

    private float _currentXScale = 1.0f;

    private float _currentYScale = 1.0f;

    private bool _beingLookedAt = false;

    private void Awake()
    {
        // The base size is taken once. Later setters always scale from this value, so scaling
        // never compounds.
        _saveColliderSizeDelta = colliderImage.GetComponent<RectTransform>().sizeDelta;
    }

    private void Update()
    {
        colliderImage.gameObject.SetActive(HandleAcuuracyAndPrecisionUI.showColliders);
    }

    public void SetColliderXScale(float scale)
    {
        _currentXScale = scale;
        float newValue = _currentXScale * (_beingLookedAt ? lookedAtScaleFactor : 1.0f);
        colliderImage.GetComponent<RectTransform>().sizeDelta = new Vector2(_saveColliderSizeDelta.x * newValue, colliderImage.GetComponent<RectTransform>().sizeDelta.y);
        // Only the collider's X is changed here. The depth is fixed at 0.01, and Y is kept from
        // the other setter.
        boxCollider.size = new Vector3(_saveColliderSizeDelta.x * newValue, boxCollider.size.y, 0.01f);
    }

    public void SetColliderYScale(float scale)
    {
        _currentYScale = scale;

        float newValue = _currentYScale * (_beingLookedAt ? lookedAtScaleFactor : 1.0f);
        colliderImage.GetComponent<RectTransform>().sizeDelta = new Vector2(colliderImage.GetComponent<RectTransform>().sizeDelta.x, _saveColliderSizeDelta.y * newValue);
        boxCollider.size = new Vector3(boxCollider.size.x, _saveColliderSizeDelta.y * newValue, 0.01f);
    }

    public void OnFocusChanged(bool hasFocus)
    {
        _beingLookedAt = hasFocus;
        SetColliderXScale(_currentXScale);
        SetColliderYScale(_currentYScale);
    }
}
