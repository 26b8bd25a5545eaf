/*
 * Shows a row of sort buttons, one per ordering option, and an optional group-by-category toggle.
 * Each change goes through UpdateSortingState. There, a change of ordering applies that ordering's
 * saved direction, while a change of direction is stored in a per-ordering preference kept as JSON
 * in a persistent string. The method then refreshes the buttons, saves the state and passes it to
 * the callback, such as WidgetCarInventory.UpdateSorting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WidgetCarOrdering : MetroWidget
{
    private CarProfileOrderingDirectionPref _deckOrderingDirectionPref;
    /// <summary>
    /// Persistent store for the per-ordering direction preference, loaded on each Setup.
    /// </summary>
    private PersistentString _deckOrderingDirectionPrefProfile = new PersistentString("_carProfileOrderingDirectionPref");

    private List<WidgetCarOrderingButton> _orderingButtons;
    private CarProfileOrderingState _sortingState;
    private Action<CarProfileOrderingState> _onUpdateSortingState;

    public static MetroWidget Create(CarProfileOrderingState sortingState, List<CarProfileOrdering> options,
        Action<CarProfileOrderingState> onUpdateSortingState, bool offerGrouping)
    {
        GameObject go = new GameObject(typeof(WidgetCarOrdering).ToString());
        go.transform.localPosition = Vector3.zero;
        WidgetCarOrdering widget = go.AddComponent<WidgetCarOrdering>();

        return widget.Setup(sortingState, options, onUpdateSortingState, offerGrouping);
    }

    public WidgetCarOrdering Setup(CarProfileOrderingState sortingState, List<CarProfileOrdering> options,
        Action<CarProfileOrderingState> onUpdateSortingState, bool offerGrouping)
    {
        ChangeStyle(MetroStyle.DefaultLayout);

        _deckOrderingDirectionPref = CarProfileOrderingDirectionPref.FromJson(_deckOrderingDirectionPrefProfile.Get());

        _sortingState = sortingState;
        _onUpdateSortingState = onUpdateSortingState;
      
        MetroLayout layout = MetroLayout.Create(Direction.vertical);
        layout.SetPadding(0.07f);
        Add(layout);

        MetroLayout orderingButtonsLayout = MetroLayout.Create(Direction.horizontal);
        layout.Add(orderingButtonsLayout);

        _orderingButtons = new List<WidgetCarOrderingButton>();
        foreach (CarProfileOrdering option in options)
        {
            WidgetCarOrderingButton button = WidgetCarOrderingButton.Create(this, option, sortingState);
            _orderingButtons.Add(button);
            orderingButtonsLayout.Add(button);
        }

        // The toggle calls the lambda to build its content, with isSetup true for the initial
        // build. On later calls it changes the grouping and passes the state through
        // UpdateSortingState. The ordering stays the same, so that call stores the current
        // direction again.
        if (offerGrouping)
        {
            MetroLayout grouping = MetroLayout.Create(Direction.horizontal);
            layout.Add(grouping);

            MetroButtonToggle groupByCategoryToggle = MetroButtonToggle.Create(new MetroStyleOrderingButton(false),
                _sortingState.GroupByCategory, (isSetup, on) =>
            {
                MetroLabel text = MetroLabel.Create(new MetroStyleOrderingButton(false), "txt_carOrderingGroup");
                MetroLayout textLayout = MetroLayout.Create(Direction.horizontal);
                text.Add(textLayout);

                textLayout.Add(MetroIcon.Create(on ? MenuSpriteID.ICONCHECKBOXGREENCHECKMARK : MenuSpriteID.ICONCHECKBOXEMPTY));
                textLayout.Add(MetroSpacer.Create(3f));

                if (!isSetup)
                {
                    UpdateSortingState(_sortingState.ChangeOrderingByGroup(on));
                }

                return text;
            });

            grouping.Add(groupByCategoryToggle);
            grouping.Add(MetroSpacer.Create());
        }

        return this;
    }

    /// <summary>
    /// When the ordering changes, the incoming direction is replaced by the saved preference for
    /// the new ordering. Otherwise the direction is stored as that ordering's preference. For
    /// example, with Level active, clicking Speed applies Speed's saved direction, and clicking
    /// Speed again inverts it and saves the result.
    /// </summary>
    public void UpdateSortingState(CarProfileOrderingState sortingState)
    {
        CarProfileOrderingState previousState = _sortingState;
        _sortingState = sortingState;

        if(previousState.Ordering != _sortingState.Ordering)
        {
            // use the saved direction preference of the new ordering
            bool prefDescending = _deckOrderingDirectionPref.Get(_sortingState.Ordering);
            _sortingState = _sortingState.ChangeSortDirection(prefDescending);
        }
        else
        {
            // Save the new direction preference
            _deckOrderingDirectionPref.Set(_sortingState.Ordering, _sortingState.Descending);
            _deckOrderingDirectionPrefProfile.Set(_deckOrderingDirectionPref.ToJsonData().toJson());
        }

        foreach(WidgetCarOrderingButton button in _orderingButtons)
        {
            button.Refresh(_sortingState);
            button.SetLayer(GetLayer());
            // Runs once per button, inside the loop.
            Refresh(); // need to refresh the parents for the updated width to be taken in account
        }

        // The state is saved before the callback rebuilds the inventory with it.
        _sortingState.Save();

        if (_onUpdateSortingState != null)
        {
            _onUpdateSortingState(_sortingState);
        }
    }
}
