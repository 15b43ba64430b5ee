// Stand-in for the SimpleFileBrowser asset's dialog: one open load or save dialog at a time, with
// filters, that waits until the visitor answers it through FileBrowser.Answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace SimpleFileBrowser
{
    public static class FileBrowser
    {
        public delegate void OnSuccess(string path);
        public delegate void OnCancel();

        public class Filter
        {
            public readonly string name;
            public readonly HashSet<string> extensions;
            public readonly string defaultExtension;

            public Filter(string name, params string[] extensions)
            {
                this.name = name;
                this.extensions = new HashSet<string>(extensions.Select(e => e.ToLowerInvariant()));
                defaultExtension = extensions.Length > 0 ? extensions[0] : null;
            }

            public override string ToString() => name + " (" + string.Join(", ", extensions) + ")";
        }

        static readonly List<Filter> filters = new List<Filter>();
        static bool showAllFiles = true;
        static Filter defaultFilter;

        static OnSuccess onSuccess;
        static OnCancel onCancel;
        static bool saveDialog, folderMode;
        static string currentPath;

        public static bool IsOpen { get; private set; }

        public static void SetFilters(bool showAllFilesFilter, params Filter[] newFilters)
        {
            showAllFiles = showAllFilesFilter;
            filters.Clear();
            filters.AddRange(newFilters.Where(f => f != null));
            defaultFilter = null;
        }

        public static bool SetDefaultFilter(string defaultFilterExtension)
        {
            string ext = defaultFilterExtension?.ToLowerInvariant();
            defaultFilter = filters.FirstOrDefault(f => f.extensions.Contains(ext));
            return defaultFilter != null;
        }

        public static bool ShowLoadDialog(OnSuccess onSuccess, OnCancel onCancel, bool folderMode = false,
            string initialPath = null, string title = "Load", string loadButtonText = "Select") =>
            Show(onSuccess, onCancel, false, folderMode, initialPath, title, loadButtonText);

        public static bool ShowSaveDialog(OnSuccess onSuccess, OnCancel onCancel, bool folderMode = false,
            string initialPath = null, string title = "Save", string saveButtonText = "Save") =>
            Show(onSuccess, onCancel, true, folderMode, initialPath, title, saveButtonText);

        static bool Show(OnSuccess success, OnCancel cancel, bool save, bool folders, string initialPath, string title, string buttonText)
        {
            if (IsOpen)
            {
                Debug.LogWarning("File dialog \"" + title + "\" not shown: a file dialog is already open");
                return false;
            }
            IsOpen = true;
            onSuccess = success;
            onCancel = cancel;
            saveDialog = save;
            folderMode = folders;
            currentPath = !string.IsNullOrEmpty(initialPath) && Directory.Exists(initialPath)
                ? Path.GetFullPath(initialPath) : Directory.GetCurrentDirectory();
            string filterText = folders ? "" : "; filters: " + string.Join(", ",
                filters.Select(f => f.ToString()).Concat(showAllFiles || filters.Count == 0 ? new[] { "All Files" } : new string[0]))
                + (defaultFilter != null ? "; default " + defaultFilter.name : "");
            // Unlike the asset, no dialog window appears. The title, button text, folder and
            // filters are only logged, and the dialog stays open until Answer is called.
            Debug.Log("File dialog \"" + title + "\" (" + (save ? "save " : "load ") + (folders ? "folder" : "file")
                      + ", button \"" + buttonText + "\") at " + currentPath + filterText
                      + "; answer with a path (relative to that folder) or cancel");
            return true;
        }

        // The visitor's answer to the open dialog: a path picks it, null cancels. Returns whether the dialog closed.
        public static bool Answer(string pathOrNull)
        {
            // Answer has no counterpart in the asset, where the visitor picks with the dialog's
            // own file list and buttons; here the choice arrives as a typed path.
            if (!IsOpen)
            {
                Debug.LogWarning("No file dialog is open");
                return false;
            }
            if (pathOrNull == null)
            {
                OnCancel cancel = onCancel;
                Close();
                Run(() => cancel?.Invoke());
                return true;
            }
            string path = Path.GetFullPath(Path.Combine(currentPath, pathOrNull));
            string refused = saveDialog ? CheckSave(ref path) : CheckLoad(path);
            if (refused != null)
            {
                Debug.LogWarning("File dialog stays open: " + refused);
                return false;
            }
            OnSuccess success = onSuccess;
            Close();
            Run(() => success?.Invoke(path));
            return true;
        }

        // The callbacks run from the dialog's button, where Unity logs an exception and runs on.
        static void Run(Action callback)
        {
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static string CheckLoad(string path)
        {
            if (folderMode) return Directory.Exists(path) ? null : "no folder " + path;
            if (!File.Exists(path)) return "no file " + path;
            return Matches(path) ? null : path + " does not match the dialog's filters";
        }

        static string CheckSave(ref string path)
        {
            string parent = Path.GetDirectoryName(path);
            if (parent == null || !Directory.Exists(parent)) return "no folder " + parent;
            if (folderMode) return File.Exists(path) ? path + " is a file" : null;
            if (Directory.Exists(path)) return path + " is a folder";
            Filter filter = defaultFilter ?? (showAllFiles ? null : filters.FirstOrDefault());
            if (!Path.HasExtension(path) && filter?.defaultExtension != null) path += filter.defaultExtension;
            return Matches(path) ? null : path + " does not match the dialog's filters";
        }

        static bool Matches(string path) =>
            showAllFiles || filters.Count == 0 || filters.Any(f => f.extensions.Contains(Path.GetExtension(path).ToLowerInvariant()));

        static void Close()
        {
            IsOpen = false;
            onSuccess = null;
            onCancel = null;
        }
    }
}
