/*
 * Quits the application as soon as this object starts. In the editor, Application.Quit has no
 * effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JustQuit : MonoBehaviour
{
    // Start is called before the first frame update
    IEnumerator Start()
    {
        Application.Quit();
        yield return null;   
    }
}
