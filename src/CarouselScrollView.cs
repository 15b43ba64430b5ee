/*
 * A scroll view that keeps the selected carousel index in a shared context. Awake routes position
 * updates from the position controller to UpdatePosition and installs a context whose selection
 * callback scrolls to the chosen cell over 0.4 s. ScrollToNext advances the selection, either
 * wrapping or stopping at the last cell, and UpdateData replaces the cells.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;

public class CarouselScrollView : FancyScrollView<ScrollCell, CarouselScrollContext>
{
    [SerializeField] ScrollPositionController scrollPositionController;

    void Awake()
    {
        scrollPositionController.OnUpdatePosition(p => UpdatePosition(p, false));
        SetContext(new CarouselScrollContext { OnCellSelected = OnCellSelected });
    }

    private void OnCellSelected(CarouselScrollViewCell cell)
    {
        scrollPositionController.ScrollTo(cell.DataIndex, 0.4f);
        Context.SelectedIndex = cell.DataIndex;
    }

    public void ScrollToNext(bool loop = true)
    {
        // With no cells there is nothing to select, and the modulo below would divide by zero.
        if (cellData.Count == 0) return;
        int selectedIndex = Context.SelectedIndex + 1;
        if (loop)
        {
            // Wraps around. For example, with 5 cells and index 4 selected, 5 % 5 gives 0.
            selectedIndex %= cellData.Count;
        }
        else if (selectedIndex >= cellData.Count)
        {
            selectedIndex = cellData.Count - 1;
        }

        scrollPositionController.ScrollTo(selectedIndex, 0.4f);
        Context.SelectedIndex = selectedIndex;
    }

    public void UpdateData(List<ScrollCell> data)
    {
        cellData = data;
        // The controller needs the new count before the contents are rebuilt.
        scrollPositionController.SetDataCount(cellData.Count);
        UpdateContents();
    }
}

/// ScrollView Context
public class CarouselScrollContext
{
    /// <summary>
    /// Set in Awake; cells call it when their gaze component reports a selection.
    /// </summary>
    public Action<CarouselScrollViewCell> OnCellSelected;
    public int SelectedIndex;
}
