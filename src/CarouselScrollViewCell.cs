/*
 * One carousel cell. It shows an item's file name and texture, and it poses its animator from the
 * scroll position. When its gaze component is selected and it is not already the selected index,
 * it reports itself through the context callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class CarouselScrollViewCell : FancyScrollViewCell<ScrollCell, CarouselScrollContext>
{
    [SerializeField] Animator animator;
    [SerializeField] Text message;
    [SerializeField] RawImage image;

    [SerializeField]
    GazeAwareViewCell _gazeAwareViewCell;

    private static readonly int scrollTriggerHash = Animator.StringToHash("scroll");

    private float _currentPosition = 0;
    bool _contentSet;
    Vector2 _sizeDelta;

    public override void UpdateContent(ScrollCell itemData)
    {
        // The first sizeDelta is kept as the base box, so every later resize starts from the
        // original size and not from the previous texture's size.
        if (!_contentSet)
        {
            _sizeDelta = image.rectTransform.sizeDelta;
        }

        _contentSet = true;
        message.text = itemData.Message;
        image.texture = itemData.Texture;
        image.rectTransform.sizeDelta = ConfigurationManager.ResizeTexture(_sizeDelta,image.texture);
    }

    public override void UpdatePosition(float position)
    {
        _currentPosition = position;
        // Plays the scroll state at normalised time equal to position with speed 0, which freezes
        // the animation into a pose for that position.
        animator.Play(scrollTriggerHash, -1, position);
        animator.speed = 0;
    }

    void Update()
    {
        if (Context == null)
        {
            return;
        }

        // Skips the already selected cell so it does not keep re-triggering a scroll to itself.
        if (Context.SelectedIndex == DataIndex)
        {
            return;
        }

        if (_gazeAwareViewCell != null && _gazeAwareViewCell.IsSelected)
        {
            Context.OnCellSelected(this);
        }
    }

    /// <summary>
    /// Re-applies the last pose on enable, since the animator may not keep it while disabled.
    /// </summary>
    void OnEnable() => UpdatePosition(_currentPosition);
}
