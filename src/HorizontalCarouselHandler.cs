/*
 * Lays out one carousel card per page side by side, scrolls smoothly to the chosen page, and
 * scales that page up while the others shrink. init must be called after pages is set. It builds
 * the cards, wires each card's select event back here, and records the image sequencers so they
 * can be restarted or switched between gaze plot and heat map together. Selecting an end copy
 * jumps the scroll to the matching real page before easing, which makes the loop endless. Update
 * needs the scale arrays that init creates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using TMPro;
using SimpleJSON;
using static GazeAwareCarouselPrefab;
using Image = UnityEngine.UI.Image;


public class HorizontalCarouselHandler : MonoBehaviour
{
    [SerializeField] private GameObject horizontalCarouselPrefab;
    [SerializeField] private RectTransform contentRect;
    [SerializeField] private RectTransform scrollView;
    [SerializeField] private float stretchWidth;
    
    public List<SpriteList> pages = new List<SpriteList>();
    private float pageWidth = 400f;
    /// <summary>
    /// Starts at 1, the first real page, because index 0 is a wrap copy.
    /// </summary>
    private int currentPageIndex = 1;
    /// <summary>
    /// Target scroll position from 0 to 1. Page i maps to i/(Count-1).
    /// </summary>
    private float targetNormalizedScrollPosition;
    private float scrollSpeed = 0.1f;
    private float refVelocity;
    private Vector3[] targetScales;
    private Vector3[] refScales;
    private List<ReadingAssessmentImageSequencer> proficiantImageSequencers;
    private List<ReadingAssessmentImageSequencer> readingAssessmentImageSequencers;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Eases the scroll toward the target over about scrollSpeed seconds.
        scrollView.GetComponent<ScrollRect>().horizontalNormalizedPosition = Mathf.SmoothDamp(scrollView.GetComponent<ScrollRect>().horizontalNormalizedPosition, targetNormalizedScrollPosition, ref refVelocity, scrollSpeed);

        for (int i = 0; i < contentRect.childCount; i++)
        {
            // Only the current card grows to full size, and the others aim for half. A card
            // accepts selection only once its scale is within 0.01 of its target and it is not the
            // current page.
            float targetScale = currentPageIndex == i ? 1f : 0.5f;
            targetScales[i] = new Vector3(targetScale, targetScale, 1);
            Vector3 currentScale = Vector3.SmoothDamp(contentRect.GetChild(i).GetComponent<GazeAwareCarouselPrefab>().coreScale, targetScales[i], ref refScales[i], scrollSpeed);
            
            contentRect.GetChild(i).GetComponent<GazeAwareCarouselPrefab>().coreScale = currentScale;
            if(Math.Abs(currentScale.x - targetScale) <= 0.01f) {
                contentRect.GetChild(i).GetComponent<GazeAwareCarouselPrefab>().isEnabled = currentPageIndex != i;
            } else {
                contentRect.GetChild(i).GetComponent<GazeAwareCarouselPrefab>().isEnabled = false;
            }
        }   
    }

    public void OnCarouselPrefabSelect(int index) {
        // Selecting an end copy moves to the real page it mirrors, with the scroll first snapped
        // to the far end. For example, with C, A, B, C, A, picking index 0 goes to index 3 with
        // the scroll set to 1, then eases to 3/4, a one-card step.
        if(index == 0) {
            index = pages.Count - 2;
            scrollView.GetComponent<ScrollRect>().horizontalNormalizedPosition = 1;
        } else if(index == pages.Count - 1) {
            index = 1;
            scrollView.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0;
        }

        currentPageIndex = index;

        // Every card's video and sequence restarts, not only the newly selected card's.
        foreach(var item in readingAssessmentImageSequencers) {
            item.ReStart();
        }

        foreach(var item in proficiantImageSequencers) {
            item.ReStart();
        }
        
        targetNormalizedScrollPosition = (index) / (pages.Count - 1f);
    }

    /// <summary>
    /// Switches every card, both first and proficient displays, to gaze plot. OnHeatMapButtonSelect
    /// is its counterpart.
    /// </summary>
    public void OnGazePlotButtonSelect() {
        foreach(var item in readingAssessmentImageSequencers) {
             item.mapToggle = false;
        }

        foreach(var item in proficiantImageSequencers) {
             item.mapToggle = false;
        }
    }

    public void OnHeatMapButtonSelect() {
        foreach(var item in readingAssessmentImageSequencers) {
             item.mapToggle = true;
        }

         foreach(var item in proficiantImageSequencers) {
             item.mapToggle = true;
        }
    }

    public void init() {
        // Cards are half the width from GetComponentInParent, which checks this object first, plus
        // stretchWidth. A width of 800 with stretchWidth 0 gives 400-wide cards and a 1200-wide
        // view showing three cards.
        pageWidth = (GetComponentInParent<RectTransform>().sizeDelta.x + stretchWidth) / 2f;
        // The content leaves one spare card width on each side.
        contentRect.sizeDelta = new Vector2((pages.Count + 2) * pageWidth, contentRect.sizeDelta.y);
        scrollView.sizeDelta = new Vector2(pageWidth*3f, scrollView.sizeDelta.y);
        readingAssessmentImageSequencers = new List<ReadingAssessmentImageSequencer>();
        proficiantImageSequencers = new List<ReadingAssessmentImageSequencer>();

        for (int i = 0; i < pages.Count; i++)
        {
            // Card i sits (i - Count/2) widths from the center, shifted half a width when the
            // count is even. Five pages sit at -2 to 2 widths, and four pages at -1.5 to 1.5.
            float centerOffset = pages.Count % 2 == 0? pageWidth/2f : 0;
            GameObject instance = Instantiate(horizontalCarouselPrefab, contentRect);
            instance.GetComponent<GazeAwareCarouselPrefab>().index = i;
            instance.GetComponent<GazeAwareCarouselPrefab>().OnSelect.AddListener(OnCarouselPrefabSelect);
            instance.GetComponent<RectTransform>().anchoredPosition = new Vector2((i - (pages.Count/2))*pageWidth + centerOffset, 0);
            instance.GetComponent<RectTransform>().sizeDelta = new Vector2(pageWidth, instance.GetComponent<RectTransform>().sizeDelta.y);
            // The first sequencer in the card gets the page's videos and sprites. The second gets
            // the proficient sprites only when the page has some.
            ReadingAssessmentImageSequencer[] graphicDisplays = instance.GetComponentsInChildren<ReadingAssessmentImageSequencer>();

            graphicDisplays[0].heatMapImageSequence = pages[i].heatMapSprites;
            graphicDisplays[0].gazePlotImageSequence = pages[i].gazePlotSprites;

            graphicDisplays[0].heatMapVideoClipPath = pages[i].heatMapVideoClipPath;
            graphicDisplays[0].gazePlotVideoClipPath = pages[i].gazePlotVideoClipPath;
            
            graphicDisplays[0].mapToggle = false;
            
            readingAssessmentImageSequencers.Add(graphicDisplays[0]);

            // Pages without proficient sprites turn off the card's slider and add nothing to the
            // proficient list.
            if(pages[i].proficientHeatMapSprites.Count == 0 && pages[i].proficientGazePlotSprites.Count == 0) {
                instance.GetComponent<GazeAwareCarouselPrefab>().useSlider = false;
            } else {
                graphicDisplays[1].heatMapImageSequence = pages[i].proficientHeatMapSprites;
                graphicDisplays[1].gazePlotImageSequence = pages[i].proficientGazePlotSprites;
                
                graphicDisplays[1].mapToggle = false;

                proficiantImageSequencers.Add(graphicDisplays[1]);
            }
        }

        // Update indexes these arrays by child position, so contentRect must hold only these
        // cards.
        targetScales = new Vector3[pages.Count];
        refScales = new Vector3[pages.Count];

        // Opens on the first real page, index 1 of the padded list.
        scrollView.GetComponent<ScrollRect>().horizontalNormalizedPosition = targetNormalizedScrollPosition = 1f/(pages.Count - 1f);
    }
}
