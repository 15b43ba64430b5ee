/*
 * Builds the reading-assessment carousel pages from the video files in the configured folder under
 * streaming assets. Each file whose name contains GazePlot is paired with the file listed right
 * after it, which becomes its heat-map video. The finished list goes to the carousel, with the
 * first and last pages copied to the opposite ends so the carousel can wrap around.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class SpriteList {
    public string gazePlotVideoClipPath;

    public string heatMapVideoClipPath;

    public List<Sprite> gazePlotSprites;
    public List<Sprite> heatMapSprites;

    public List<Sprite> proficientGazePlotSprites;
    public List<Sprite> proficientHeatMapSprites;
}

public class ReadingAssessmentSceneHandler : MonoBehaviour
{
    private List <SpriteList> pages = new List<SpriteList>();
    [SerializeField] private HorizontalCarouselHandler horizontalCarouselHandler;

    // Start is called before the first frame update
    void Start()
    {
        ReadingAssessmentConfiguration conf = Singleton<ConfigurationManager>.Instance.LoadedConfig.ReadingAssessmentConfiguration;

        string folderPath = Path.Combine(Application.streamingAssetsPath, conf.ImageFolderPath);
        IEnumerable<string> mp4Files = new List<string>();
        if(Directory.Exists(folderPath)) {
            // Only these six spellings of the mp4 and mov extensions are accepted. A missing
            // folder leaves the list empty.
            mp4Files = Directory.EnumerateFiles(folderPath, "*.*").Where(f =>f.EndsWith(".mp4") || f.EndsWith(".MP4") || f.EndsWith(".Mp4") || f.EndsWith(".mov") || f.EndsWith(".MOV") || f.EndsWith(".Mov")).OrderBy(f => f, System.StringComparer.OrdinalIgnoreCase);
        }
        int i = 0;
        while(i < mp4Files.Count())
        {
            if(mp4Files.ElementAt(i).Contains("GazePlot") && i + 1 < mp4Files.Count()) {
                SpriteList temp = new SpriteList();
                // The proficient lists are left empty, so the carousel turns off the slider for
                // these pages. The sprite lists stay null, so each page plays as video.
                temp.proficientHeatMapSprites = new List<Sprite>();
                temp.proficientGazePlotSprites = new List<Sprite>();
                temp.gazePlotVideoClipPath = mp4Files.ElementAt(i);
                // Pairing depends on the heat-map file coming right after its gaze-plot file in
                // name order.
                temp.heatMapVideoClipPath = mp4Files.ElementAt(i + 1);
                pages.Add(temp);
            }

            i++;
        }
        // Wrap padding: real pages A, B, C become C, A, B, C, A, so the first and last entries
        // mirror the opposite real page. Without pages the carousel stays empty.
        if (pages.Count > 0) {
            pages.Insert(0, pages[pages.Count - 1]);
            pages.Add(pages[1]);
        }

        horizontalCarouselHandler.pages = pages;
        horizontalCarouselHandler.init();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
