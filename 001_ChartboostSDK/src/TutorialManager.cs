/*
 * Keeps each tutorial's progress as a string in the player profile's TutorialStates and decides
 * whether a tutorial is shown or the caller's normal flow runs. OnAwake back-fills missing entries
 * and activates the starting set, and the XP and full-garage event handlers activate later ones.
 * Callers go through ShowTutorialIfNotComplete or MaybeShowTutorial, which build an ITutorial,
 * show it, and mark it complete when it invokes its continuation.
 */
using UnityEngine;
using System; 

public class TutorialManager : DontDestroyAutoSingleton<TutorialManager>
{
	public enum TutorialState {
		unactivated = 0,
		active = 1,
		complete = 2,
	}
	
	protected override void OnAwake() {
		PlayerProfile p = AutoSingleton<GameStateLocalManager>.Instance.State.Profile;
		DictDataNode<StringDataNode> states = p.TutorialStates; 

		// Entries must exist before SetState runs, because it indexes the key without adding it,
		// so missing types are added as unactivated first.
		Action fixupAction = () => { 
			// Add any that are not in the player profile (in case we've added tutorials)
			foreach( TutorialType t in Enum.GetValues(typeof(TutorialType) ) ) {
				if( t != TutorialType.invalid ) {
					string key = t.ToString();
					
					if( !states.ContainsKey( key ) ) {
						states.Add( key, new StringDataNode( TutorialState.unactivated.ToString(), false ) );
					}
				}
			}
			
			// Activate some by default
			if( !IsTutorialComplete( TutorialType.shop ) ) {
				// Each incomplete step in shop, crash, game and controls also activates the next
				// one, so a fresh profile starts with shop, crash, game, controls, garage, sell
				// and online active.
				SetState( TutorialType.shop, TutorialState.active );
				SetState( TutorialType.crash, TutorialState.active );
			}
			if( !IsTutorialComplete( TutorialType.crash ) ) {
				SetState( TutorialType.crash, TutorialState.active );
				SetState( TutorialType.game, TutorialState.active );
			}
			if( !IsTutorialComplete( TutorialType.game ) ) {
				SetState( TutorialType.game, TutorialState.active );
				SetState( TutorialType.controls, TutorialState.active );
			}
			if( !IsTutorialComplete( TutorialType.garage ) ) {
				SetState( TutorialType.garage, TutorialState.active );
			}
			if( !IsTutorialComplete( TutorialType.sell ) ) {
				SetState( TutorialType.sell, TutorialState.active );
			}
			if( !IsTutorialComplete( TutorialType.online ) ) {
				SetState( TutorialType.online, TutorialState.active );
			}
			
			// Applies the events level gate at startup, not only when XP arrives.
			OnXPGained(0); // Activates some if qualified
		};
		
		AutoSingleton<GameStateLocalManager>.Instance.State.ExecuteTxn( fixupAction, null );
		base.OnAwake();
	}
	
	TutorialState GetState( TutorialType t ) {
		DictDataNode<StringDataNode> states = AutoSingleton<GameStateLocalManager>.Instance.State.Profile.TutorialStates; 
		// A missing key and a stored value that does not parse both read as unactivated.
		if( states.ContainsKey( t.ToString() ) ) return EnumUtil.Parse<TutorialState>( states[t.ToString()].Value, TutorialState.unactivated );
		return TutorialState.unactivated;
	}
	void SetState( TutorialType t, TutorialState ts ) {
		DictDataNode<StringDataNode> states = AutoSingleton<GameStateLocalManager>.Instance.State.Profile.TutorialStates; 
		// Assumes the key exists; OnAwake's fixup adds one for every type except invalid.
		states[t.ToString()].Value = ts.ToString();
	}
	
	/// <summary>
	/// Builds a fresh instance on every call; invalid and any type without a case give null.
	/// </summary>
	ITutorial GetTutorial( TutorialType tt ) {
		ITutorial tut = null;
		
		switch( tt ) {
		case TutorialType.controls:		tut = new ControlsTutorial();			break;
		case TutorialType.game:			tut = new GameTutorial();				break;
		case TutorialType.crash:		tut = new CrashTutorial();				break;
		case TutorialType.shop:			tut = new ShopTutorial();				break;
		case TutorialType.garage:		tut = new GarageTutorial();				break;
		case TutorialType.fusion:		tut = new FusionTutorial();				break;
		case TutorialType.repair:		tut = new RepairTutorial();				break;
		case TutorialType.sell:			tut = new SellTutorial();				break;
		case TutorialType.sellSequence:	tut = new SellSequenceTutorial();		break;
		case TutorialType.paintbucket:	tut = new PaintBucketTutorial();		break;
		case TutorialType.toolbox:		tut = new ToolBoxTutorial();			break;
		case TutorialType.showroom:		tut = new ShowroomTutorial();			break;
		case TutorialType.events:		tut = new EventsTutorial();				break;
		case TutorialType.missions:		tut = new MissionsTutorial();			break;
		case TutorialType.online:		tut = new OnlineTutorial();				break;
		default: 						tut = null;								break;
		}
		
		return tut;
	}
	
	/// <summary>
	/// Null also comes back for tutorials whose GetButton returns none, such as sellSequence,
	/// showroom and online.
	/// </summary>
	public MetroButton GetTutorialButton( TutorialType tt ) {
		ITutorial tut = GetTutorial( tt );
		if( tut != null ) return tut.GetButton();
		else return null;
	}

	
	public void ShowTutorialIfNotComplete( TutorialType tt, Action<bool> normalFlowAction, bool proceedNormallyAfterTutorial = true ) {
		if( !IsTutorialComplete( tt ) ) {
			// Promotes an unactivated tutorial here, so reaching its screen shows it even if no
			// trigger fired.
			SetState( tt, TutorialState.active ); // Retroactively activate any incomplete tutorials
			MaybeShowTutorial( tt, normalFlowAction, proceedNormallyAfterTutorial );
		}
		else {
			normalFlowAction( false ); // Normal flow
		}
	}
	
	public bool MaybeShowTutorial( TutorialType tt, Action<bool> normalFlowAction, bool proceedNormallyAfterTutorial = true ) {
		if( IsTutorialActive( tt ) ) {		
			ITutorial tut = GetTutorial( tt );
			if( tut != null ) {
				// Completion is recorded only when the tutorial invokes this; with
				// proceedNormallyAfterTutorial false, the caller's flow is never resumed from
				// here.
				Action complete = () => {
					SetState( tt, TutorialState.complete );
					if( proceedNormallyAfterTutorial ) normalFlowAction.Invoke( true );
				};
				tut.Show( complete );
				
				// True means the tutorial took over; an active type with no implementation falls
				// through to false without calling normalFlowAction.
				return true;
			}
		}
		else {
			normalFlowAction.Invoke( false ); // Normal flow
		}
		
		return false;
	}
	
	public bool IsTutorialActive( TutorialType tt ) {
		return GetState( tt ) == TutorialState.active;
	}
	public bool IsTutorialComplete( TutorialType tt ) {
		return GetState( tt ) == TutorialState.complete;
	}
	
	/// <summary>
	/// Pushes a PopupTutorial page with the popup animation and hands continuation to that page.
	/// </summary>
	public static void ShowTutorialPopup( TutorialType type, string title, string message, string actionMessage, string sprite, float scale, Action continuation ) {
		PopupTutorial p = MetroMenuPage.Create<PopupTutorial>().Setup( type, title, message, actionMessage, sprite, scale, continuation );
		AutoSingleton<MetroMenuStack>.Instance.Push( p, MetroAnimation.popup);
	}
	
	protected override void OnEnable() {
		// The handlers are attached only while enabled; OnDisable removes the same two, so a
		// disabled manager reacts to neither event.
		GameEvents.XPGainedEvent += OnXPGained; 
		GameEvents.SellCarOnFullGarageEvent += OnSellCarOnFullGarage; 
		base.OnEnable();
	}
	protected override void OnDisable() {
		GameEvents.XPGainedEvent -= OnXPGained; 
		GameEvents.SellCarOnFullGarageEvent -= OnSellCarOnFullGarage; 
		base.OnDisable();
	}
	
	void OnXPGained(int xpGained) {
		if( !IsTutorialComplete( TutorialType.events ) ) {
			// The gained amount is ignored: for example, level 12 against a threshold of 10 (the
			// fallback passed here) activates events, and a lower level leaves it as it is.
			if( PlayerProfileHelper.GetPlayerLevel( AutoSingleton<GameStateLocalManager>.Instance.State.Profile ) >= Databases.KeyValueDB.Get<int>( KeyValues.EVENTS_TUTORIAL_LEVEL, 10 ) ) {
				SetState( TutorialType.events, TutorialState.active );
			}
		}
	}
	
	void OnSellCarOnFullGarage() {
		if( !IsTutorialComplete( TutorialType.sellSequence ) ) {
			// sellSequence is armed only while the sell tutorial is active, not once it is
			// complete or before it is activated.
			if( IsTutorialActive( TutorialType.sell ) ) {
				SetState( TutorialType.sellSequence, TutorialState.active );
			}
		}
	}
}
