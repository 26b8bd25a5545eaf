/*
 * Builds the showroom page: a framed inventory grid above a one-unit-high row that holds a
 * car-count label and a leaderboard button. Setup creates these widgets once. While the component
 * is enabled, it listens to the profile's showroom inventory. Each change refreshes the grid, has
 * the container rebuild the navigation header, and rebuilds the count label inside _progress.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuShowroom : MenuContent {
	private WidgetCarShowroomInventory _carInventoryLayout;
	private MetroSpacer _progress;

	#region Creation
	public static MenuShowroom Create() {
		GameObject go = new GameObject("MenuShowroom");
		return go.AddComponent<MenuShowroom>().Setup();
	}

	#endregion

	#region Navigation

	public override MetroWidget Navigation() {
		CarManager cm = AutoSingleton<CarManager>.Instance;
		// The header divides by every ranked body, while UpdateProgress leaves out garage-category
		// bodies. With 40 ranked bodies of which 3 are garage, the header reads "7/40" and the
		// progress label uses 37.
		string garageCount = string.Format("{0}/{1}", cm.GetShowroomInventoryCount(), Databases.BodyDB.GetConfigsRanked().Count);
		MetroLabel garageCountLabel = MetroLabel.Create(MetroStyle.HeaderInfo, garageCount);
		return TitleWithBackButton("txt_navigationMuseum", garageCountLabel);
	}

	public override void OnBackButton() {
		MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.garage);
	}

	#endregion

	#region Component

	void OnEnable() {
		AutoSingleton<GameStateLocalManager>.Instance.State.Profile.ShowroomInventory.AddChangeListener(OnCarInventoryChange);
	}

	void OnDisable() {
		// Listener removal is attempted only when the state manager exists.
		if (AutoSingleton<GameStateLocalManager>.IsCreated()) {
			AutoSingleton<GameStateLocalManager>.Instance.State.Profile.ShowroomInventory.RemoveChangeListener(OnCarInventoryChange);
		}
	}

	public MenuShowroom Setup() {
		MetroLayout root = MetroLayout.Create(Direction.vertical);
		Add(root);

		_carInventoryLayout = WidgetCarShowroomInventory.Create();
		_carInventoryLayout.ChangeStyle(MetroStyle.FramedLayout);
		root.Add(_carInventoryLayout);


		MetroLayout layout = MetroLayout.Create(Direction.horizontal);
		root.Add(layout);
		// The progress row gets a fixed size of 1, so the inventory grid above it takes the
		// remaining height of the vertical root.
		layout.SetFixedSize(1f);
		
		MetroWidget progressBar = CreateGarageProgressLayout();
		progressBar.SetPadding(0.1f);
		layout.Add(progressBar);

		return this;
	}


	/// <summary>
	/// The grid is refreshed first, then the header count, then the progress label. All three read
	/// the same inventory state.
	/// </summary>
	private void OnCarInventoryChange(ShowroomInventory inventory, object context) {
		_carInventoryLayout.RefreshInventory(inventory);
		MenuContainer.Instance.UpdateNavigation();
		UpdateProgress();
	}

	#endregion
	#region ProgressBar

	void UpdateProgress() {
		// Clearing first makes repeated calls replace the count label instead of stacking a new
		// one on each inventory change.
		_progress.Clear();
		MetroLayout layout = MetroLayout.Create(Direction.horizontal);
		layout.SetPadding(1f, 0f);
		_progress.Add(layout);
			
		List<BodyConfig> cars = Databases.BodyDB.GetConfigsRanked();
		// Garage-category bodies are removed from the total before formatting. For example, 40
		// ranked bodies with 3 in the garage category give 37.
		cars.RemoveAll(delegate(BodyConfig b) { return b.Category == BodyCategory.garage; });

		MetroLabel countLabel = MetroLabel.Create(string.Format("txt_menuShowroomNbCars".Localize(), AutoSingleton<CarManager>.Instance.GetShowroomInventoryCount(),
		                                                    cars.Count));
		countLabel.SetFont(MenuSkin.FontMedium);
		layout.Add(countLabel);
		// The spacer's content was just swapped, so it is laid out again and its visibility is
		// recomputed.
		_progress.Reflow();
		_progress.RefreshVisibility();
	}

	private MetroWidget CreateGarageProgressLayout() {
		MetroLayout layout = MetroLayout.Create(Direction.horizontal);
		layout.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9DisplayFrame));
		_progress = MetroSpacer.Create();
		layout.Add(_progress);


		MetroButton leaderBoardButton = MetroButton.Create("txt_menuShowroomLeaderboardBtn");
		leaderBoardButton.OnButtonClicked += () => {
			MenuContainer.Instance.AddContent(MenuLeaderboard.Create(LeaderboardType.showroomNbCars, "txt_menuShowroomLeaderboard"), WidgetTabsBar.Tabs.none, true);
		};

		layout.Add(leaderBoardButton);
		// This must come after _progress is assigned above, because UpdateProgress clears and
		// fills that spacer.
		UpdateProgress();

		return layout;
	}

	#endregion
}
