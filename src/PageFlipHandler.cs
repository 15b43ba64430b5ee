/*
 * Plays a sprite sequence forward or backward toward a target frame 60 frames away per TurnPage
 * call, so a page-turn animation runs and stops on the next page. Setting framerate to zero on
 * arrival halts playback.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SimpleJSON;

public class PageFlipHandler : MonoBehaviour
{
    public Sprite[] imageSequence;
    public int framerate;
    public int runningFPS = 60;
    public bool bUpdateTextures = true;

    int iFrameNo = 0;
    float fr = 0.0f;
    int frameSync = 0;

    private Image targetImage;
    int targetFrame;
    
    // Start is called before the first frame update
    void Start()
    {
        targetImage = GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        if(framerate == 0) {
            return;
        }

        fr += Time.deltaTime;
        frameSync = 0;
        
        if(fr > (1.0f/(float)framerate))
        {
            // The number of frames to advance is rounded from the elapsed time. For example, at 60
            // fps a 0.05 s gap gives 3 frames, so slow frames skip ahead instead of lagging.
            frameSync = (int)Mathf.Round(fr * framerate);
            fr = 0.0f;
        }
        
        if(targetFrame >= iFrameNo) {
            iFrameNo = Mathf.Min(iFrameNo + frameSync, targetFrame);
            if(iFrameNo >= targetFrame)
                framerate = 0;
        } else {
            iFrameNo = Mathf.Max(iFrameNo - frameSync, targetFrame);
            if(iFrameNo < targetFrame)
                framerate = 0;
        }
        
        targetImage.sprite = imageSequence[iFrameNo];
    }

    public void TurnPage(bool forward) {
        framerate = runningFPS;
        if(forward) {
            // The target moves in steps of 60 and stays within the sequence.
            if(targetFrame < imageSequence.Length - 60) {
                targetFrame += 60;
            }
        } else {
              if(targetFrame >= 60) {
                targetFrame -= 60;
            }
        }
    }
    
}
