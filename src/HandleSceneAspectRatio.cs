/*
 * Scales three screen-space content roots so that one world unit equals one meter of the physical
 * display, worked out from the current resolution and Screen.dpi. Start saves the resolution and
 * rescales once, and Update rescales again whenever the reported resolution no longer matches the
 * saved one. The root fitted to 16:9 gets a uniform fitting scale, an optional background root
 * gets the uniform covering scale, and an optional stretch root gets separate X and Y scales.
 */
using UnityEngine;

public class HandleSceneAspectRatio : MonoBehaviour {
    //Create 2 Screen-space Cameras, one for each target content.
    //In Canvas Scaler of scaled contents, choose Scale with screen size. Set as Height and leave 0.5 for Match.
    public Transform viewContentClamped; //The biggest of content rectangles that can be entirely displayed while respecting the target screen size and the clamping aspect ratio (allowing black bars to show up when needed)
    public Transform viewBackgroundFill; //The smallest of background rectangles, allowing the entire target screen size to be filled while respecting the clamping aspect ratio (allowing part of the content to be cropped off)
    public Transform viewStretchFill;    //Stretches the content to perfectly fit the target screen size

    public bool displayApparentScreenRes;
    private Vector2 forceScreenSize = new Vector2(0, 0);  //If different from 0,0, then it overrides whatever the Screen says and uses this target instead.

    private Vector2 saveScreenRes;

    private void Start() {
        //On game start
        if (forceScreenSize == Vector2.zero) {
            saveScreenRes = new Vector2(Screen.currentResolution.width, Screen.currentResolution.height);
        } else {
            saveScreenRes = forceScreenSize;
        }

        RescaleContent();
    }

    private void Update() {
        //For each frame in editor
        //Only because we need to detect changes of screen res in editor. Builds won't have to do this
        if (forceScreenSize == Vector2.zero) {
            if (saveScreenRes.x != Screen.currentResolution.width || saveScreenRes.y != Screen.currentResolution.height) {
                RescaleContent();
            }
        }
    }

    private void RescaleContent() {
        //Calculate target screen size in meters, using real screen physical dimensions
        float targetScreenSizeX = forceScreenSize.x / (Screen.dpi / 2.54f) / 100f;
        float targetScreenSizeY = forceScreenSize.y / (Screen.dpi / 2.54f) / 100f;

        if (forceScreenSize == Vector2.zero) {
            targetScreenSizeX = Screen.currentResolution.width / (Screen.dpi / 2.54f) / 100f;
            targetScreenSizeY = Screen.currentResolution.height / (Screen.dpi / 2.54f) / 100f;
        }

        //Compose a clamped scale to fit in the target screen while respecting desired aspect ratio (16:9).
        float viewScaleClampValue = Mathf.Min(targetScreenSizeX, 16 * targetScreenSizeY / 9f);
        viewContentClamped.localScale = new Vector3(viewScaleClampValue, viewScaleClampValue, viewScaleClampValue);

        //Same but for filling rather than fitting
        if (viewBackgroundFill != null) {
            // The larger of the same two widths makes the background cover the whole screen. In
            // the 2560x1080 case it is 0.677, so the top and bottom are cropped.
            float viewScaleFillValue = Mathf.Max(targetScreenSizeX, 16 * targetScreenSizeY / 9f);
            viewBackgroundFill.localScale = new Vector3(viewScaleFillValue, viewScaleFillValue, viewScaleFillValue);
        }

        //Just stretch to fit the target screen size, regardless of how well the aspect ratios match
        if (viewStretchFill != null) {
            viewStretchFill.localScale = new Vector3(targetScreenSizeX, targetScreenSizeY, 1);
        }
    }

    private void OnGUI() {
        //A little something to check apparent screen size
        if (displayApparentScreenRes) {
            int w = Screen.width;
            int h = Screen.height;

            GUIStyle style = new GUIStyle();
            Rect rect = new Rect(0, 0, w, h * 2 / 100);
            style.alignment = TextAnchor.UpperLeft;
            style.fontSize = h * 2 / 100;
            style.normal.textColor = new Color(1, 1, 1, 1);
        }
    }
}
