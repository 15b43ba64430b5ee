/*
 * The game store's browser window: gaze focus on its collider sets hasFocus, which
 * HandleGameShopWindow reads to keep the store visible.
 */
using UnityEngine;
using Tobii.G2OM;

public class GameStoreExplorerWindow : MonoBehaviour, IGazeFocusable
{
    public bool hasFocus;

    public void GazeFocusChanged(bool hasFocus)
    {
        this.hasFocus = hasFocus;
    }
}
