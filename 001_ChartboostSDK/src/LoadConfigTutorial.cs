/*
 * Loads the Tutorial scene, then pushes the tutorial page, refreshes sound volumes and fades in.
 */
using System.Collections;
using UnityEngine;

public class LoadConfigTutorial : LoadConfig
{
    public override IEnumerator Load()
    {
        yield return null;

        Application.LoadLevel( "Tutorial" );
        yield return null;
    }

    public override IEnumerator PostLoad()
    {        
        MetroMenuStack.Instance.Push( MetroMenuPage.Create<MenuTutorial>() );

        PrefabSingleton<GameSoundManager>.Instance.RefreshVolumes();

        FadingManager.Instance.FadeIn();

        // avoid flickering
        yield return new WaitForSeconds( 0.3f );
    }
}
