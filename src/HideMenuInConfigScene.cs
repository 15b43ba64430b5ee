/*
 * Hides this object's Canvas while the scene at a given running-order index is the config scene,
 * and shows it otherwise. Update applies this once for index 0 as soon as that entry exists.
 */
using UnityEngine;

public class HideMenuInConfigScene : MonoBehaviour
{
    public GazeAwareFrameworkMenuBtn gazeAwareFrameworkMenuBtn;
    private bool bDoneOnce;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Polled every frame until the first entry is non-null; the guard then stops further
        // calls.
        if (ConfigurationManager.Instance.LoadedConfig.SceneOrder[0] != null)
        {
            if (!bDoneOnce)
            {
                bDoneOnce = true;
                showHideMenu(0);
            }
        }
    }

    public void showHideMenu(int i)
    {
        if (gazeAwareFrameworkMenuBtn.toggleOpen)
            Invoke("CloseBigMenu", 1f);

        if (ConfigurationManager.Instance.LoadedConfig.SceneOrder[i] == "Config Scene")
        {
            GetComponent<Canvas>().enabled = false;
        }
        else
            GetComponent<Canvas>().enabled = true;
    }

    private void CloseBigMenu()
    {
    }
}
