// Stand-in for the Tobii IVT classifier's (Tobii.Ivt.dll) settings enums and its result type.
namespace Tobii.Ivt
{
    public enum EyeSelection { Average }

    public enum NoiseReduction { None }

    public enum EyeMovementType { NotFound, Fixation, Saccade, Invalid, Unknown, NotInitialized }

    // One classified movement, raised when it ends: Timestamp is its end, in microseconds.
    public class EyeMovement
    {
        readonly long durationUs;

        public EyeMovement(EyeMovementType type, long timestamp, long durationUs)
        {
            EyeMovementType = type;
            Timestamp = timestamp;
            this.durationUs = durationUs;
        }

        public EyeMovementType EyeMovementType { get; }
        public long Timestamp { get; }
        public long DurationInMicroseconds() => durationUs;
    }
}
