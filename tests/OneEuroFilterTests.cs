/*
 * Checks a filter that smooths 3D points over timestamped steps. A jump in the input is approached
 * gradually and then reached. A larger third constructor argument cuts the lag behind a fast ramp.
 * The same small jitter is smoothed the same way near the origin and far from it.
 */
using UnityEngine;
using Xunit;

public class OneEuroFilterTests
{
    [Fact]
    public void AStepIsSmoothedAndThenReached()
    {
        var filter = new OneEuroFilter(60f, 1f, 0f, 1f);
        // The first step at time 0 seeds the filter with zero, so the next step is a jump of 1 on
        // each axis.
        filter.Step(Vector3.zero, 0f);

        Vector3 first = filter.Step(Vector3.one, 1f / 60f);
        // One frame later x must have moved, but less than halfway.
        Assert.InRange(first.x, 0.01f, 0.5f);

        Vector3 last = first;
        // 298 more steps at 60 a second, about five seconds, bring x within 0.01 of the target.
        for (int i = 2; i < 300; i++) last = filter.Step(Vector3.one, i / 60f);
        Assert.InRange(last.x, 0.99f, 1.0001f);
    }

    [Fact]
    public void FastMovesLagLessThanSlowOnes()
    {
        float LagAfterRamp(float beta)
        {
            var filter = new OneEuroFilter(60f, 1f, beta, 1f);
            Vector3 output = filter.Step(Vector3.zero, 0f);
            // A ramp of 10 units a step, 600 a second, ending at 300 after half a second.
            for (int i = 1; i <= 30; i++) output = filter.Step(new Vector3(i * 10f, 0f, 0f), i / 60f);
            return 300f - output.x;
        }

        // The ramp's lag with 0.1 must be less than half of its lag with 0.
        Assert.True(LagAfterRamp(0.1f) < LagAfterRamp(0f) / 2f);
    }

    [Fact]
    public void TheCutoffFollowsTheSpeedNotThePosition()
    {
        // The same small jitter around a point far from the origin and around the origin: a still
        // point is smoothed the same wherever it is.
        float Jitter(Vector3 centre)
        {
            var filter = new OneEuroFilter(60f, 1f, 0.5f, 1f);
            filter.Step(centre, 0f);
            Vector3 output = filter.Step(centre + new Vector3(0.01f, 0f, 0f), 1f / 60f);
            return output.x - centre.x;
        }

        // The two offsets must agree to three decimal places.
        Assert.Equal(Jitter(Vector3.zero), Jitter(new Vector3(1000f, 0f, 0f)), 3);
    }
}
