/*
 * Inspector-serializable scene reference that converts implicitly to its stored scene name
 * wherever a string is expected.
 */
using UnityEngine;

[System.Serializable]
public class SceneField
{
    [SerializeField] private Object _sceneAsset;

    [SerializeField] private string _sceneName = "";

    // makes it work with the existing Unity methods (LoadLevel/LoadScene)
    public string SceneName => _sceneName;

    // makes it work with the existing Unity methods (LoadLevel/LoadScene)
    public static implicit operator string(SceneField sceneField)
    {
        return sceneField.SceneName;
    }
}
