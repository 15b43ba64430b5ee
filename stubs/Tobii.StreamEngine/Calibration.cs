// Stand-in for the Stream Engine calibration calls on the simulated device: a calibration collects
// points while the simulated visitor's eyes give data; compute and apply needs at least one point.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Tobii.StreamEngine
{
    public static partial class Interop
    {
        public static tobii_error_t tobii_calibration_start(IntPtr device, tobii_enabled_eye_t enabled_eye)
            => SimulatedCalibration.Run(device, true, c =>
            {
                if (c.Started) return tobii_error_t.TOBII_ERROR_CALIBRATION_ALREADY_STARTED;
                c.Started = true;
                c.Eye = enabled_eye;
                c.Points.Clear();
                return tobii_error_t.TOBII_ERROR_NO_ERROR;
            });

        /// <summary>Collects the data of one point (normalised, 0,0 top left); fails while no enabled eye gives data.</summary>
        public static tobii_error_t tobii_calibration_collect_data_2d(IntPtr device, float x, float y)
            => SimulatedCalibration.Run(device, false, c =>
            {
                if (!float.IsFinite(x) || !float.IsFinite(y)) return tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;
                if (!SimulatedCalibration.EyesGiveData(c.Eye)) return tobii_error_t.TOBII_ERROR_OPERATION_FAILED;
                c.Points.Add(new TobiiVector2 { x = x, y = y });
                return tobii_error_t.TOBII_ERROR_NO_ERROR;
            });

        /// <summary>Computes the calibration from the collected points and applies it; without any point it fails.</summary>
        public static tobii_error_t tobii_calibration_compute_and_apply(IntPtr device)
            => SimulatedCalibration.Run(device, false, c =>
            {
                return c.Points.Count == 0 ? tobii_error_t.TOBII_ERROR_OPERATION_FAILED : tobii_error_t.TOBII_ERROR_NO_ERROR;
            });

        public static tobii_error_t tobii_calibration_stop(IntPtr device)
            => SimulatedCalibration.Run(device, false, c =>
            {
                c.Started = false;
                return tobii_error_t.TOBII_ERROR_NO_ERROR;
            });
    }

    /// <summary>The calibration state of one open device.</summary>
    internal sealed class SimulatedCalibration
    {
        static readonly ConditionalWeakTable<SimulatedDevice, SimulatedCalibration> Of = new ConditionalWeakTable<SimulatedDevice, SimulatedCalibration>();

        internal bool Started;
        internal tobii_enabled_eye_t Eye;
        internal readonly List<TobiiVector2> Points = new List<TobiiVector2>();

        /// <summary>Runs a call on the device's calibration: an unknown handle is refused, a lost device fails,
        /// and every call but start needs a started calibration.</summary>
        internal static tobii_error_t Run(IntPtr device, bool starting, Func<SimulatedCalibration, tobii_error_t> call)
        {
            SimulatedDevice d = SimulatedDevice.Find(device);
            if (d == null) return tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;
            if (!SimulatedVisitor.DeviceListed) return tobii_error_t.TOBII_ERROR_CONNECTION_FAILED;
            lock (d)
            {
                SimulatedCalibration c = Of.GetOrCreateValue(d);
                if (!starting && !c.Started) return tobii_error_t.TOBII_ERROR_CALIBRATION_NOT_STARTED;
                return call(c);
            }
        }

        /// <summary>The visitor is there with an open eye among the enabled ones.</summary>
        internal static bool EyesGiveData(tobii_enabled_eye_t eye) => SimulatedVisitor.Present
            && ((eye != tobii_enabled_eye_t.TOBII_ENABLED_EYE_RIGHT && SimulatedVisitor.LeftEyeOpenness >= SimulatedDevice.ShutBelow)
                || (eye != tobii_enabled_eye_t.TOBII_ENABLED_EYE_LEFT && SimulatedVisitor.RightEyeOpenness >= SimulatedDevice.ShutBelow));
    }
}
