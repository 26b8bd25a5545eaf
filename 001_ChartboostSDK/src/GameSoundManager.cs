using UnityEngine;

/// <summary>
/// Plays the game's sound effects at the player's sound volume.
/// </summary>
public class GameSoundManager : PrefabSingleton<GameSoundManager>
{
	private AudioSource _source;

	protected override void OnAwake()
	{
		DontDestroyOnLoad(gameObject);
		_source = gameObject.AddComponent<AudioSource>();
		RefreshVolumes();
	}

	/// <summary>
	/// Applies the saved sound and music volumes.
	/// </summary>
	public void RefreshVolumes()
	{
		_source.volume = AutoSingleton<PersistenceManager>.Instance.SoundsVolume;
		if (GameMusicManager.IsCreated())
		{
			PrefabSingleton<GameMusicManager>.Instance.RefreshVolume();
		}
	}

	public void PlaySlotRandomCar()
	{
		_source.PlayOneShot(Resources.Load<AudioClip>("Sounds/slotRandomCar"));
	}
}
