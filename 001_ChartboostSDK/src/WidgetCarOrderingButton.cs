/*
 * Implements one sort button for a single ordering option. Refresh restyles the button,
 * highlighted when its ordering is active, and rebuilds its label, adding a direction arrow to the
 * active one. A click inverts the direction when the button is active and otherwise switches to
 * its ordering. The new state goes to WidgetCarOrdering.UpdateSortingState, which then calls
 * Refresh on every button.
 */
using System;
using UnityEngine;

public class WidgetCarOrderingButton : MetroButton
{
    private WidgetCarOrdering _sortingWidget;
    private CarProfileOrdering _ordering;
    private CarProfileOrderingState _sortingState;

    /// <summary>
    /// Indexed by the ordering's integer value, so the array order has to follow the enum's.
    /// </summary>
    private static string[] _orderingText = {"txt_carOrderingSpeed", "txt_carOrderingLevel", "txt_carOrderingRating", "txt_carOrderingSellValue"};

    /// <summary>
    /// A descending state picks index 0 and an ascending one picks index 1.
    /// </summary>
    static string[] _orderingArrows = {
        MenuSpriteID.ICONARROWUP, MenuSpriteID.ICONARROWDOWN
    };

    private MetroWidget _buttonLayout;

    public static WidgetCarOrderingButton Create(WidgetCarOrdering sortingWidget, CarProfileOrdering ordering, CarProfileOrderingState sortingState)
    {
        GameObject go = new GameObject(typeof(WidgetCarOrderingButton).ToString());
        go.transform.localPosition = Vector3.zero;
        WidgetCarOrderingButton button = go.AddComponent<WidgetCarOrderingButton>();

        return button.Setup(sortingWidget, ordering, sortingState);
    }

    public WidgetCarOrderingButton Setup(WidgetCarOrdering sortingWidget, CarProfileOrdering ordering, CarProfileOrderingState sortingState)
    {
        _sortingWidget = sortingWidget;
        _ordering = ordering;

        Refresh(sortingState);      
        OnButtonClicked += HandleButtonClick;

        return this;
    }

    public void Refresh(CarProfileOrderingState sortingState)
    {
        _sortingState = sortingState;

        bool isHighlighted = _sortingState.Ordering == _ordering;

        MetroStyleOrderingButton style = new MetroStyleOrderingButton(isHighlighted);
        SetStyle(style);

        // A fresh layout replaces the old one in place, and the old one is destroyed. The first
        // call just adds it.
        MetroWidget newButtonLayout = MetroLayout.Create(Direction.horizontal);

        if (_buttonLayout != null)
        {
            _buttonLayout.Replace(newButtonLayout);
            _buttonLayout.Destroy();
        }
        else
        {
            Add(newButtonLayout);
        }

        _buttonLayout = newButtonLayout;

        string localizedText = _orderingText[(int)_ordering].Localize();
        MetroLabel text = MetroLabel.Create(style, localizedText);
        text.SetMass(3f);
        // Labels longer than 8 characters are drawn at 0.85 scale; a 9-character label is the
        // first to shrink.
        text.SetScale(localizedText.Length > 8 ? 0.85f : 1);
        _buttonLayout.Add(text);

        if (isHighlighted)
        {
            MetroIcon icon = MetroIcon.Create(_orderingArrows[sortingState.Descending ? 0 : 1]);
            _buttonLayout.Add(icon);
        }

        _buttonLayout.Reflow();
    }

    /// <summary>
    /// Acts on the state saved by the last Refresh.
    /// </summary>
    private void HandleButtonClick()
    {
        bool isHighlighted = _sortingState.Ordering == _ordering;
        CarProfileOrderingState newSortingState = isHighlighted
            ? _sortingState.InverseSortDirection()
            : _sortingState.ChangeOrdering(_ordering);
        
        _sortingWidget.UpdateSortingState(newSortingState);
    }
}
