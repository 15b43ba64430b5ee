/*
 * Each frame casts a ray from the main camera through the gaze point, up to 100 units, and tells
 * IGazeFocusable objects when gaze lands on or leaves them. Only the last focused object is
 * remembered, so at most one holds focus at a time.
 */
using UnityEngine;

namespace Tobii
{
    public class G2OHandling : MonoBehaviour
    {
        [SerializeField]

        private StreamGazePoint streamGazePoint;
        /// <summary>
        /// The object that last received GazeFocusChanged(true); null while gaze rests on nothing
        /// focusable.
        /// </summary>
        private G2OM.IGazeFocusable lastObjectGazedAt;
        private float maxDistance = 100f;

        private void Update()
        {
            var gp = streamGazePoint.Data;
            // An invalid sample (a blink, lost tracking) keeps the focus as it is.
            if (!gp.IsValid) return;
            Vector2 p = new Vector2(gp.Vector[0], gp.Vector[1]);

            if (Physics.Raycast(Camera.main.ScreenPointToRay(p), out RaycastHit hit, maxDistance))
            {
                var obj = hit.transform.GetComponent<G2OM.IGazeFocusable>();
                if (obj != null)
                {
                    // Repeated hits on the same object send nothing, so each object gets one true
                    // per focus span.
                    if (obj != lastObjectGazedAt)
                    {
                        if (lastObjectGazedAt != null) lastObjectGazedAt.GazeFocusChanged(false);
                        obj.GazeFocusChanged(true);
                        lastObjectGazedAt = obj;
                    }
                }
                else
                {
                    if (lastObjectGazedAt != null) lastObjectGazedAt.GazeFocusChanged(false);
                    lastObjectGazedAt = null;
                }
            }
            else
            {
                if (lastObjectGazedAt != null) lastObjectGazedAt.GazeFocusChanged(false);
                lastObjectGazedAt = null;
            }
        }
    }
}
