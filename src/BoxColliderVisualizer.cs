/*
 * Each frame, destroys every object tagged VisualizationBox. When active, it then spawns a
 * semi-transparent cube for each enabled BoxCollider in every loaded scene, parented to the
 * collider and placed at its center and size so the cube matches the collider's local bounds.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BoxColliderVisualizer : MonoBehaviour
{
    public Material boxMaterial;
    public bool active;
    // Update is called once per frame
    void Update ()
    {
        ClearVisualization ();
        if (!active)
            return;
        for (var i = 0; i < SceneManager.sceneCount; i++)
        {
            var collider = SceneManager.GetSceneAt (i)
                .GetRootGameObjects ()
                .SelectMany (go => go.GetComponentsInChildren<BoxCollider> ())
                .ToArray ();
            if (boxMaterial == null)
            {
                // The material is created once, white at 20% alpha, and reused by every cube
                // afterwards.
                boxMaterial = new Material (Shader.Find ("Transparent/Diffuse"));
                boxMaterial.color = new Color (1f, 1f, 1f, 0.2f);
            }

            foreach (var collide in collider)
            {
                if (!collide.enabled) continue;
                var center = collide.center;
                var size = collide.size;
                var obj = GameObject.CreatePrimitive (PrimitiveType.Cube);
                // Local position, scale and identity rotation under the collider's transform
                // reproduce the collider's box in its own space.
                obj.transform.parent = collide.transform;
                obj.transform.localPosition = center;
                obj.transform.localScale = size;
                obj.transform.localRotation = Quaternion.identity;
                obj.tag = "VisualizationBox";
                // The cube's own collider is disabled at once, because Destroy only removes it
                // later in the frame.
                obj.GetComponent<BoxCollider> ().enabled = false;
                obj.GetComponent<MeshRenderer> ().material = boxMaterial;
                Destroy (obj.GetComponent<BoxCollider> ());
            }
        }
    }

    void ClearVisualization ()
    {
        //Clear old meshes
        foreach (var go in GameObject.FindGameObjectsWithTag ("VisualizationBox"))
        {
            Destroy (go);
        }
    }
}
