/*
 * Holds this object at its starting world rotation while its parent, taken as the neck, follows
 * half of the turn its grandparent, taken as the head, has made since Start; Start throws unless
 * both ancestors exist.
 */
using UnityEngine;


public class KeepShouldersLevel : MonoBehaviour
{
    private Vector3 saveShoulderRotation;
    private Vector3 saveNeckRotation;
    private Vector3 saveHeadRotation;

    private Transform parentNeckTransform;
    private Transform parentParentHeadTransform;
    void Start()
    {
        saveShoulderRotation = this.transform.eulerAngles;
        parentNeckTransform = this.transform.parent;
        saveNeckRotation = parentNeckTransform.eulerAngles;
        parentParentHeadTransform = parentNeckTransform.parent;
        saveHeadRotation = parentParentHeadTransform.eulerAngles;
    }

    // Update is called once per frame
    void Update()
    {
        Quaternion parentParentHeadRotation = parentParentHeadTransform.rotation;
        // If the head has turned 40 degrees from its start orientation, the slerp at 0.5 yields 20
        // degrees, which is applied on top of the neck's saved start rotation.
        Quaternion relativeRotation = Quaternion.Inverse(Quaternion.Euler(saveHeadRotation)) * parentParentHeadRotation;
        Quaternion partialRotation = Quaternion.Slerp(Quaternion.identity, relativeRotation, 0.5f);
        Quaternion newRotation = Quaternion.Euler(saveNeckRotation) * partialRotation;
        parentNeckTransform.rotation = newRotation;
        transform.eulerAngles = new Vector3(saveShoulderRotation.x, saveShoulderRotation.y, saveShoulderRotation.z);

    }
}
