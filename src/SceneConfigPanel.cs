/*
 * Panel tied to one scene; Open only activates its GameObject.
 */
using UnityEngine;

public class SceneConfigPanel : MonoBehaviour
{
    [Tooltip("Set as Configuration Panel for selected Scene.")]
    public SceneField Scene;

    public void Open()
    {
        gameObject.SetActive(true);
    }
}
