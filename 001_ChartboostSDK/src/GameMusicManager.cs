using UnityEngine;

/// <summary>
/// Plays the menu or the game music at the player's music volume; a semi fade halves it.
/// </summary>
public class GameMusicManager : PrefabSingleton<GameMusicManager>
{
	private AudioSource _source;
	private float _fade = 1f;

	protected override void OnAwake()
	{
		DontDestroyOnLoad(gameObject);
		_source = gameObject.AddComponent<AudioSource>();
		_source.loop = true;
	}

	public void PlayMenuMusic()
	{
		Play("Music/menu");
	}

	public void PlayGameMusic()
	{
		Play("Music/game");
	}

	public void SemiFade()
	{
		_fade = 0.5f;
		RefreshVolume();
	}

	internal void RefreshVolume()
	{
		_source.volume = AutoSingleton<PersistenceManager>.Instance.MusicVolume * _fade;
	}

	private void Play(string clip)
	{
		_fade = 1f;
		_source.clip = Resources.Load<AudioClip>(clip);
		RefreshVolume();
		_source.Play();
	}
}
