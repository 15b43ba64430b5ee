/*
 * Drives the first blend shape of the skinned mesh from how fast the object is turning, mapping
 * its angular speed through a curve every frame.
 */
using UnityEngine;

[RequireComponent(typeof(SkinnedMeshRenderer))]
public class MorphWithRotationSpeed : MonoBehaviour
{
    [SerializeField]
    private AnimationCurve animationCurve;

    SkinnedMeshRenderer skinnedMeshRenderer;
    Quaternion previousRotation = Quaternion.identity;
    private float rotationSpeed;

    [SerializeField]
    private float maxSpeed = 2000f;

    // Start is called before the first frame update
    void Start()
    {
        skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        Quaternion deltaRotation = transform.rotation * Quaternion.Inverse(previousRotation);
        previousRotation = transform.rotation;

        float angle;

        deltaRotation.ToAngleAxis(out angle, out Vector3 axis);
        // q and -q are the same rotation: an angle past 180 is the short turn the other way.
        if (angle > 180f) angle = 360f - angle;

        // This gives degrees per second: turning 10 degrees in a 1/60 s frame gives 600, which is
        // 0.3 of the default maxSpeed before the curve and the x100 weight are applied.
        rotationSpeed = angle / Time.deltaTime;

        skinnedMeshRenderer.SetBlendShapeWeight(0, 100 * animationCurve.Evaluate(rotationSpeed/maxSpeed));
    }
}
