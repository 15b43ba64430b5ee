/*
 * Wraps one process-wide usage-statistics client. Initialize creates it once, Record sends
 * prefixed event names through it, and Close uploads, disposes and clears it. Every call reaches
 * the client through a null check, so recording before Initialize or after Close only writes the
 * console line.
 */
using System;
using System.Linq;
using Tobii.Statistics;
using UnityEngine;

public static class StatisticsRecorder
{
    private const string APP_NAME = "dorroza";
    public const string PREFIX = "tobii.showcase.health.assessment.";

    private const string KEY = "YOUR_STATISTICS_KEY";

    private static IUsageStatistics _instance;


    public static void Initialize()
    {
        // Repeat calls keep the existing client.
        if (_instance != null)
        {
            return;
        }

        try
        {
            _instance = new UsageStatistics(APP_NAME, Application.version, new UnityLogger());
            _instance.SetAllowStatistics(true, KEY);
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed to initialize statistics: " + e.Message);
        }
    }

    public static void Record(string key, params string[] args)
    {
        Debug.Log("STATISTICS RECORDER: RecordEvent " + key + " " + String.Join(",", args));
        // Without a client, result is null, which also differs from OK, so the error line is
        // logged then too.
        var result = _instance?.RecordEvent(PREFIX + key, args);
        if (result != tstats_result_t.TSTATS_RESULT_OK)
        {
            Debug.Log(string.Format("Error recording statistics event: {0}", result));
        }
    }
    /// <summary>
    /// A call with one string or none binds here rather than to the params overload, and its result
    /// is not checked.
    /// </summary>
    public static void Record(string key, string args = "")
    {
        Debug.Log("STATISTICS RECORDER: RecordEvent " + key + " " + args);
        _instance?.RecordEvent(PREFIX + key, args);
    }


    public static void Close()
    {
        _instance?.Upload();
        if (_instance != null)
            Debug.Log("Statistics uploaded");
        _instance?.Dispose();
        _instance = null;
    }
}

public class UnityLogger:Tobii.Statistics.ILogger
{
    public void LogDebug(string message, Exception e = null)
    {
        Debug.Log(message);
    }

    public void LogError(string message, Exception e = null)
    {
        Debug.LogError(message);
    }

    public void LogInfo(string message, Exception e = null)
    {
        Debug.Log(message);
    }

    public void LogWarning(string message, Exception e = null)
    {
        Debug.LogWarning(message);
    }
}
