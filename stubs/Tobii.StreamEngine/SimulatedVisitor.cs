// Stand-in state for the person in front of the simulated eye tracker: set by the player and the tests.
namespace Tobii.StreamEngine
{
    /// <summary>
    /// What the simulated tracker sees. Each tobii_device_process_callbacks reads it and hands the
    /// subscribed callbacks the matching samples. Positions are in the tracker's coordinate system:
    /// millimetres, origin at the tracker, x to the right (as the visitor sees it), y up, z towards
    /// the visitor.
    /// </summary>
    public static class SimulatedVisitor
    {
        /// <summary>False: no tracker plugged in. Enumeration lists no URL, device creation fails and
        /// an open device reports TOBII_ERROR_CONNECTION_FAILED until it is listed and reconnected.</summary>
        public static bool DeviceListed = true;

        /// <summary>Gaze point normalised to the display area, 0,0 top left, 1,1 bottom right.</summary>
        public static float GazeX = 0.5f, GazeY = 0.5f;

        /// <summary>Centre between the eyes, mm; the eyes are 32 mm to either side in x.</summary>
        public static float HeadX = 0, HeadY = 0, HeadZ = 600;

        /// <summary>Head rotation about the tracker's x, y and z axes, radians.</summary>
        public static float HeadRotX, HeadRotY, HeadRotZ;

        /// <summary>False: nobody in front of the tracker; every eye, gaze and head sample is invalid.</summary>
        public static bool Present = true;

        /// <summary>Normalised 0 (shut) .. 1 (fully open, 13 mm in the absolute eye openness stream).
        /// Below 0.1 the eye counts as shut: no gaze, origin, position or pupil for it.</summary>
        public static float LeftEyeOpenness = 1f, RightEyeOpenness = 1f;

        /// <summary>Pupil diameter of both eyes in the gaze data stream, mm.</summary>
        public static float PupilDiameter = 3.5f;

        /// <summary>The tracker's system clock when the engine started, µs: a real device stamps its samples
        /// with the machine's clock, which runs from before the application starts.</summary>
        public static long SystemClockAtStartUs = 0;

        public static void Reset()
        {
            DeviceListed = true;
            GazeX = 0.5f; GazeY = 0.5f;
            HeadX = 0; HeadY = 0; HeadZ = 600;
            HeadRotX = 0; HeadRotY = 0; HeadRotZ = 0;
            Present = true;
            LeftEyeOpenness = 1f; RightEyeOpenness = 1f;
            PupilDiameter = 3.5f;
            SystemClockAtStartUs = 0;
        }
    }
}
