/*
 * Fills a warning popup's title and description and makes the cursor visible. Closing the popup
 * destroys it. A popup whose title is exactly "Error!" also loads the Quit scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class DefaultWarningPopupHandler : MonoBehaviour
{
    [SerializeField] private TMP_Text _title;
    [SerializeField] private TMP_Text _description;

    public void SetText(string title, string description)
    {
        Cursor.visible = true;
        _description.text = description;
        _title.text = title;
    }

    public void ClosePopup()
    {
        Destroy(gameObject);

        // Destroy takes effect at the end of the frame, so the title is still readable here.
        if (_title.text == "Error!")
        {
            SceneManager.LoadScene("Quit");
        }
    }
}
