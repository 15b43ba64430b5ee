using Tobii.XR;
using UnityEngine;
using UnityEngine.UI;

public class PlotLine : MonoBehaviour
{
    [SerializeField]
    private Image lineImage;
    Vector2[] points = new Vector2[2];
    Material lineMaterial;
    public RectTransform plotCanvasRectTransform;

    public void SetPoints(Vector2[] points)
    {
        Vector2 screenPos, lastScreenPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(plotCanvasRectTransform, points[1], Camera.main, out screenPos);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(plotCanvasRectTransform, points[0], Camera.main, out lastScreenPos);

        Vector2 diffScreenSpace = screenPos - lastScreenPos;
        float distScreenSpace = diffScreenSpace.magnitude;

        lineImage.rectTransform.sizeDelta = new Vector2(distScreenSpace, lineImage.rectTransform.sizeDelta.y);
        lineImage.rectTransform.pivot = new Vector2(0f, 0.5f);
        lineImage.rectTransform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(diffScreenSpace.y, diffScreenSpace.x) * Mathf.Rad2Deg);

        // the starting point is where we look neutral
        lineImage.material.color = Color.white;

        // color code the line according to the direction
        Material newMat = new Material(lineImage.material);
        newMat.color = points[0].x - points[1].x < 0 ? Color.red : Color.green;
        lineImage.material = lineMaterial = newMat;
    }

    void OnDestroy()
    {
        // the material made for this line goes with it
        Destroy(lineMaterial);
    }

    public void Increment(bool up)
    {
        // only used for decremeting for live update mode
        if(!up)
        {
            Destroy(this.gameObject);
        }
    }
}
