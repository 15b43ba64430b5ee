/*
 * Spawns one prefab marker on a canvas for each added gaze point and removes markers by list
 * position. AddHeat(true) converts the point's screen position into the canvas rectangle's local
 * space and places a new child there. AddHeat(false) destroys the marker at the given index.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestMap : Map
{
    [SerializeField] private GameObject spawnObjectPrefab;
    public RectTransform plotCirclesCanvasRectTransform;

    /// <summary>
    /// Holds markers in spawn order. RemoveAt shifts later ones down, so after removing index 0 the
    /// marker named SpawnObject1 sits at index 0.
    /// </summary>
    private List<GameObject> objectList = new List<GameObject>();

    public override void AddHeat(bool bAdd, Tobii_GazePoint gp, int index)
    {
        if (bAdd)
        {
            Vector2 localpoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(plotCirclesCanvasRectTransform, gp.ScreenPoint, Camera.main, out localpoint);
            GameObject spawnedObject = Instantiate(spawnObjectPrefab, Vector3.zero, Quaternion.identity, plotCirclesCanvasRectTransform.transform);
            spawnedObject.name = "SpawnObject" + index.ToString();
            spawnedObject.GetComponent<RectTransform>().localPosition = localpoint;
            objectList.Add(spawnedObject);
        }
        else
        {
            // A removal index at or past the end is ignored.
            if (index >= objectList.Count)
            {
                return;
            }
            Destroy(objectList[index]);
            objectList.RemoveAt(index);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
