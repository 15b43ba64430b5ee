/*
 * Applies a light or dark theme to configured objects. Each colour target is recoloured through
 * the first matching component, in the order input field text, TMP text, legacy Text, Image,
 * Renderer material. The hide and show lists are switched opposite ways. Override mode applies the
 * theme once and then ignores all later SetTheme calls. With forceLightTheme set, Start locks the
 * object into the light theme.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Color = UnityEngine.Color;
using Object = UnityEngine.Object;
using Renderer = UnityEngine.Renderer;

public class ChangeTheme : MonoBehaviour
{
    [SerializeField] private GameObject[] gameObjectsThatColor;
    [SerializeField] private GameObject[] gameObjectsToHide;
    [SerializeField] private GameObject[] gameObjectsToShow;

    [SerializeField] private Color lightColor = Color.black;
    [SerializeField] private Color darkColor = Color.white;

    [SerializeField] private bool forceLightTheme = false;
    private bool overrideTheme = false;
    /// <summary>
    /// Set after the first pass in override mode; together with overrideTheme it freezes the theme.
    /// </summary>
    private bool doneOverrideOnce = false;

    private void Start()
    {
        if (forceLightTheme)
        {
            SetOverrideTheme(true);
        }
    }

    public void SetTheme(bool light)
    {
        // Once an override has been applied, every later call changes nothing, including further
        // SetOverrideTheme calls.
        if (overrideTheme && doneOverrideOnce) return;

        foreach (GameObject go in gameObjectsThatColor)
        {
            // The input field is checked first so its text component takes the colour instead of
            // the field's own graphics.
            if (go.GetComponent<TMP_InputField>() != null)
            {
                go.GetComponent<TMP_InputField>().textComponent.color = light ? lightColor : darkColor;
            }
            else if (go.GetComponent<TMP_Text>() != null)
            {
                go.GetComponent<TMP_Text>().color = light ? lightColor : darkColor;
            }
            else if (go.GetComponent<Text>() != null)
            {
                go.GetComponent<Text>().color = light ? lightColor : darkColor;
            }
            else if (go.GetComponent<Image>() != null)
            {
                go.GetComponent<Image>().color = light ? lightColor : darkColor;
            }
            else if (go.GetComponent<Renderer>() != null)
            {
                go.GetComponent<Renderer>().material.color = light ? lightColor : darkColor;
            }
        }

        foreach (GameObject go in gameObjectsToHide)
        {
            // An object with an Image only has the Image toggled, so the object and its children
            // stay active.
            if (go.GetComponent<Image>())
            {
                go.GetComponent<Image>().enabled = !light;
            }
            else
            {
                go.SetActive(!light);
            }
        }

        foreach (GameObject go in gameObjectsToShow)
        {
            if (go.GetComponent<Image>())
            {
                go.GetComponent<Image>().enabled = light;
            }
            else
            {
                go.SetActive(light);
            }
        }

        if (overrideTheme)
        {
            doneOverrideOnce = true;
        }
    }

    public void SetOverrideTheme(bool light)
    {
        overrideTheme = true;
        SetTheme(light);
    }
}
