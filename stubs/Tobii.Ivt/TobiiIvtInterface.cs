// Stand-in for the Tobii IVT classifier's (Tobii.Ivt.dll) interface: its licence server refuses every key, so it never classifies.
using System;
using Tobii.Ivt.import;

namespace Tobii.Ivt.Interface
{
    public class IvtConfiguration
    {
        public IvtConfiguration(double sampleRateHz) { SampleRateHz = sampleRateHz; }

        public double SampleRateHz { get; }
        public bool GapFillInInterpolationEnabled { get; set; }
        public long MaxGapDurationMilliseconds { get; set; }
        public EyeSelection TwoEyesToOneConverter { get; set; }
        public NoiseReduction NoiseReductionFilter { get; set; }
        public int NoiseReductionWindowSizeAsNumberOfSamples { get; set; }
        public long VelocityCalculatorWindowLengthMilliSeconds { get; set; }
        public int IvtClassifierFixationVelocityThresholdDegreesPerSecond { get; set; }
        public bool MergeAdjacentFixationsEnabled { get; set; }
        public long MaxTimeBetweenFixationsMilliSeconds { get; set; }
        public double MaxAngleBetweenFixationsDegrees { get; set; }
        public bool DiscardTooShortFixationsEnabled { get; set; }
        public long DiscardTooShortFixationsMinimumFixationDurationMilliSeconds { get; set; }
        public bool ReclassifyAsSaccadeEnabled { get; set; }
    }

    public struct TobiiEyeData
    {
        public Point3Df EyePositionInTrackBoxNormalizedXYZ;
        public bool EyePositionValidity;
        public Point3Df GazeOriginFromEyeTrackerMmXYZ;
        public bool GazeOriginValidity;
        public Point3Df GazePointFromEyeTrackerMmXYZ;
        public Point2Df GazePointOnDisplayNormalizedXY;
        public bool GazePointValidity;
        public float PupilDiameterMilliMeter;
        public bool PupilValidity;
    }

    public struct TobiiGazeData
    {
        public long TimestampSystemMicroSeconds;
        public long TimestampTrackerMicroSeconds;
        public TobiiEyeData Left;
        public TobiiEyeData Right;
    }

    public class TobiiIvtInterface
    {
        // Never raised: an unlicensed classifier classifies nothing.
        public event Action<EyeMovement> OnResult;

        // The licence server cannot be reached from here and no key is issued for this machine, so
        // the check fails for any key: success is false and no classifier is started.
        public TobiiIvtInterface(IvtConfiguration configuration, string licenseKey, out bool success)
        {
            success = false;
        }

        // Without a licence there is no running classifier: the sample is dropped, nothing is raised.
        public void AppendData(TobiiGazeData data) { }
    }
}
