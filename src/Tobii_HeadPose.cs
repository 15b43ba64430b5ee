using UnityEngine;

/// <summary>
/// The head pose from the tracker: position in mm and rotation in radians.
/// </summary>
public struct Tobii_HeadPose
{
    public long Timestamp;
    public bool IsValid;
    public Vector3 Position;
    public Vector3 Rotation;
}
