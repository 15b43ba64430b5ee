/*
 * Gives the video image its own copy of the template material, textured with the given texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class VideoThmbnail : MonoBehaviour
{
    public Material templateUnlitTransparentMaterial;
    public Image videoImage;

    public void SetMaterialTexture(Texture texture)
    {
        videoImage.material = new Material(templateUnlitTransparentMaterial);
        videoImage.material.mainTexture = texture;
    }
}
