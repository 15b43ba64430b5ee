/*
 * Recolours the toolbar's own Image with the light or dark colour, then walks every descendant and
 * calls SetTheme on each ChangeTheme component it finds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChangeThemeToolBar : MonoBehaviour
{
    [SerializeField]
    private Color lightColor;
    [SerializeField]
    private Color darkColor;

    // This method changes the theme based on the bool "light"
    public void ChangeTheme(bool light)
    {
        // Get Image component and change its color
        GetComponent<Image>().color = light ? lightColor : darkColor;

        // Create a collection to hold all children
        List<GameObject> allChildren = new List<GameObject>();

        // Recursive call to find all children and store in allChildren
        FindChildrenRecursively(transform, allChildren);

        // Loop through all children to find the ChangeTheme component and call SetTheme
        foreach (GameObject child in allChildren)
        {
            var changeThemeComponent = child.GetComponent<ChangeTheme>();
            if (changeThemeComponent != null)
            {
                changeThemeComponent.SetTheme(light);
            }
        }
    }

    // Recursive function to find all child GameObjects
    private void FindChildrenRecursively(Transform parent, List<GameObject> resultList)
    {
        // Enumerating a Transform yields its direct children, inactive ones included; recursion
        // adds each subtree depth-first right after its parent, so the whole hierarchy below the
        // toolbar is reached.
        foreach (Transform child in parent)
        {
            resultList.Add(child.gameObject);
            // Recursive call for each child
            FindChildrenRecursively(child, resultList);
        }
    }
}
