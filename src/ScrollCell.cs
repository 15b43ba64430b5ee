/*
 * Plain data pair of a message and a texture for one cell.
 */
using UnityEngine;

public class ScrollCell
{
    public string Message;
    public Texture2D Texture;
}
