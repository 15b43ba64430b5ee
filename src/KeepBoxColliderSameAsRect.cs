/*
 * Each frame, matches a BoxCollider's x size to the RectTransform's width, keeping the other axes.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(RectTransform))]
public class KeepBoxColliderSameAsRect : MonoBehaviour
{
    enum Type { Left, Right };

    [SerializeField]  Type type;
    RectTransform _rect;
    BoxCollider _boxCollider;
    // Start is called before the first frame update
    void Start()
    {
       
        _rect = GetComponent<RectTransform>();
        _boxCollider = GetComponent<BoxCollider>();
    }

    // Update is called once per frame
    void Update()
    {
        // The centre sits half a width toward +x for Left or -x for Right, so the box spans from
        // the origin to one side. For example, width 4 gives centre 2 or -2.
        _boxCollider.center = new Vector3(_rect.rect.width / 2.0f*(type==Type.Right?-1:1), _boxCollider.center.y, _boxCollider.center.z);
        _boxCollider.size = new Vector3(_rect.rect.width, _boxCollider.size.y, _boxCollider.size.z);
    }
}
