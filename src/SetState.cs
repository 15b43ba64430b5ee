/*
 * Toggles one image from an integer state: set hides imageInactive first, then shows it again only
 * when state is 1, so any other value leaves it hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetState : MonoBehaviour
{
    public GameObject imageInactive;
    public GameObject imageEmpty;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void set(int state)
    {
        imageInactive.SetActive(false);
        if (state == 1)
        {
            imageInactive.SetActive(true);
        }
    }
}
