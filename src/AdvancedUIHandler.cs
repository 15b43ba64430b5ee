/*
 * Switches between a basic and an advanced layout. Toggling shows or hides the advanced objects
 * and moves the ruler, while Update eases the grid's horizontal cell spacing toward the spacing
 * for the current mode.
 */
using UnityEngine.UI;
using UnityEngine;

public class AdvancedUIHandler : MonoBehaviour
{
    [SerializeField]
    GameObject[] advancedUIGameObjects;
    [SerializeField]
    GridLayoutGroup gridLayoutGroup;
    [SerializeField]
    float advancedCellSpacing;
    [SerializeField]
    float basicCellSpacing = 50f;
    [SerializeField]
    Transform rulerTransform;
    private float refCellSpacing;
    private float smoothing = 0.1f;
    /// <summary>
    /// Defaults to false, so Start applies the basic layout.
    /// </summary>
    private bool bAdvanced;

    // Start is called before the first frame update
    void Start()
    {
        // Set the initial state of the advanced UI
        OnToggleAdvanced(bAdvanced);
    }

    /// <summary>
    /// Toggles the advanced UI state.
    /// </summary>
    /// <param name="state">The state of the advanced UI.</param>
    public void OnToggleAdvanced(bool state)
    {
        bAdvanced = state;
        // Set each advanced UI GameObject to the given state
        foreach (GameObject g in advancedUIGameObjects)
        {
            g.SetActive(state);
        }
        // Set the local position of the ruler transform based on the state of the advanced UI
        rulerTransform.localPosition = new Vector3(state ? 0 : 1000, rulerTransform.localPosition.y, rulerTransform.localPosition.z);
    }

    // Update is called once per frame
    void Update()
    {
        // Calculate the target cell spacing based on the state of the advanced UI
        float targetCellSpacing = bAdvanced ? advancedCellSpacing : basicCellSpacing;
        // Update the spacing of the grid layout group to smoothly transition to the target cell spacing
        gridLayoutGroup.spacing = new Vector2(Mathf.SmoothDamp(gridLayoutGroup.spacing.x, targetCellSpacing, ref refCellSpacing, smoothing), gridLayoutGroup.spacing.y);
    }
}
