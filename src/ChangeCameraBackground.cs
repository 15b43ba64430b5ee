/*
 * Sets the attached camera's background colour for the light or dark theme. Start caches the
 * camera and applies the stored theme. ChangeBackgroundColor can be called again on a theme
 * switch, but it relies on the camera cached in Start.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ChangeCameraBackground : MonoBehaviour
{
    private Camera cam;
    public Color lightThemeCameraBGColor = Color.white;
    public Color darkThemeCameraBGColor = Color.black;

    // Start is called before the first frame update
    private void Start()
    {
        cam = GetComponent<Camera>();
        ChangeBackgroundColor(Singleton<ConfigurationManager>.Instance.LoadedConfig.ConfigConfiguration.UseLightTheme);
    }

    public void ChangeBackgroundColor(bool isLight)
    {
        cam.backgroundColor = isLight ? lightThemeCameraBGColor : darkThemeCameraBGColor;
    }
}
