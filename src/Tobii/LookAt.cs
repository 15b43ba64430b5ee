/*
 * Turns this object toward the gaze point, projected into the world at distance units from the
 * main camera. Update stores the target and LateUpdate rotates; an invalid sample keeps the
 * previous target.
 */
using UnityEngine;

namespace Tobii
{
    public class LookAt : MonoBehaviour
    {
        public StreamGazePoint streamGazePoint;

        public bool isEnabled = true;

        public float distance = 5f;

        private Vector3 targetWorldPos;

        void Update()
        {
            if (!isEnabled) { return; }

            var gp = streamGazePoint.Data;
            if (gp.IsValid)
            {
                Vector2 p = new Vector2(gp.Vector[0], gp.Vector[1]);
                targetWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(p.x, p.y, distance));
            }
        }

        void LateUpdate()
        {
            if (isEnabled)
            {
                transform.LookAt(targetWorldPos);
            }
        }
    }
}
