using UnityEngine;

/// <summary>
/// One per scene: applies the light or dark theme to the scene's theme components, every
/// component of the scene that has an OnThemeChange(bool) method.
/// </summary>
public class SceneThemeChangeHandler : MonoBehaviour
{
    public void ChangeTheme(bool light)
    {
        foreach (GameObject root in gameObject.scene.GetRootGameObjects())
        {
            root.BroadcastMessage("OnThemeChange", light, SendMessageOptions.DontRequireReceiver);
        }
    }
}
