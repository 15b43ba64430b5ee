using UnityEngine;
using UnityEngine.UI;
using static ExtensionMethods;

public class ImageSequenceHandler : MonoBehaviour
{
	public Sprite[] imageSequence;
	public int framerate = 60;
	public float delay = 2;

	Image image;
	Color _saveImageColor;
	float fr, delayTimer;
	int frameSync, iFrameNo;
	Material mat;
	bool _hasFocus = false;

	void Start()
	{
		image = GetComponent<Image>();
		_saveImageColor = image.color;

		if (imageSequence.Length > 0)
		{
			// Create one instance of the material (a new memory allocation is only done once, at the start)
			mat = new Material(image.material);
			mat.SetTexture("_BaseMap", imageSequence[0].texture);
			image.material = mat;
		}
	}

	void Update()
	{
		if (imageSequence.Length == 0)
		{
			return;
		}

		delayTimer += Time.deltaTime;
		
		// If we are still delaying the animation, return.
		if (delayTimer < delay)
		{
			return;
		}

		fr += Time.deltaTime;
		frameSync = 0;
		if (fr > 1f / framerate)
		{
			frameSync = (int)Mathf.Round(fr * framerate);
			fr = 0;
		}

		if (_hasFocus)
		{
			iFrameNo += frameSync;
			if (iFrameNo > imageSequence.Length - 1) { iFrameNo = imageSequence.Length - 1; }
		}
		else
		{
			iFrameNo -= frameSync;
			if (iFrameNo <= 0) { iFrameNo = 0; }
		}

		image.material.SetTexture("_BaseMap", imageSequence[iFrameNo].texture);
	}

	public void BeingLookedAt(bool state)
	{
		// If we started to look at it - reset the delay timer
		if (state && !_hasFocus)
		{
			delayTimer = 0;
		}

		_hasFocus = state;
	}

	public void SetBrightness(float brightness)
	{
		if (imageSequence.Length > 0)
		{
			mat.color = new Color(_saveImageColor.r + brightness, _saveImageColor.g + brightness, _saveImageColor.b + brightness, _saveImageColor.a);
		}
	}
}
