/*
 * ITutorial implementations that TutorialManager builds per type. Show displays the tutorial and
 * hands on continuation, which is where the manager records completion; GetButton returns a menu
 * button that replays it, or null when there is no menu entry. Most show a PopupTutorial with
 * title, message, ok label and sprite at scale 1.
 */
using UnityEngine;
using System;

public class FusionTutorial : ITutorial
{
	/// <summary>
	/// continuation goes straight to the popup, so the manager marks fusion complete only when the
	/// popup invokes it.
	/// </summary>
	public void Show( Action continuation ) {
		TutorialManager.ShowTutorialPopup( TutorialType.fusion, 
		                                  "txt_tutorialFusionTitle",
		                                  "txt_tutorialFusionMsg",
		                                  "txt_ok",
		                                  TutorialSpriteID.TUTORIALFUSION,
		                                  1f,
		                                  continuation );
	}
	
	/// <summary>
	/// Each call creates a new button wired to this instance's Show.
	/// </summary>
	public MetroButton GetButton() {
		MetroButton b = MetroButton.Create( new MetroStyleMenuButtonPadded( 0.5f, MenuSkin.ColorButtonYellow, MenuSkin.FontMedium ), "txt_menuTutorialsFusion" );
		// Replays with a no-op continuation, so reopening from this button never changes tutorial
		// state or resumes any flow.
		b.OnButtonClicked += ()=> {
			Show( () => {} );
		};
		return b;
	}
}

/// <summary>
/// Same popup pattern as FusionTutorial, with the repair texts and sprite.
/// </summary>
public class RepairTutorial : ITutorial
{
	public void Show( Action continuation ) {
		TutorialManager.ShowTutorialPopup( TutorialType.repair, 
		                                  "txt_tutorialRepairTitle",
		                                  "txt_tutorialRepairMsg",
		                                  "txt_ok",
		                                  TutorialSpriteID.TUTORIALREPAIR,
		                                  1f,
		                                  continuation );
	}
	public MetroButton GetButton() {
		MetroButton b = MetroButton.Create( new MetroStyleMenuButtonPadded( 0.5f, MenuSkin.ColorButtonYellow, MenuSkin.FontMedium ), "txt_menuTutorialsRepair" );
		b.OnButtonClicked += ()=> {
			Show( () => {} );
		};
		return b;
	}
}

/// <summary>
/// Shown through MaybeShowTutorial while sell is active; OnSellCarOnFullGarage reads that active
/// state to arm sellSequence.
/// </summary>
public class SellTutorial : ITutorial
{
	public void Show( Action continuation ) {
		TutorialManager.ShowTutorialPopup( TutorialType.sell, 
		                                  "txt_tutorialSellTitle",
		                                  "txt_tutorialSellMsg",
		                                  "txt_ok",
		                                  TutorialSpriteID.TUTORIALSELL,
		                                  1f,
		                                  continuation );
	}
	public MetroButton GetButton() {
		MetroButton b = MetroButton.Create( new MetroStyleMenuButtonPadded( 0.5f, MenuSkin.ColorButtonYellow, MenuSkin.FontMedium ), "txt_menuTutorialsSell" );
		b.OnButtonClicked += ()=> {
			Show( () => {} );
		};
		return b;
	}
}

/// <summary>
/// Has no UI of its own.
/// </summary>
public class SellSequenceTutorial : ITutorial
{
	public void Show( Action continuation ) {
		// Runs the continuation at once, so MaybeShowTutorial marks sellSequence complete and,
		// when asked to proceed, resumes the caller's flow within the same call.
		continuation();
	}
	/// <summary>
	/// No replay button; GetTutorialButton passes this null on to its caller.
	/// </summary>
	public MetroButton GetButton() {
		return null;
	}
}

/// <summary>
/// Paint bucket popup; its button replays it without affecting progress.
/// </summary>
public class PaintBucketTutorial : ITutorial
{
	public void Show( Action continuation ) {
		TutorialManager.ShowTutorialPopup( TutorialType.paintbucket, 
		                                  "txt_tutorialPaintBucketTitle",
		                                  "txt_tutorialPaintBucketMsg",
		                                  "txt_ok",
		                                  TutorialSpriteID.TUTORIALPAINTBUCKET,
		                                  1f,
		                                  continuation );
	}
	public MetroButton GetButton() {
		MetroButton b = MetroButton.Create( new MetroStyleMenuButtonPadded( 0.5f, MenuSkin.ColorButtonYellow, MenuSkin.FontMedium ), "txt_menuTutorialsPaintbucket" );
		b.OnButtonClicked += ()=> {
			Show( () => {} );
		};
		return b;
	}
}

/// <summary>
/// Toolbox popup; its button behaves like the others.
/// </summary>
public class ToolBoxTutorial : ITutorial
{
	public void Show( Action continuation ) {
		TutorialManager.ShowTutorialPopup( TutorialType.toolbox, 
		                                  "txt_tutorialToolBoxTitle",
		                                  "txt_tutorialToolBoxMsg",
		                                  "txt_ok",
		                                  TutorialSpriteID.TUTORIALTOOLBOX,
		                                  1f,
		                                  continuation );
	}
	public MetroButton GetButton() {
		MetroButton b = MetroButton.Create( new MetroStyleMenuButtonPadded( 0.5f, MenuSkin.ColorButtonYellow, MenuSkin.FontMedium ), "txt_menuTutorialsToolbox" );
		b.OnButtonClicked += ()=> {
			Show( () => {} );
		};
		return b;
	}
}

/// <summary>
/// Has a popup but no menu button.
/// </summary>
public class ShowroomTutorial : ITutorial
{
	public void Show( Action continuation ) {
		TutorialManager.ShowTutorialPopup( TutorialType.showroom, 
		                                  "txt_tutorialShowroomTitle",
		                                  "txt_tutorialShowroomMsg",
		                                  "txt_ok",
		                                  TutorialSpriteID.TUTORIALSHOWROOM,
		                                  1f,
		                                  continuation );
	}
	public MetroButton GetButton() {
		return null;
	}
}

/// <summary>
/// Activated by TutorialManager.OnXPGained once the player reaches the configured level.
/// </summary>
public class EventsTutorial : ITutorial
{
	public void Show( Action continuation ) {
		TutorialManager.ShowTutorialPopup( TutorialType.events, 
		                                  "txt_tutorialEventsTitle",
		                                  "txt_tutorialEventsMsg",
		                                  "txt_ok",
		                                  TutorialSpriteID.TUTORIALEVENTS,
		                                  1f,
		                                  continuation );
	}
	public MetroButton GetButton() {
		MetroButton b = MetroButton.Create( new MetroStyleMenuButtonPadded( 0.5f, MenuSkin.ColorButtonYellow, MenuSkin.FontMedium ), "txt_menuTutorialsEvents" );
		b.OnButtonClicked += ()=> {
			Show( () => {} );
		};
		return b;
	}
}

/// <summary>
/// Missions popup with a replay button.
/// </summary>
public class MissionsTutorial : ITutorial
{
	public void Show( Action continuation ) {
		TutorialManager.ShowTutorialPopup( TutorialType.missions, 
		                                  "txt_tutorialMissionsTitle",
		                                  "txt_tutorialMissionsMsg",
		                                  "txt_ok",
		                                  TutorialSpriteID.TUTORIALMISSIONS,
		                                  1f,
		                                  continuation );
	}
	public MetroButton GetButton() {
		MetroButton b = MetroButton.Create( new MetroStyleMenuButtonPadded( 0.5f, MenuSkin.ColorButtonYellow, MenuSkin.FontMedium ), "txt_menuTutorialsMissions" );
		b.OnButtonClicked += ()=> {
			Show( () => {} );
		};
		return b;
	}
}

/// <summary>
/// Uses a plain PopupMessage instead of PopupTutorial, so there is no sprite or scale, and it has
/// no menu button.
/// </summary>
public class OnlineTutorial : ITutorial
{
	public void Show( Action continuation ) {
		// The third argument is empty; continuation goes to the message, so closing it records
		// online as complete.
		PopupMessage p = MetroMenuPage.Create<PopupMessage>().Setup( "txt_tutorialOnlineTitle" , "txt_tutorialOnlineMsg", string.Empty, continuation );
		AutoSingleton<MetroMenuStack>.Instance.Push( p, MetroAnimation.popup);
	}
	public MetroButton GetButton() {
		return null;
	}
}
