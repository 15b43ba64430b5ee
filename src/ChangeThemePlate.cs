/*
 * Requires a PlateHandler on the same GameObject and caches it at start; ChangeTheme takes a light
 * flag as this plate's theme entry point.
 */
using UnityEngine;

[RequireComponent(typeof(PlateHandler))]
public class ChangeThemePlate : MonoBehaviour
{

    private PlateHandler plateHandler;

    // Start is called before the first frame update
    void Start()
    {
        // Get the PlateHandler component attached to this GameObject
        plateHandler = GetComponent<PlateHandler>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ChangeTheme(bool light)
    {
        foreach (ChangeTheme changeTheme in GetComponentsInChildren<ChangeTheme>(true))
        {
            changeTheme.SetTheme(light);
        }
    }
}
