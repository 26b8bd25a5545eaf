/*
 * Builds a scrollable grid of car buttons inside a viewport and a header slider, with an optional
 * sorting control above the grid. Setup creates the layout and the sorting widget, then FillGrid
 * builds either one grid or one grid per body category from the car list. FillGrid reuses buttons
 * cached by car UID and spacers from a pool. UpdateSorting and UpdateCarsInventory deactivate
 * those buttons and spacers, destroy the grids and headers, reset the spacer index and call
 * FillGrid again, so a car keeps its button across rebuilds. The overlay methods find buttons by
 * car UID and ignore null or unknown cars.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class WidgetCarInventory : MetroWidget
{
    /// <summary>
    /// Button cache keyed by car UID. Entries are added but never removed, and rebuilds only
    /// deactivate them.
    /// </summary>
    private Dictionary<string, WidgetButtonCar> _btns;
    /// <summary>
    /// Spacer pool. _emptySpacersIndex counts how many spacers the current fill has handed out, and
    /// UpdateCarsInventory resets it to 0.
    /// </summary>
    private List<MetroSpacer> _emptySpacers;
    /// <summary>
    /// Unsorted copy of the list last passed to FillGrid, including null or invalid entries.
    /// UpdateSorting and AddXPBonusBadges look cars up in it.
    /// </summary>
    private List<CarProfile> _currentInventory;
    private int _emptySpacersIndex;

    /// <summary>
    /// Grids and category headers now in the slider. Rebuilds destroy them and clear both lists.
    /// </summary>
    private List<MetroGrid> _grids;
    private List<MetroWidget> _headers;
    private MetroHeaderSlider _slider;
    private MetroViewport _viewport;
    /// <summary>
    /// Header placed by SetHeader at slider index 0.
    /// </summary>
    private MetroWidget _header;
    /// <summary>
    /// Created once by CreateAddCarButton and reused on later fills.
    /// </summary>
    private MetroButton _btnAddCar;

    /// <summary>
    /// Null when sorting is off. UpdateSorting then returns early and FillGrid keeps the input
    /// order.
    /// </summary>
    private CarProfileOrderingState _sortingState;
    /// <summary>
    /// Read when a button is clicked, so it can be set after the buttons exist.
    /// </summary>
    private Action<CarProfile> _onBtnClick;

    private Direction _direction;
    /// <summary>
    /// Size of the grid being built, set by SetRowsAndCols. _minCols and _minRows are the lower
    /// limits it uses.
    /// </summary>
    private int _nbCols;
    private int _nbRows;
    private int _minRows;
    private int _minCols;
    private int _viewportLayer;
    private bool _overflowColorized;
    private bool _addCarBtnShown;

    /// <summary>
    /// Takes effect on the next FillGrid; buttons already shown keep their color.
    /// </summary>
    public void SetOverflowColorized(bool overflowColorized)
    {
        _overflowColorized = overflowColorized;
    }

    /// <summary>
    /// Takes effect on the next FillGrid.
    /// </summary>
    public void SetAddCarBtnShown(bool addCarBtnShown)
    {
        _addCarBtnShown = addCarBtnShown;
    }

    /// <summary>
    /// Overload with sorting off, no overflow tint and no add-car button.
    /// </summary>
    public static WidgetCarInventory Create(IEnumerable<CarProfile> cars,
                                          Direction direction,
                                          int layer,
                                          int minCols,
                                          int minRows)
    {
        return Create(cars, direction, layer, minCols, minRows, false, string.Empty);
    }

    public static WidgetCarInventory Create(IEnumerable<CarProfile> cars,
        Direction direction,
        int layer,
        int minCols,
        int minRows,
        bool useSorting,
        string sortingDataId,
        bool overflowColorize = false,
        bool addCarShown = false)
    {
        // Creates a new GameObject for the component, and Setup then builds its content.
        GameObject go = new GameObject(typeof(WidgetCarInventory).ToString());
        WidgetCarInventory widget = go.AddComponent<WidgetCarInventory>();
        return widget.Setup(cars, direction, layer, minCols, minRows, useSorting, sortingDataId, overflowColorize, addCarShown);
    }

    /// <summary>
    /// Zero and negative values are ignored. The new value is used by the next FillGrid.
    /// </summary>
    public void SetMinRows(int minRows)
    {
        if (minRows > 0)
        {
            _minRows = minRows;
        }
    }

    public void SetMinCols(int minCols)
    {
        if (minCols > 0)
        {
            _minCols = minCols;
        }
    }

    /// <summary>
    /// Returns the slider pivot's local position, which SetSliderPosition can restore. Returns zero
    /// when there is no slider.
    /// </summary>
    public Vector3 GetSliderPosition()
    {
        if (_slider != null)
        {
            return _slider.Pivot.localPosition;
        }

        return Vector3.zero;
    }

    public void SetSliderPosition(Vector3 pos)
    {
        if (_slider != null)
        {
            _slider.Pivot.localPosition = pos;
        }
    }

    /// <summary>
    /// Initializes the collections and flags, then adds the viewport and slider and the optional
    /// sorting widget. It ends with the first FillGrid, so every other member depends on it having
    /// run.
    /// </summary>
    private WidgetCarInventory Setup(IEnumerable<CarProfile> cars,
        Direction direction,
        int layer,
        int minCols,
        int minRows,
        bool useSorting,
        string sortingDataId, bool overflowColorize, bool addCarBtnShown)
    {
        _btns = new Dictionary<string, WidgetButtonCar>();
        _emptySpacers = new List<MetroSpacer>();
        _emptySpacersIndex = 0;
        _minCols = minCols;
        _minRows = minRows;
        _direction = direction;
        _viewportLayer = layer;
        _overflowColorized = overflowColorize;
        _addCarBtnShown = addCarBtnShown;

        MetroLayout layout = MetroLayout.Create(Direction.vertical);
        Add(layout);

        _viewport = MetroViewport.Create(layer);
        layout.Add(_viewport);

        float buffer = 6.5f;
        _slider = MetroHeaderSlider.Create(direction, buffer, false);

        _viewport.Add(_slider);

        // The sorting state is created from sortingDataId. The ordering widget calls UpdateSorting
        // whenever the user changes the order or the grouping.
        if (useSorting)
        {
            _sortingState = CarProfileOrderingState.Create(sortingDataId);

            List<CarProfileOrdering> options = new List<CarProfileOrdering>();
            options.Add(CarProfileOrdering.Speed);
            options.Add(CarProfileOrdering.Level);
            options.Add(CarProfileOrdering.SellValue);
            options.Add(CarProfileOrdering.Rating);

            MetroWidget sortingWidget = WidgetCarOrdering.Create(_sortingState, options,
                UpdateSorting, true);
            sortingWidget.SetFixedSize(1.04f);
            _slider.Add(sortingWidget);              
            // Moves the slider pivot on y by the sorting widget's fixed size.
            _slider.Pivot.localPosition += new Vector3(0, sortingWidget.FixedSize, 0);
        }

        // Must exist before FillGrid, which adds to both lists.
        _grids = new List<MetroGrid>();
        _headers = new List<MetroWidget>();

        FillGrid(cars);

        return this;
    }

    /// <summary>
    /// Removes and destroys the previous header and inserts the new one at index 0, ahead of the
    /// sorting widget and the grids. Null only clears the header, and nothing happens without a
    /// slider.
    /// </summary>
    public void SetHeader(MetroWidget header)
    {
        if (_slider != null)
        {
            if (_header != null)
            {
                _header.Remove().Destroy();
            }

            if (header != null)
            {
                _slider.Insert(0, header);
            }

            _header = header;
        }
    }

    public void SetViewportPadding(float pX, float pY)
    {
        if(_viewport != null)
        {
            _viewport.SetPadding(pX, pY);
        }
    }

    public void SetSliderEnable(bool enable)
    {
        // Unity's bool conversion of the object, which is false for a destroyed slider as well as
        // for null.
        if (_slider)
        {
            _slider.SetScrollingEnabled(enable);
        }
    }

    /// <summary>
    /// Rebuilds from the cars whose buttons are active, which are those placed by the last fill,
    /// and maps each UID back to its profile. The order of the collected list doesn't matter,
    /// because FillGrid sorts it again with the new comparer.
    /// </summary>
    public void UpdateSorting(CarProfileOrderingState state)
    {
        if (_sortingState == null) return;

        _sortingState = state;
        
        List<CarProfile> currentInventory = new List<CarProfile>();
        foreach (KeyValuePair<string, WidgetButtonCar> kvp in _btns)
        {
            if(kvp.Value.gameObject.activeSelf)
            {
                CarProfile carProfile = _currentInventory.Find(c => c != null && c.GetUID().Equals(kvp.Key));
                if(carProfile != null) currentInventory.Add(carProfile);
            }
        }

        UpdateCarsInventory(currentInventory);
    }

    /// <summary>
    /// c must be non-null because its UID is read. Returns null when no button was ever made for
    /// that UID.
    /// </summary>
    public WidgetButtonCar GetButtonCar(CarProfile c)
    {
        if(_btns.ContainsKey(c.GetUID()))
        {
            return _btns[c.GetUID()];
        }

        return null;
    }
       
    /// <summary>
    /// A cached button is reactivated, and it gets a repair overlay when CarManager reports the car
    /// broken. Otherwise a new button is created and registered under the UID, and its click
    /// forwards c to whatever _onBtnClick holds at click time.
    /// </summary>
    private WidgetButtonCar CreateButtonCar(CarProfile c)
    {
        WidgetButtonCar wbc = GetButtonCar(c);
        // ReferenceEquals skips Unity's overloaded null check, so any cached entry counts as
        // present.
        if(!ReferenceEquals(null, wbc))
        {
            wbc.SetActive(true);

            if (AutoSingleton<CarManager>.Instance.IsCarBroken(c))
            {
                wbc.AddRepairOverlay(true);
            }
        }
        else
        {
            wbc = WidgetButtonCar.Create(c);
            wbc.OnButtonClicked += () => { if (_onBtnClick != null) _onBtnClick(c); };
            _btns.Add(c.GetUID(), wbc);
        }

        return wbc;
    }

    public void SetButtonAction(Action<CarProfile> btnClick)
    {
        _onBtnClick = btnClick;
    }

    /// <summary>
    /// Returns the next pooled spacer, or creates one when the pool is used up. For example, with
    /// index 2 and 2 spacers a new one is created and added; with index 1 and 3 spacers, spacer [1]
    /// is reactivated.
    /// </summary>
    private MetroSpacer CreateEmptyGridSpacer()
    {
        MetroSpacer spacer = null;
        if (_emptySpacersIndex == _emptySpacers.Count)
        {
            spacer = MetroSpacer.Create();
            spacer.SetConstraint(MetroConstraint.Square);
            spacer.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9EmptySlot));
            spacer.SetPadding(0.05f);
            _emptySpacers.Add(spacer);
        }
        else
        {
            spacer = _emptySpacers[_emptySpacersIndex];
            spacer.gameObject.SetActive(true);
        }

        _emptySpacersIndex++;

        return spacer;
    }

    /// <summary>
    /// Sorts a copy of the cars, then makes one pass per category, or a single pass when not
    /// grouping. Each pass puts matching cars into a new grid, sizes the grid and pads it with
    /// spacers. Grids that got cars are added to the slider, and the add-car button goes in last,
    /// before a single reflow.
    /// </summary>
    private void FillGrid(IEnumerable<CarProfile> cars)
    {
        // Saved before sorting, so _currentInventory keeps the caller's order.
        _currentInventory = new List<CarProfile>(cars);
        int nbCategories = 1;
        // Garage capacity, used for the overflow tint and to decide whether empty slots are shown.
        int capacity = AutoSingleton<CarManager>.Instance.GetCarInventoryCapacity();
        bool byCategory = _sortingState != null && _sortingState.GroupByCategory;

        if(_sortingState != null)
        {
            List<CarProfile> sortedCars = new List<CarProfile>(cars);
            sortedCars.Sort(_sortingState.Comparer);
            cars = sortedCars;

            // Categories are matched by comparing (int)Category with the pass index.
            if(byCategory) nbCategories = (int)BodyCategory.count;
        }

        for (int catIndex = 0; catIndex < nbCategories; catIndex++)
        {
            // The real column and row counts are applied by grid.Setup further down.
            MetroGrid grid = MetroGrid.Create(100, 100);
            int nbCarsInGrid = 0;
            // Each pass walks the whole sorted list. Null cars and invalid bodies are skipped, and
            // when grouping, so are cars of other categories.
            foreach (CarProfile c in cars)
            {
                if ((c != null) && (c.GetBodyConfig().BodyID != BodyConfig.Invalid.BodyID))
                {
                    if (byCategory && ((int) c.GetBodyConfig().Category != catIndex))
                        continue;

                    WidgetButtonCar wbc = CreateButtonCar(c);
                    UpdateBottomInfo(wbc);
                    wbc.SetPadding(0.050f);
                    wbc.SetLayer(_viewportLayer);
                    grid.Add(wbc);
                    nbCarsInGrid++;

                    if (_overflowColorized)
                    {
                        // Only ungrouped grids are tinted. With a capacity of 10 and 12 cars, the
                        // 11th and 12th buttons get the overflow color.
                        wbc.SetColor(nbCarsInGrid > capacity && !byCategory ?
                            MenuSkin.ColorGarageSlotOverflow:
                            Color.white);
                    }
                    else
                    {
                        wbc.SetColor(Color.white);
                    }
                }
            }

            // A category with no cars gets neither a grid nor a header.
            if (nbCarsInGrid > 0)
            {
                if (byCategory)
                {
                    MetroLabel header = MetroLabel.Create(BodyDatabase.GetBodyCategoryString((BodyCategory) catIndex));
                    header.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9Header));
                    header.SetPadding(1f, 0.05f);
                    header.SetMass(0.5f);
                    _headers.Add(header);

                    _slider.Add(header);
                }

                _grids.Add(grid);

                SetRowsAndCols(byCategory,nbCarsInGrid);

                grid.Setup(_nbCols, _nbRows);
                // Free cells are filled with spacers only when the inventory is below capacity and
                // not grouped. For example, vertical with 4 columns, minRows 3 and 5 cars gives 3
                // rows, or 12 cells, and 7 spacers. The count includes null and invalid entries.
                if (_currentInventory.Count < capacity && !byCategory)
                {
                    while (!grid.IsFull())
                    {
                        grid.Add(CreateEmptyGridSpacer());
                    }
                }

                _slider.Add(grid);
                // Height is the per-row car height times the row count.
                grid.SetFixedSize(MenuSkin.CarWidgetFixedHeight * grid.NbRows);
            }
            else
            {
                grid.Destroy();
            }
        }

        // Goes into the last grid built in this fill.
        if (_addCarBtnShown && _grids != null && _grids.Count > 0)
        {
            // Add it in the first empty slot
            MetroGrid lastGrid = _grids[_grids.Count - 1];
            bool hasSpacer = false;
            int childIndex = 0;
            // The first spacer is removed and deactivated, which leaves it in the pool for reuse,
            // and the button is inserted at its position.
            foreach (MetroWidget child in lastGrid.GetChilds())
            {
                if (child is MetroSpacer)
                {
                    child.Remove().gameObject.SetActive(false);
                    lastGrid.Insert(childIndex, CreateAddCarButton());
                    hasSpacer = true;
                    break;
                }
                childIndex++;
            }

            // No empty slot: append it, adding a row when the grid is full
            if (!hasSpacer)
            {
                // A row is added only when every cell of the grid is taken.
                if (lastGrid.IsFull())
                {
                    // _nbRows still holds the value SetRowsAndCols set for this last grid, because
                    // later passes only call it when they keep a grid. The grid grows by one row
                    // and its height is updated to match.
                    lastGrid.Setup(_nbCols, _nbRows + 1);
                    lastGrid.SetFixedSize(MenuSkin.CarWidgetFixedHeight * lastGrid.NbRows);
                }
                // When the grid is not full, for example a grouped grid with a partial row, the
                // button takes the next free cell.
                lastGrid.Add(CreateAddCarButton());
            }
        }

        _slider.Reflow();
    }

    /// <summary>
    /// Built on the first call and returned again on later calls. Clicking it opens the car
    /// products page under the shop tab.
    /// </summary>
    private MetroWidget CreateAddCarButton()
    {
        if (_btnAddCar == null)
        {
            _btnAddCar = MetroButton.Create(new MetroStyleMenuButton(Color.gray, MenuSkin.FontSmall));
            _btnAddCar.OnButtonClicked += () => MenuContainer.Instance.AddContent(
                MenuShopProducts.Create("car", null),
                WidgetTabsBar.Tabs.shop, true);
            _btnAddCar.SetConstraint(MetroConstraint.Square);
            _btnAddCar.SetPadding(0.05f);

            MetroLayout ml = MetroLayout.Create(Direction.vertical);
            _btnAddCar.Add((ml));
            ml.Add(MetroSpacer.Create());
            MetroIcon icon = MetroIcon.Create(MenuSpriteID.ICONADDCARS);
            icon.SetMass(1.45f);
            ml.Add(icon);
            ml.Add(MetroLabel.Create("txt_menuGarageAddCarBtn").SetFont(MenuSkin.FontSmall));
        }
        _btnAddCar.enabled = true;
        return _btnAddCar;
    }

    /// <summary>
    /// Speed, Level and SellValue show their value on the button, and any other ordering, such as
    /// Rating, shows none. With sorting off the button is left unchanged.
    /// </summary>
    private void UpdateBottomInfo(WidgetButtonCar wbc)
    {
        if (_sortingState != null)
        {
            if (_sortingState.Ordering == CarProfileOrdering.SellValue)
            {
                wbc.ShowBottomInfo(WidgetCar.BottomInfo.Value);
            }
            else if (_sortingState.Ordering == CarProfileOrdering.Level)
            {
                wbc.ShowBottomInfo(WidgetCar.BottomInfo.Level);
            }
            else if (_sortingState.Ordering == CarProfileOrdering.Speed)
            {
                wbc.ShowBottomInfo(WidgetCar.BottomInfo.Speed);
            }
            else
            {
                wbc.ShowBottomInfo(WidgetCar.BottomInfo.None);
            }          
        }
    }

    /// <summary>
    /// Vertical grids fix the column count at _minCols and grow rows, which are at least _minRows,
    /// or at least 1 when grouped. For example, grouped with 4 columns and 5 cars gives max(1,
    /// ceil(1.25)) = 2 rows. Horizontal grids fix rows and grow columns: with minRows 2, minCols 3
    /// and 7 ungrouped cars, columns = max(3, ceil(3.5)) = 4.
    /// </summary>
    private void SetRowsAndCols(bool byCategory, int count)
    {
        if (_direction == Direction.vertical)
        {
            _nbCols = _minCols;
            _nbRows = Mathf.Max(byCategory ? 1 : _minRows, Mathf.CeilToInt((float)count / _nbCols));
        }
        else
        {
            _nbRows = _minRows;
            _nbCols = Mathf.Max(byCategory ? 1 : _minCols, Mathf.CeilToInt((float)count / _nbRows));
        }
    }

    /// <summary>
    /// Every cached button is taken out of each grid and deactivated, pooled spacers in the grid
    /// are deactivated, and the grid is destroyed. Headers are then destroyed, the spacer index is
    /// reset so the pool is reused from its start, and FillGrid runs with the new cars.
    /// </summary>
    public void UpdateCarsInventory(IEnumerable<CarProfile> cars)
    {
        foreach (MetroGrid grid in _grids)
        {
			List<string> uids = new List<string>(_btns.Keys);
			foreach(string uid in uids)
			{
				grid.Remove(_btns[uid]);
                _btns[uid].SetActive(false);
			}

            foreach (MetroSpacer spacer in _emptySpacers)
            {
                if (grid.GetChilds().Contains(spacer))
                {
                    grid.Remove(spacer);
                    spacer.gameObject.SetActive(false);
                }
            }
            grid.Remove().Destroy();
        }

        _headers.ForEach(h => h.Remove().Destroy());
        _emptySpacersIndex = 0;

        _headers.Clear();
        _grids.Clear();

        FillGrid(cars);
    }

    /// <summary>
    /// This and the other per-car overlay methods do nothing for a null car or a UID with no
    /// button.
    /// </summary>
    public void ClearOverlayOnCar(CarProfile car)
    {
        if(car != null && _btns.ContainsKey(car.GetUID()))
        {
            WidgetButtonCar btn = _btns[car.GetUID()];
            if (btn != null)
            {
                btn.ClearOverlay();
            }
        }
    }

    public void DisableCarButton(CarProfile car)
    {
        if(car != null && _btns.ContainsKey(car.GetUID()))
        {
            WidgetButtonCar btn = _btns[car.GetUID()];
            if (btn != null)
            {
                btn.AddDisabledOverlay(_viewportLayer);
            }
        }
    }

    public void EnableCarButton(CarProfile car)
    {
        if(car != null && _btns.ContainsKey(car.GetUID()))
        {
            WidgetButtonCar btn = _btns[car.GetUID()];
            if (btn != null)
            {
                btn.RemoveDisabledOverlay();
            }
        }
    }

    public void EnableCarButtons()
    {
        foreach (WidgetButtonCar btn in _btns.Values)
        {
            btn.RemoveDisabledOverlay();
        }
    }

    public void ClearOverlays()
    {
        foreach(WidgetButtonCar btn in _btns.Values)
        {
            btn.ClearOverlay();
            btn.ClearXPOverlay();
        }
    }

    public void AddSelectOverlayOnCar(CarProfile car, string text)
    {
        if(car != null && _btns.ContainsKey(car.GetUID()))
        {
            WidgetButtonCar btn = _btns[car.GetUID()];
            if (btn != null)
            {
                btn.AddInUseOverlay(text, _viewportLayer);
            }
        }
    }

    public void AddXPBonusOverlayOnCar(CarProfile car,float percentage)
    {
        if(car != null && _btns.ContainsKey(car.GetUID()))
        {
            WidgetButtonCar btn = _btns[car.GetUID()];
            if (btn != null)
            {
                btn.AddXPBonusOverlay(percentage, _viewportLayer);
            }
        }
    }

    /// <summary>
    /// Badges each car in the inventory whose fuse match factor with baseCar is above the
    /// configured no-match factor, which defaults to 1.
    /// </summary>
    public void AddXPBonusBadges(CarProfile baseCar)
    {
        CarManager carManager = AutoSingleton<CarManager>.Instance;

        foreach (CarProfile car in _currentInventory)
        {
            float noMatchXPFactor = Databases.KeyValueDB.Get(KeyValues.FUSE_NO_MATCH_FACTOR, 1f);
            if (car != null && carManager.GetFuseMatchFactor(baseCar, car) > noMatchXPFactor)
            {
                AddXPBonusBadgeOnCar(car);
            }
        }

    }

    private void AddXPBonusBadgeOnCar(CarProfile car)
    {
        // A car in _currentInventory with no button, such as an invalid-body entry, gets no badge.
        WidgetButtonCar btn = _btns.ContainsKey(car.GetUID()) ? _btns[car.GetUID()] : null;
        if (btn != null)
        {
            btn.AddXPBonusBadge(_viewportLayer);
        }
    }
}
