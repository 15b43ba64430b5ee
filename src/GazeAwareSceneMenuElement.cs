/*
 * A scene tile that grows 10% in x and y and becomes fully opaque while gazed at. On Space it
 * loads the scene whose name is its child Text label. When focus leaves, it eases back to the
 * scale and alpha captured in Start.
 */
using UnityEngine;
using Tobii.G2OM;
using UnityEngine.UI;

public class GazeAwareSceneMenuElement : MonoBehaviour, IGazeFocusable
{
    private bool _hasFocus;
    public Image frame;

    private Vector3 savedScale;
    private Vector3 targetScale;
    private Vector3 scaleRef;

    private float lookedAtScale = 1.1f;
    private float lookedAtAnimationDuration = 0.1f;

    private float savedAlpha;
    public float targetAlpha = 1.0f;
    private float alphaRef;

    CanvasGroup canvasGroup;

    // Start is called before the first frame update
    void Start()
    {
        savedScale = transform.localScale;
        canvasGroup = GetComponent<CanvasGroup>();
        savedAlpha = canvasGroup.alpha;

        // Until the first focus change, the alpha rests at the saved alpha.
        targetAlpha = savedAlpha;
        targetScale = savedScale;
    }

    // Update is called once per frame
    void Update()
    {
        if (_hasFocus && Input.GetKeyDown(KeyCode.Space))
        {
            // The label must match a scene name exactly; the first Text found among the children
            // is used.
            SceneHandler.Instance.ChangeSceneByName(GetComponentInChildren<Text>().text);
        }

        transform.localScale = Vector3.SmoothDamp(transform.localScale, targetScale, ref scaleRef, lookedAtAnimationDuration);
        canvasGroup.alpha = Mathf.SmoothDamp(canvasGroup.alpha, targetAlpha, ref alphaRef, lookedAtAnimationDuration);
    }

    public void GazeFocusChanged(bool hasFocus)
    {
        _hasFocus = hasFocus;

        if(_hasFocus)
        {
            Vector3 temp = savedScale * lookedAtScale;
            targetScale = new Vector3(temp.x, temp.y, savedScale.z);

            targetAlpha = 1;
        }
        else
        {
            targetScale = savedScale;

            targetAlpha = savedAlpha;
        }
    }
}
