// Stand-in for the Tobii usage statistics client: the upload server can't be had, so the recorded
// events are kept and Upload appends them to statistics.log in the persistent-data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Tobii.Statistics
{
    public enum tstats_result_t { TSTATS_RESULT_OK, TSTATS_RESULT_ERROR_NOT_ALLOWED, TSTATS_RESULT_ERROR_INVALID_PARAMETER }

    public interface ILogger
    {
        void LogDebug(string message, Exception e = null);
        void LogError(string message, Exception e = null);
        void LogInfo(string message, Exception e = null);
        void LogWarning(string message, Exception e = null);
    }

    public interface IUsageStatistics : IDisposable
    {
        void SetAllowStatistics(bool allow, string key);
        tstats_result_t RecordEvent(string key, params string[] args);
        tstats_result_t Upload();
    }

    public sealed class UsageStatistics : IUsageStatistics
    {
        readonly string app, version;
        readonly ILogger logger;
        readonly List<string> events = new List<string>();
        bool allowed;

        public UsageStatistics(string appName, string appVersion, ILogger logger)
        {
            app = appName;
            version = appVersion;
            this.logger = logger;
        }

        public void SetAllowStatistics(bool allow, string key) => allowed = allow;

        public tstats_result_t RecordEvent(string key, params string[] args)
        {
            if (string.IsNullOrEmpty(key)) return tstats_result_t.TSTATS_RESULT_ERROR_INVALID_PARAMETER;
            if (!allowed) return tstats_result_t.TSTATS_RESULT_ERROR_NOT_ALLOWED;
            events.Add(DateTime.UtcNow.ToString("o") + " " + key + " " + string.Join(",", args ?? new string[0]));
            return tstats_result_t.TSTATS_RESULT_OK;
        }

        public tstats_result_t Upload()
        {
            string path = Path.Combine(UnityEngine.Application.persistentDataPath, "statistics.log");
            Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
            File.AppendAllLines(path, events.Select(e => app + " " + version + " " + e));
            logger?.LogInfo("statistics: " + events.Count + " events written to " + path);
            events.Clear();
            return tstats_result_t.TSTATS_RESULT_OK;
        }

        public void Dispose() => events.Clear();
    }
}
