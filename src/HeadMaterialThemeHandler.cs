/*
 * Switches this object's renderer material between a light and a dark version. It follows the
 * configured theme at start and each later OnThemeChange call.
 */
using UnityEngine;

public class HeadMaterialThemeHandler : MonoBehaviour
{
	public Material lightMaterial;
	public Material darkMaterial;

	private void Start()
	{
		OnThemeChange(Singleton<ConfigurationManager>.Instance.LoadedConfig.ConfigConfiguration.UseLightTheme);
	}
	public void OnThemeChange(bool light)
	{
		this.GetComponent<Renderer>().material = light ? lightMaterial : darkMaterial;
	}
}
