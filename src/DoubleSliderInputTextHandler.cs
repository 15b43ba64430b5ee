/*
 * Drives a two-handle range control made of two sliders and two text fields. It keeps each slider
 * and its field in step and reports the pair as a Vector2 through OnValueChanged. The sliders hold
 * the root value, value^(1/exponent), while the fields and events show value^exponent. With
 * exponent 2, a slider at 3 reads 9, and a maximum of 20 becomes a slider maximum of about 4.47.
 * Field edits are parsed and written to a slider, which then runs the same handler as a drag. When
 * locked, moving either slider drags the other so the gap stored in difference stays the same.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;

public class DoubleSliderInputTextHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Bounds in displayed units; Awake turns them into slider units by taking the exponent-th
    /// root.
    /// </summary>
    [SerializeField] private float minValue = 0f;
    [SerializeField] private float maxValue = 20f;

    /// <summary>
    /// Number of decimal digits kept when a value is written into a text field.
    /// </summary>
    [SerializeField] private int decimalPlace = 2;

    [SerializeField] private int exponent = 1;

    [SerializeField] private bool editable = false;


    [SerializeField] private bool locked = false;

    [SerializeField] private Slider slider1;
    [SerializeField] private Slider slider2;
    [SerializeField] private TMP_InputField inputField1;
    [SerializeField] private TMP_InputField inputField2;
    
    [SerializeField] private Toggle toggleLock;
    /// <summary>
    /// Gap of slider2 minus slider1 in slider units. OnLockClicked and Set refresh it, and it is
    /// applied only while locked.
    /// </summary>
    private float difference;

    public UnityEvent<Vector2> OnValueChanged;
    public UnityEvent<bool> OnDragStateChanged;

    private void Awake()
    {
        SetEnabled(editable);
        toggleLock.SetIsOnWithoutNotify(locked);

        // The cast makes this a float division; the integer 1/exponent would be 0 for any exponent
        // above 1.
        float exponentisedMax = Mathf.Pow(maxValue, 1 / (float)exponent);
        slider1.maxValue = exponentisedMax;
        slider2.maxValue = exponentisedMax;

        float exponentisedMin = Mathf.Pow(minValue, 1 / (float)exponent);
        slider1.minValue = exponentisedMin;
        slider2.minValue = exponentisedMin;

        inputField1.text = ((float)Math.Round((double)slider1.value, decimalPlace)).ToString();
        inputField2.text = ((float)Math.Round((double)slider2.value, decimalPlace)).ToString();

        inputField1.onEndEdit.AddListener(OnInputField1ContentEndEdit);
        slider1.onValueChanged.AddListener(OnSlider1ValueChanged);
        inputField2.onEndEdit.AddListener(OnInputField2ContentEndEdit);
        slider2.onValueChanged.AddListener(OnSlider2ValueChanged);
    }

    public void OnSlider1ValueChanged(float value)
    {
        // While locked, the other slider is moved without notify, so its own handler does not run
        // and push this slider back again.
        float exponentisedValue = Mathf.Pow(value, exponent);
        if (locked)
        {
            slider2.SetValueWithoutNotify(value + difference);
            inputField2.text = ((float)Math.Round((double)Mathf.Pow(value + difference, exponent), decimalPlace)).ToString();
        }
        // Skipped while the field has focus, so the text is not overwritten while the user is
        // typing in it.
        if (!inputField1.isFocused)
        {
            inputField1.text = ((float)Math.Round((double)exponentisedValue, decimalPlace)).ToString();
        }
        Vector2 val = new Vector2();
        val.x = exponentisedValue;
        val.y = Mathf.Pow(slider2.value, exponent);
        OnValueChanged.Invoke(val);
    }

    public void OnSlider2ValueChanged(float value)
    {
        float exponentisedValue = Mathf.Pow(value, exponent);
        if (locked)
        {
            slider1.SetValueWithoutNotify(value - difference);
            inputField1.text = ((float)Math.Round((double)Mathf.Pow(value - difference, exponent), decimalPlace)).ToString();
        }
        if (!inputField2.isFocused)
        {
            inputField2.text = ((float)Math.Round((double)exponentisedValue, decimalPlace)).ToString();
        }
        Vector2 val = new Vector2();
        val.x = Mathf.Pow(slider1.value, exponent);
        val.y = exponentisedValue;
        OnValueChanged.Invoke(val);
    }

    public void OnInputField1ContentEndEdit(string exponentisedValueStr)
    {
        if (locked)
        {
            inputField2.text = exponentisedValueStr;
        }
        // Text that fails to parse leaves the slider unchanged. Otherwise the root is written with
        // notify, so OnSlider1ValueChanged updates the field, moves any locked partner and raises
        // the event.
        if (float.TryParse(exponentisedValueStr, out var value)) slider1.value = Mathf.Pow(value, 1f / exponent);
    }

    public void OnInputField2ContentEndEdit(string exponentisedValueStr)
    {
        if (locked)
        {
            inputField1.text = exponentisedValueStr;
        }
        if (float.TryParse(exponentisedValueStr, out var value)) slider2.value = Mathf.Pow(value, 1f / exponent);
    }

    public void OnLockClicked()
    {
        // The gap is captured in slider units before the lock toggles, so locking freezes the
        // current spacing.
        difference = slider2.value - slider1.value;
        locked = !locked;
    }

    public void OnInitializePotentialDrag(BaseEventData eventData) { }

    public void OnEndDrag(BaseEventData eventData) { }

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnDragStateChanged.Invoke(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OnDragStateChanged.Invoke(false);
    }

    public void Set(Vector2 value)
    {
        // Unlocking for the duration stops slider1's write from dragging slider2 by the old gap.
        // Each write still fires its slider handler, and difference is then rebuilt from the new
        // pair.
        bool isLocked = locked;
        locked = false;
        slider1.value = Mathf.Pow(value.x, 1f / exponent);
        slider2.value = Mathf.Pow(value.y, 1f / exponent);
        difference = slider2.value - slider1.value;
        locked = isLocked;
    }

    public void SetMax(Vector2 value)
    {
        bool isLocked = locked;
        locked = false;
        slider1.maxValue = Mathf.Pow(value.x, 1f / exponent);
        slider2.maxValue = Mathf.Pow(value.y, 1f / exponent);
        locked = isLocked;
    }

    /// <summary>
    /// Also disables the Toggle component itself, not only its interactable flag.
    /// </summary>
    public void SetEnabled(bool state)
    {
        slider1.interactable = state;
        slider2.interactable = state;
        inputField1.interactable = state;
        inputField2.interactable = state;
        toggleLock.interactable = state;
        toggleLock.enabled = state;
    }
}
