/*
 * Keyboard banking. While A, D, W or S is held, this object slides one way by bankingPosition and
 * the ship transform slides the opposite way. The ship also tilts by bankingRotation. Targets are
 * rebuilt from the saved start positions every frame. Position and rotation then ease over
 * bankingSpeed seconds, so releasing the keys drifts everything back to the start and zero
 * rotation.
 */
using UnityEngine;

public class ShipSteeringHandler : MonoBehaviour
{
    public Transform ship;
    public float bankingSpeed = 0.5f;
    public Vector3 bankingRotation;
    public Vector3 bankingPosition;

    Vector3 refRot, refPos;

    Vector3 _targetPosition;
    Vector3 _saveOriginalPosition;

    Vector3 refSRot, refSPos;
    Vector3 _targetSPosition, _targetSRotation;
    Vector3 _euler, _saveSOriginalPosition;
    // Start is called before the first frame update
    void Start()
    {
        // Start positions are captured once. Any later offset is eased back to these.
        _targetPosition = _saveOriginalPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);

        _targetSPosition = _saveSOriginalPosition = new Vector3(ship.localPosition.x, ship.localPosition.y, ship.localPosition.z);
        _euler = new Vector3();
    }

    // Update is called once per frame
    void Update()
    {
        // Resetting the targets each frame means a key affects only the frames it is held.
        _targetPosition = _saveOriginalPosition;
        _targetSPosition = _saveSOriginalPosition;
        _targetSRotation = Vector3.zero;

        if (Input.GetKey(KeyCode.A))
        {
            
            _targetPosition.x = _saveOriginalPosition.x + bankingPosition.x;
            _targetSPosition.x = _saveSOriginalPosition.x - bankingPosition.x;
            // A yaws and rolls the ship by +bankingRotation y and z, and D by the negated values.
            _targetSRotation.y = bankingRotation.y;
            _targetSRotation.z = bankingRotation.z;
        }

        // D is checked after A and overwrites the same axes, so holding both acts like D.
        // Likewise, S wins over W.
        if (Input.GetKey(KeyCode.D))
        {

            _targetPosition.x = _saveOriginalPosition.x - bankingPosition.x;
            _targetSPosition.x = _saveSOriginalPosition.x + bankingPosition.x;
            _targetSRotation.y = -bankingRotation.y;
            _targetSRotation.z = -bankingRotation.z;            
        }

        if (Input.GetKey(KeyCode.W))
        {
            _targetPosition.y = _saveOriginalPosition.y + bankingPosition.y;
            _targetSPosition.y = _saveSOriginalPosition.y - bankingPosition.y;
            _targetSRotation.x = bankingRotation.x;
        }

        if (Input.GetKey(KeyCode.S))
        {

            _targetPosition.y = _saveOriginalPosition.y - bankingPosition.y;
            _targetSPosition.y = _saveSOriginalPosition.y + bankingPosition.y;
            _targetSRotation.x = -bankingRotation.x;
        }

      
        transform.localPosition = Vector3.SmoothDamp(transform.localPosition, _targetPosition, ref refPos, bankingSpeed);
        ship.localPosition = Vector3.SmoothDamp(ship.localPosition, _targetSPosition, ref refSPos, bankingSpeed);
        // Angles are smoothed in a separate vector rather than read back from localEulerAngles.
        // Unity reports those wrapped to 0–360, so -10° would come back as 350°.
        _euler = Vector3.SmoothDamp(_euler, _targetSRotation, ref refSRot, bankingSpeed);
        ship.localEulerAngles = _euler;
    }
}
