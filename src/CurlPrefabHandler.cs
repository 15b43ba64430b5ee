/*
 * Spins and shows or hides one ring image. Spin sets a target speed, and each frame the rotation
 * speed eases toward it over about 0.02 s, so rings speed up and coast down smoothly.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SimpleJSON;

[RequireComponent(typeof(Image))]
public class CurlPrefabHandler : MonoBehaviour
{
    float randomSpeed;
    float targetSpeed;
    float speed;
    float refSpeed;

    Image image;
    float smoothing = 0.02f;
    
    // Start is called before the first frame update
    void Start()
    {
        image = GetComponent<Image>();
        targetSpeed = 0;
        // Each ring gets its own speed of 0.5 to 1.5 degrees per frame, so the rings turn out of
        // step with each other.
        randomSpeed = Random.value + 0.5f;
    }

    // Update is called once per frame
    void Update()
    {
        speed = Mathf.SmoothDamp(speed, targetSpeed, ref refSpeed, smoothing);
        transform.Rotate(0, 0, speed);
    }

    public void Spin(bool state) {
        targetSpeed = state ? randomSpeed : 0f;
    }

    public void Show() {
        image.enabled = true;
    }

    public void Hide() {
        image.enabled = false;
    }
}
