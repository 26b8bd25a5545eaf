/*
 * Loads the game scene, then creates the game manager from the stored setup and fades in.
 */
using System.Collections;
using UnityEngine;

public class LoadConfigGame : LoadConfig
{
    private GameSetup _gameSetup;

    public LoadConfigGame( GameSetup gameSetup )
    {
        _gameSetup = gameSetup;
    }

    public override IEnumerator Load()
    {
        GameEvents.OnPlay();

        Application.LoadLevel( "RoadTripGame" );
        yield return null;
    }

    public override IEnumerator PostLoad()
    {
        // This runs after the scene load, so the manager is created inside the new scene.
        RoadTripGameManager.Create( _gameSetup );
        FadingManager.Instance.Create();

        yield return null;

        FadingManager.Instance.FadeIn();
        
        yield return new WaitForSeconds( 0.3f );
    }

    public override IEnumerator Unload()
    {
        // Drops the setup reference once the game is unloaded.
        _gameSetup = null;
        yield return null;
    }
}
