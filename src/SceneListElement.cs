/*
 * List entry that hands itself to OnConfigurationOpen subscribers when asked.
 */
using System;
using UnityEngine;

public class SceneListElement : ListElement
{
    public Action<SceneListElement> OnConfigurationOpen;

    public void ConfigurationOpen()
    {
        OnConfigurationOpen?.Invoke(this);
    }
}
