/*
 * Keeps a running sum of the queued values, so each call adds the new value and subtracts only the
 * one leaving the window.
 */
using System.Collections.Generic;

/// <summary>
/// Average of the last window values given to ComputeAverage.
/// </summary>
public class MovingAverage
{
    private readonly int _window;
    private readonly Queue<float> _values = new Queue<float>();
    private float _sum;

    public float Average { get; private set; }

    public MovingAverage(int window)
    {
        _window = window;
    }

    public float ComputeAverage(float value)
    {
        _values.Enqueue(value);
        _sum += value;
        if (_values.Count > _window)
        {
            _sum -= _values.Dequeue();
        }

        // Window 2, values 4, 6, 8 give 4, 5, 7.
        Average = _sum / _values.Count;
        return Average;
    }
}
