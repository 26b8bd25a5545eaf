/*
 * Loads the Menu scene, then pushes the main menu page, runs an optional callback, refreshes sound
 * and music, and fades in.
 */
using System;
using System.Collections;
using UnityEngine;

public class LoadConfigMenu : LoadConfig
{
    private Action _onLoad;

    public LoadConfigMenu( Action onLoad )
    {
        _onLoad = onLoad;
    }

    /// <summary>
    /// Used when no callback is needed; PostLoad then skips it.
    /// </summary>
    public LoadConfigMenu() : this( null ) { }

    public override IEnumerator Load()
    {
        yield return null;
        
        Application.LoadLevel( "Menu" );
        // Resets time scale to 1 so the menu runs at normal speed whatever scale was left before.
        Time.timeScale = 1;
        
        yield return null;
    }

    public override IEnumerator PostLoad()
    {
        ActivityWheel.Show();

        // give the menu some time to load so that the menu's awake is called
        yield return new WaitForEndOfFrame();

        MetroMenuStack.Instance.Push( MetroMenuPage.Create<MenuContainer>().Setup() );

        // The callback runs after the menu page has been pushed, so it can act on the menu.
        if ( _onLoad != null )
        {
            _onLoad();
        }
       
        PrefabSingleton<GameSoundManager>.Instance.RefreshVolumes();     
        PrefabSingleton<GameMusicManager>.Instance.PlayMenuMusic();

        ActivityWheel.Hide();

        FadingManager.Instance.FadeIn();

        // avoid flickering
        yield return new WaitForSeconds( 0.3f );
    }
}
