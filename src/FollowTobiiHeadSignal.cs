/*
 * Carries two public flags for other components to read and has no behaviour of its own.
 */
using UnityEngine;

public class FollowTobiiHeadSignal : MonoBehaviour
{
    public bool followTobiiHead = true;
    public bool followTobiiHeadRotation = false;
}
