/*
 * Smooths a stream of Vector3 samples with a One Euro filter: an exponential low-pass whose cutoff
 * rises with the filtered speed, so slow motion is smoothed heavily and fast motion lags less.
 * Step needs increasing timestamps; each call updates the stored previous output, derivative and
 * time.
 */
using UnityEngine;

public class OneEuroFilter
{
    public float freq;
    public  float MinCutoff;
    public  float Beta;
    public  float DCutOff;
    private Vector3 xPrev;
    private Vector3 dxPrev;
    private bool initialized;
    private double lastTimestamp;

    public OneEuroFilter(float freq = 60.0f, float minCutoff = 1f, float beta = 0f, float dCutoff = 1f)
    {
        this.freq = freq;
        this.MinCutoff = minCutoff;
        this.Beta = beta;
        this.DCutOff = dCutoff;
        xPrev = Vector3.zero;
        dxPrev = Vector3.zero;
        initialized = false;
        lastTimestamp = -1f;
    }

    private float Alpha(float cutoff)
    {
        // Example: freq 60 and cutoff 1 give te ≈ 0.0167, tau ≈ 0.159, alpha ≈ 0.095.
        float te = 1f / freq;
        float tau = 1f / (2f * Mathf.PI * cutoff);
        float alpha = 1f / (1f + tau / te);
        return alpha;
    }

    private Vector3 LowPassFilter(Vector3 value, Vector3 prev, float alpha)
    {
        return (alpha * value + (1f - alpha) * prev);
    }

    public Vector3 Step(Vector3 value, double timestamp)
    {
        // The first sample is returned unchanged and seeds the state.
        if (!initialized)
        {
            xPrev = value;
            dxPrev = Vector3.zero;
            initialized = true;
            lastTimestamp = timestamp;
            return value;
        }

        float elapsed = (float)(timestamp - lastTimestamp);
        // Duplicate or older timestamps return the last output without touching state.
        if (elapsed <= 0) return xPrev;
        // The smoothing follows the measured rate, not the one given at construction.
        freq = 1f / elapsed;

        float alphaD = Alpha(DCutOff);

        Vector3 dx = (value - xPrev) / elapsed;
        Vector3 edx = LowPassFilter(dx, dxPrev, alphaD);
        // With Beta 0 the cutoff stays at MinCutoff.
        float cutoff = MinCutoff + Beta * edx.magnitude;
        float alphaC = Alpha(cutoff);
        Vector3 ex = LowPassFilter(value, xPrev, alphaC);

        xPrev = ex;
        dxPrev = edx;
        lastTimestamp = timestamp;

        return ex;
    }
}
