/*
 * Lazily loads the default sprite from Resources on first request and caches it; IsEmptySprite
 * compares a sprite against that cached instance.
 */
using UnityEngine;

public static class EmptySprite
{
    static Sprite instance;

    public static Sprite Get()
    {
        if (instance == null)
        {
            instance = Resources.Load<Sprite>("procedural_ui_image_default_sprite");
        }

        return instance;
    }

    public static bool IsEmptySprite(Sprite s)
    {
        return Get() == s;
    }
}
