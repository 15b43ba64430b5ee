/*
 * Lays out one dot per scene, in the configured running order, on a square grid of 2, 3 or 4 per
 * side. Each dot is labelled with its scene name and textured from a Resources image of that name.
 * A marker dot glides to the cell of the current scene. DrawDotGrid rebuilds everything from the
 * loaded configuration and must run before setActiveDot, which only moves the marker's target;
 * Update eases the marker toward it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HandleDotGrid : MonoBehaviour
{
    public GameObject dotPrefab;
    GameObject[] dots;

    public GameObject activeDotImagePrefab;
    GameObject activeDotImage;

    private int maxSceneCnt = 16;
    public float maxWidth = 50;
    public float frameScaleFactor = 1;   
    public float cellScaleFactor  = 1;
    public float cellScale = 1;

    private float xCentered;
    private float yCentered;
    private float localDotSpacing;

    public Vector2 dotsOffset;

    private Vector3 activeDotTargetPosition;
    private Vector3 dotPosRef;

    private int currentSceneNo;

    float gridShift;
    float gridSide;
    float gridWidth;

    // Start is called before the first frame update
    void Start()
    {
        DrawDotGrid();             
    }

    private void Update()
    {
        if (activeDotImage)
            activeDotImage.transform.localPosition = Vector3.SmoothDamp(activeDotImage.transform.localPosition, activeDotTargetPosition, ref dotPosRef, 0.1f);
    }

    public void DrawDotGrid()
    {

        /*-----get the actual number of scenes being played-----*/
        var sceneCount = ConfigurationManager.Instance.LoadedConfig.SceneOrder.Count;

        /* ---- draw the grid ---- */
        if (dots != null)
        {
            // Redrawing destroys the previous dots and marker first, so repeated calls don't stack
            // copies.
            for (int i = 0; i < dots.Length; i++)
            {
                Destroy(dots[i]);
            }

            if (activeDotImage)
                Destroy(activeDotImage);
        }

        //Calculate the size of the grid
        gridSide = sceneCount > 9 ? 4 : (sceneCount > 4 ? 3 : 2); //the side size is the side of the screen not the grid

        // The side is 4 above nine scenes, 3 for five to nine, and 2 otherwise. Example: maxWidth
        // 50, side 4 and factor 1 give a width of 50 - 12.5 = 37.5 with 12.5 between dots.
        gridWidth = maxWidth - maxWidth / gridSide * frameScaleFactor;
        localDotSpacing = gridWidth / (gridSide - 1);

        //gridShift is for 4x4 or 2x2 with less then maximum number of dots in them
        gridShift = 0;
        // Grids with unused rows are lowered. For example, side 3 with at most six scenes fills
        // two rows and shifts down by gridWidth/4, half the dot spacing.
        if (gridSide == 4 && sceneCount <= 12)
        {
            gridShift = gridWidth / 6;
        }
        if (gridSide == 3 && sceneCount <= 6)
        {
            gridShift = gridWidth / 4;
        }
        if (gridSide == 2 && sceneCount <= 2)
        {
            gridShift = gridWidth / 2;
        }

        //now create the dots
        int dotNumber = 0;
        // Sized for 16 cells, the largest grid; scenes past the 16th get no dot.
        dots = new GameObject[maxSceneCnt];

        for (int row = 0; row < gridSide; row++)
        {
            for (int col = 0; col < gridSide; col++)
            {
                if (dotNumber < ConfigurationManager.Instance.LoadedConfig.SceneOrder.Count)
                {
                    dots[dotNumber] = Instantiate(dotPrefab, transform);

                    // Cells are numbered row by row from the top-left, with x growing to the right
                    // and y falling by one spacing per row.
                    xCentered = col * localDotSpacing - gridWidth / 2;
                    yCentered = -row * localDotSpacing + gridWidth / 2;

                    //init the position
                    dots[dotNumber].transform.localPosition = new Vector3(xCentered - dotsOffset.x, yCentered - dotsOffset.y - gridShift, 0);

                    //set the size correctly - this cannot be based on the cell scale since it will not look good using a 4x4 grid on a 4x4 screen
                    dots[dotNumber].transform.localScale = cellScale * (dots[dotNumber].transform.localScale * 4 / gridSide  * cellScaleFactor);

                    if (dots[dotNumber].GetComponentInChildren<Text>())
                        dots[dotNumber].GetComponentInChildren<Text>().text = ConfigurationManager.Instance.LoadedConfig.SceneOrder[dotNumber];

                    // Loads the texture by scene name; the result is null if no Texture2D of that
                    // name exists.
                    if (dots[dotNumber].GetComponentInChildren<RawImage>())
                        dots[dotNumber].GetComponentInChildren<RawImage>().texture = Resources.Load(ConfigurationManager.Instance.LoadedConfig.SceneOrder[dotNumber]) as Texture2D;
                }

                dotNumber++;
            }
        }

        //create the green active dot
        activeDotTargetPosition = new Vector3(-gridWidth / 2 - dotsOffset.x,
                gridWidth / 2 - dotsOffset.y - gridShift, 0);
        // The marker starts on the first cell.
        activeDotImage = Instantiate(activeDotImagePrefab, transform);
        // Like the dots, scaled by 4/side: double the prefab size on a 2-wide grid, unchanged on a
        // 4-wide one.
        activeDotImage.transform.localScale = cellScale * (activeDotImage.transform.localScale * 4 / gridSide * cellScaleFactor);
        activeDotImage.transform.localPosition = activeDotTargetPosition;
    }

    public void setActiveDot(int i)
    {
        currentSceneNo = i;

        int sceneNo = 0;

        for (int row = 0; row < gridSide; row++)
        {
            for (int col = 0; col < gridSide; col++)
            {
                // Walks the same row-major numbering as DrawDotGrid; an index past the grid leaves
                // the target unchanged.
                if (sceneNo++ == i)
                {
                    xCentered = col * localDotSpacing - gridWidth / 2;
                    yCentered = -row * localDotSpacing + gridWidth / 2;

                    activeDotTargetPosition = new Vector3(xCentered - dotsOffset.x, yCentered - dotsOffset.y - gridShift, 0);
                }
            }
        }
    }
}
