/*
 * Shows an error screen. It instantiates the GeneralErrorCanvas prefab from Resources and writes
 * the description and resolution into its two named Text children. If the prefab is missing, this
 * is only logged.
 */
using UnityEngine;
using UnityEngine.UI;

public class GeneralErrorHandler : Singleton<GeneralErrorHandler>
{
    public void Error(string description, string resolution)
    {
        GameObject toInstantiate = Resources.Load<GameObject>("GeneralErrorCanvas");
        if (toInstantiate != null)
        {
            GameObject toInstantiateObj = Instantiate(toInstantiate);
            
            GameObject descriptionObj = FindChildRecursive(toInstantiateObj, "Text_ErrorDescription");
            descriptionObj.GetComponent<Text>().text = description;

            GameObject resolutionObj = FindChildRecursive(toInstantiateObj, "Text_ErrorResolution");
            resolutionObj.GetComponent<Text>().text = resolution;
        }
        else
        {
            Debug.Log("Prefab not found: GeneralErrorCanvas");
        }
    }

    /// <summary>
    /// Depth-first search that checks the node itself before its children. It returns the first
    /// object whose name matches, or null when none does.
    /// </summary>
    GameObject FindChildRecursive(GameObject parent, string name)
    {
        if (parent.name == name)
            return parent;

        foreach (Transform child in parent.transform)
        {
            GameObject found = FindChildRecursive(child.gameObject, name);
            if (found != null)
                return found;
        }

        return null;
    }

    public void OnQuitButton()
    {
        Application.Quit();
    }
}
