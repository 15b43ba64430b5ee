using System.IO;
using UnityEngine;

/// <summary>
/// The display size that the manufacturer declares in the display's EDID (bytes 21 and 22: the
/// maximum image size in cm), read from the first connected display.
/// </summary>
public class DisplayDimensions
{
    private const string DrmPath = "/sys/class/drm";

    /// <summary>
    /// The declared size in cm, or zero when no connected display declares one.
    /// </summary>
    public Vector2 GetDisplaySizeInCm()
    {
        if (!Directory.Exists(DrmPath))
        {
            return Vector2.zero;
        }

        foreach (string connector in Directory.GetDirectories(DrmPath))
        {
            string status = Path.Combine(connector, "status");
            string edidPath = Path.Combine(connector, "edid");
            if (!File.Exists(status) || !File.Exists(edidPath) || File.ReadAllText(status).Trim() != "connected")
            {
                continue;
            }

            byte[] edid = File.ReadAllBytes(edidPath);
            if (edid.Length >= 128 && edid[21] > 0 && edid[22] > 0)
            {
                return new Vector2(edid[21], edid[22]);
            }
        }

        return Vector2.zero;
    }
}
