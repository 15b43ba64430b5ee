/*
 * Puts a given string into a UI Text component.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetText : MonoBehaviour
{
    public Text text;

    public void setText(string s)
    {
        text.text = s;
    }
}
