using System;
using UnityEngine;

namespace Tobii
{
    /// <summary>
    /// Interface for reciving gaze focus updates
    /// </summary>
    public interface IGazeFocusable
    {
        /// <summary>
        /// Get callbacks whenener the focus of the user has changed
        /// </summary>
        /// <param name="hasFocus">If the object has gaze focus or not</param>
        void GazeFocusChanged(bool hasFocus);
    }

    /// <summary>
    /// Gaze data for an individual eye (instead of binocular data)
    /// </summary>
    [System.Serializable]
    public struct TobiiGazePerEyeData
    {
        /// <summary>
        /// Flag for validity of gaze origin point
        /// </summary>
        public bool GazeOriginValid;
        /// <summary>
        /// Point representing originating point of gaze ray
        /// </summary>
        public Vector3 GazeOrigin;
        /// <summary>
        /// Flag for validity of position of the eye relative to the screen
        /// </summary>
        public bool EyePositionNormalizedValid;
        /// <summary>
        /// Vector representing position of the eye relative to the screen
        /// </summary>
        public Vector3 EyePositionNormalized;
        /// <summary>
        /// Flag for validity of the gaze
        /// </summary>
        public bool GazeValid;
        /// <summary>
        /// Unit vector direction of the gaze
        /// </summary>
        public Vector3 Gaze;
        /// <summary>
        /// Where in the X and Y planes the gaze is pointing
        /// </summary>
        public Vector2 GazeOnDisplayNormalized;
        /// <summary>
        /// Flag for validity of the eyeball center
        /// </summary>
        public bool EyeBallCenterValid;
        /// <summary>
        /// Vector showing the direction of the eyeball center
        /// </summary>
        public Vector3 EyeBallCenter;
        /// <summary>
        /// Flag for validity of the pupil diameter
        /// </summary>
        public bool PupilDiameterValid;
        /// <summary>
        /// Pupil diameter of individual eye
        /// </summary>
        public float PupilDiameter;
    }

    /// <summary>
    /// Current position and rotation of head in VR
    /// </summary>
    [System.Serializable]
    public struct TobiiHeadPose
    {
        /// <summary>
        /// Timestamp for the head location and rotation
        /// </summary>
        public double TimestampMs;
        /// <summary>
        /// Flag for validity of position and rotation
        /// </summary>
        public bool IsValid;
        /// <summary>
        /// Vector3 of head position
        /// </summary>
        public Vector3 Position;
        /// <summary>
        /// Vector3 of head rotation
        /// </summary>
        public Vector3 Rotation;
    }
}
