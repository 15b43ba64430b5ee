// Stand-in for the Tobii Game Integration .NET API (Tobii.GameIntegration.Net): extended view computed
// from the same simulated visitor as the tracker stand-in (Tobii.StreamEngine.SimulatedVisitor).
using System;
using Tobii.StreamEngine;

namespace Tobii.GameIntegration.Net
{
    public struct FloatSetting { public float Value; public FloatSetting(float value) { Value = value; } }
    public struct BoolSetting { public bool Value; public BoolSetting(bool value) { Value = value; } }

    // One direction of one axis: degrees for rotations, millimetres for positions.
    public struct AxisSettings
    {
        public FloatSetting SensitivityScaling, DeadZone, Limit;
        public AxisSettings(float sensitivity, float deadZone, float limit)
        {
            SensitivityScaling = new FloatSetting(sensitivity); DeadZone = new FloatSetting(deadZone); Limit = new FloatSetting(limit);
        }
    }

    public struct HeadTrackingSettings
    {
        public AxisSettings YawLeftDegrees, YawRightDegrees, PitchUpDegrees, PitchDownDegrees, RollLeftDegrees, RollRightDegrees;
        public AxisSettings XLeftMm, XRightMm, YUpMm, YDownMm, ZForwardMm, ZBackMm;
        public BoolSetting RotationRollEnabled, PositionEnabled;
    }

    // EyeHeadTrackingRatio: the head's share of the view rotation (1 = head only); the eyes have the rest.
    public struct GazeHeadMixSettings { public BoolSetting Enabled; public FloatSetting EyeHeadTrackingRatio, GazeResponsiveness; }

    // GazeDeadZone in degrees of gaze angle from the screen centre.
    public struct CameraBoostSettings { public BoolSetting Enabled; public FloatSetting Boost, GazeDeadZone; }

    public struct ExtendedViewSettings
    {
        public HeadTrackingSettings HeadTracking;
        public GazeHeadMixSettings GazeHeadMix;
        public CameraBoostSettings CameraBoost;
    }

    // Yaw right, pitch up and roll clockwise (right ear down) are positive; position in mm from the
    // default head position, X right, Y up, Z back (away from the screen).
    public struct Rotation { public float YawDegrees, PitchDegrees, RollDegrees; }
    public struct Position { public float X, Y, Z; }
    public struct Transformation { public Rotation Rotation; public Position Position; }

    public static class HeadTrackingHelpFunctions
    {
        public static void SetHeadAllPositionAxisSettingsSensitivity(ref HeadTrackingSettings head, float sensitivity)
        {
            head.XLeftMm.SensitivityScaling.Value = head.XRightMm.SensitivityScaling.Value = sensitivity;
            head.YUpMm.SensitivityScaling.Value = head.YDownMm.SensitivityScaling.Value = sensitivity;
            head.ZForwardMm.SensitivityScaling.Value = head.ZBackMm.SensitivityScaling.Value = sensitivity;
        }
    }

    public static class GazeHeadMixHelpFunctions
    {
        // The head settings are passed as in the library's signature; the ratio is kept with the mix
        // and applied in the transformation (see TobiiGameIntegrationApi), not written into them.
        public static void SetEyeHeadTrackingRatio(ref GazeHeadMixSettings mix, ref HeadTrackingSettings head, float ratio)
            => mix.EyeHeadTrackingRatio.Value = Math.Clamp(ratio, 0f, 1f);
    }

    /*
     * The extended-view transformation. Head angles (degrees) and position (mm) are taken relative to
     * the default head pose (at start the visitor's rest pose: 0,0,600 mm, no rotation;
     * ResetExtendedViewDefaultHeadPose makes the current pose the zero). From the tracker's
     * right-handed rotations: yaw h = -HeadRotY, pitch h = HeadRotX, roll h = -HeadRotZ. The gaze angle
     * g is the gaze point's offset from the screen centre on a 24" 16:9 screen (531 x 299 mm) seen from
     * 600 mm: gYaw = atan((GazeX - 0.5) * 531 / 600), gPitch = atan((0.5 - GazeY) * 299 / 600), about +-24
     * and +-14 degrees at the edges. Per axis, with A the settings of the direction the value points to
     * (YawRight for h > 0, YawLeft for h < 0, ...):
     *   shape(v) = sign(v) * max(|v| - A.DeadZone, 0) * A.SensitivityScaling     (no change inside the dead zone)
     *   w        = GazeHeadMix.Enabled ? EyeHeadTrackingRatio : 1
     *   gaze(g)  = GazeHeadMix.Enabled ? (1 - w) * GazeResponsiveness * g : 0
     *   boost(g) = CameraBoost.Enabled ? Boost * sign(g) * max(|g| - GazeDeadZone, 0) : 0
     *   Yaw      = clamp(w * shape(hYaw) + gaze(gYaw) + boost(gYaw), -YawLeft.Limit, YawRight.Limit)
     *   Pitch    = clamp(w * shape(hPitch) + gaze(gPitch) + boost(gPitch), -PitchDown.Limit, PitchUp.Limit)
     *   Roll     = RotationRollEnabled ? clamp(shape(hRoll), -RollLeft.Limit, RollRight.Limit) : 0
     *   X, Y, Z  = PositionEnabled ? clamp(shape(d), -Left/Down/Forward.Limit, Right/Up/Back.Limit) : 0
     * Update takes a sample of the visitor (IsPresent answers from it); GetExtendedViewTransformation
     * takes one too and computes from it. While nobody is present the last sample holds. Pause holds
     * the transformation (or, with reCenter, eases it to zero); pause and unpause blend from the
     * current output over transitionDuration seconds of the engine's unscaled time.
     */
    public static class TobiiGameIntegrationApi
    {
        const float ScreenWidthMm = 531.3f, ScreenHeightMm = 298.9f, ViewingDistanceMm = 600f, Rad2Deg = 180f / MathF.PI;

        static ExtendedViewSettings settings = GetDefaultExtendedViewSettings();
        static bool present;
        static float headX, headY, headZ = 600f, rotX, rotY, rotZ, gazeX = 0.5f, gazeY = 0.5f;
        static float defX, defY, defZ = 600f, defRotX, defRotY, defRotZ;
        static bool paused;
        static Transformation held, blendFrom;
        static float blendStart, blendDuration;

        public static void Update() => Sample();

        public static bool IsPresent() => present;

        public static ExtendedViewSettings GetDefaultExtendedViewSettings() => new ExtendedViewSettings
        {
            HeadTracking = new HeadTrackingSettings
            {
                YawLeftDegrees = new AxisSettings(1.5f, 1f, 90f), YawRightDegrees = new AxisSettings(1.5f, 1f, 90f),
                PitchUpDegrees = new AxisSettings(1f, 1f, 45f), PitchDownDegrees = new AxisSettings(1f, 1f, 45f),
                RollLeftDegrees = new AxisSettings(1f, 1f, 30f), RollRightDegrees = new AxisSettings(1f, 1f, 30f),
                XLeftMm = new AxisSettings(1f, 2f, 200f), XRightMm = new AxisSettings(1f, 2f, 200f),
                YUpMm = new AxisSettings(1f, 2f, 200f), YDownMm = new AxisSettings(1f, 2f, 200f),
                ZForwardMm = new AxisSettings(1f, 2f, 200f), ZBackMm = new AxisSettings(1f, 2f, 200f),
                RotationRollEnabled = new BoolSetting(false), PositionEnabled = new BoolSetting(true),
            },
            GazeHeadMix = new GazeHeadMixSettings
            {
                Enabled = new BoolSetting(true), EyeHeadTrackingRatio = new FloatSetting(0.8f), GazeResponsiveness = new FloatSetting(0.5f),
            },
            CameraBoost = new CameraBoostSettings { Enabled = new BoolSetting(false), Boost = new FloatSetting(1f), GazeDeadZone = new FloatSetting(10f) },
        };

        public static ExtendedViewSettings GetExtendedViewSettings() => settings;

        public static void UpdateExtendedViewSettings(ExtendedViewSettings newSettings) => settings = newSettings;

        public static Transformation GetExtendedViewTransformation()
        {
            Sample();
            return Output();
        }

        public static bool ExtendedViewIsPaused() => paused;

        public static void ExtendedViewPause(bool reCenter, float transitionDuration)
        {
            StartBlend(transitionDuration);
            held = reCenter ? default : blendFrom;
            paused = true;
        }

        public static void ExtendedViewUnPause(float transitionDuration)
        {
            StartBlend(transitionDuration);
            paused = false;
        }

        public static void ResetExtendedViewDefaultHeadPose()
        {
            Sample();
            (defX, defY, defZ, defRotX, defRotY, defRotZ) = (headX, headY, headZ, rotX, rotY, rotZ);
        }

        static void Sample()
        {
            present = SimulatedVisitor.DeviceListed && SimulatedVisitor.Present;
            if (!present) return;
            (headX, headY, headZ) = (SimulatedVisitor.HeadX, SimulatedVisitor.HeadY, SimulatedVisitor.HeadZ);
            (rotX, rotY, rotZ) = (SimulatedVisitor.HeadRotX, SimulatedVisitor.HeadRotY, SimulatedVisitor.HeadRotZ);
            (gazeX, gazeY) = (SimulatedVisitor.GazeX, SimulatedVisitor.GazeY);
        }

        static void StartBlend(float duration)
        {
            blendFrom = Output();
            blendStart = UnityEngine.Time.unscaledTime;
            blendDuration = Math.Max(duration, 0f);
        }

        static Transformation Output()
        {
            Transformation target = paused ? held : Compute();
            float t = blendDuration > 0f ? Math.Clamp((UnityEngine.Time.unscaledTime - blendStart) / blendDuration, 0f, 1f) : 1f;
            float L(float a, float b) => a + (b - a) * t;
            return new Transformation
            {
                Rotation = new Rotation
                {
                    YawDegrees = L(blendFrom.Rotation.YawDegrees, target.Rotation.YawDegrees),
                    PitchDegrees = L(blendFrom.Rotation.PitchDegrees, target.Rotation.PitchDegrees),
                    RollDegrees = L(blendFrom.Rotation.RollDegrees, target.Rotation.RollDegrees),
                },
                Position = new Position
                {
                    X = L(blendFrom.Position.X, target.Position.X),
                    Y = L(blendFrom.Position.Y, target.Position.Y),
                    Z = L(blendFrom.Position.Z, target.Position.Z),
                },
            };
        }

        static Transformation Compute()
        {
            HeadTrackingSettings h = settings.HeadTracking;
            GazeHeadMixSettings mix = settings.GazeHeadMix;
            CameraBoostSettings boost = settings.CameraBoost;
            float w = mix.Enabled.Value ? mix.EyeHeadTrackingRatio.Value : 1f;
            float Gaze(float g) => (mix.Enabled.Value ? (1f - w) * mix.GazeResponsiveness.Value * g : 0f)
                                   + (boost.Enabled.Value ? boost.Boost.Value * DeadZoned(g, boost.GazeDeadZone.Value) : 0f);

            float gazeYaw = MathF.Atan((gazeX - 0.5f) * ScreenWidthMm / ViewingDistanceMm) * Rad2Deg;
            float gazePitch = MathF.Atan((0.5f - gazeY) * ScreenHeightMm / ViewingDistanceMm) * Rad2Deg;
            float yaw = -(rotY - defRotY) * Rad2Deg, pitch = (rotX - defRotX) * Rad2Deg, roll = -(rotZ - defRotZ) * Rad2Deg;
            bool pos = h.PositionEnabled.Value;

            return new Transformation
            {
                Rotation = new Rotation
                {
                    YawDegrees = Clamp(w * Shape(yaw, h.YawLeftDegrees, h.YawRightDegrees) + Gaze(gazeYaw), h.YawLeftDegrees, h.YawRightDegrees),
                    PitchDegrees = Clamp(w * Shape(pitch, h.PitchDownDegrees, h.PitchUpDegrees) + Gaze(gazePitch), h.PitchDownDegrees, h.PitchUpDegrees),
                    RollDegrees = h.RotationRollEnabled.Value ? Clamp(Shape(roll, h.RollLeftDegrees, h.RollRightDegrees), h.RollLeftDegrees, h.RollRightDegrees) : 0f,
                },
                Position = new Position
                {
                    X = pos ? Clamp(Shape(headX - defX, h.XLeftMm, h.XRightMm), h.XLeftMm, h.XRightMm) : 0f,
                    Y = pos ? Clamp(Shape(headY - defY, h.YDownMm, h.YUpMm), h.YDownMm, h.YUpMm) : 0f,
                    Z = pos ? Clamp(Shape(headZ - defZ, h.ZForwardMm, h.ZBackMm), h.ZForwardMm, h.ZBackMm) : 0f,
                },
            };
        }

        static float DeadZoned(float v, float deadZone) => MathF.Sign(v) * MathF.Max(MathF.Abs(v) - deadZone, 0f);

        static float Shape(float v, AxisSettings negative, AxisSettings positive)
        {
            AxisSettings a = v < 0f ? negative : positive;
            return DeadZoned(v, a.DeadZone.Value) * a.SensitivityScaling.Value;
        }

        static float Clamp(float v, AxisSettings negative, AxisSettings positive) =>
            Math.Clamp(v, -Math.Abs(negative.Limit.Value), Math.Abs(positive.Limit.Value));
    }
}
