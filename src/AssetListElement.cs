/*
 * A list row that picks a file from StreamingAssets, shows only its file name and passes the full
 * path to OnUpdate. Removing the row notifies OnRemove, then destroys it.
 */
using SimpleFileBrowser;
using System;
using System.IO;
using UnityEngine;

public class AssetListElement : ListElement
{
    public Action<AssetListElement> OnRemove;
    public Action<AssetListElement, string> OnUpdate;

    public void Remove()
    {
        // OnRemove runs first so the owner can drop its reference. Unity destroys the object later
        // in the frame.
        if (OnRemove != null) OnRemove(this);
        Destroy(this.gameObject);
    }

    public void Browse()
    {
        FileBrowser.ShowLoadDialog(OnFileLoaded, OnCancel, false,
            Application.streamingAssetsPath, "Load Asset File", "Select");
    }

    private void OnCancel() { }

    private void OnFileLoaded(string path)
    {
        path = path.Replace(Application.streamingAssetsPath.Replace('/', '\\'), Application.streamingAssetsPath);
        // Files outside StreamingAssets are ignored with no message.
        if (!path.Contains(Application.streamingAssetsPath)) return;
        Initialize(Title, Path.GetFileName(path)); // show the file name instead of the path
        if (OnUpdate != null) OnUpdate(this, path); // and pass the path to our callback
    }
}
