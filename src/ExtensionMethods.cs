/*
 * Small static helpers. They remap a float from one range to another, compare floats
 * approximately, and search an object and its children for a transform by name. A random-integer
 * generator avoids repeats until a range is used up.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ExtensionMethods
{
    public static float Map(this float value, float fromLow, float fromHigh, float toLow, float toHigh)
    {
        // Linear remap. For example, 5 in 0..10 mapped to 100..200 gives 100 + 5*100/10 = 150.
        // Inputs outside the source range extrapolate. Equal fromLow and fromHigh divide by zero
        // and yield infinity or NaN.
        return toLow + (value - fromLow) * (toHigh - toLow) / (fromHigh - fromLow);
    }

    public static bool CloseTo(this float value, float otherValue)
    {
        return Mathf.Approximately(value, otherValue);
    }

    public static GameObject FindInChildren(GameObject gameObject, string name)
    {
        // GetComponentsInChildren includes the object itself. The first transform whose name
        // matches exactly is returned.
        foreach (Transform tr in gameObject.GetComponentsInChildren<Transform>())
        {
            if (tr.name == name)
                return tr.gameObject;
        }
        return null;
    }


    /// <summary>
    /// This history is shared by every call, whatever low and high are passed.
    /// </summary>
    static List<int> randomNumbersGeneratedSoFar = new List<int>();
    public static int GenerateUniqueRandomInteger(int low, int high)
    {
        int temp = 0;
        bool goOn = true;

        do
        {
            goOn = true;
            // The int overload of Random.Range excludes high, so the range holds high - low
            // values.
            temp = Random.Range(low, high);

            for (int i = 0; i < randomNumbersGeneratedSoFar.Count; i++)
            {
                if (temp == randomNumbersGeneratedSoFar[i])
                    goOn = false;
            }

            // Once every value has been handed out, the history is cleared. The current draw was
            // already rejected, so the loop draws again against an empty list. For example, with
            // 0..3, after 0, 2, 1 the fourth call clears the list and may return any of them.
            if (randomNumbersGeneratedSoFar.Count >= high - low)
            {
                randomNumbersGeneratedSoFar.Clear();
            }
        }
        while (goOn == false);

        randomNumbersGeneratedSoFar.Add(temp);

        return temp;
    }
}
