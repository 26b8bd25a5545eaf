using UnityEngine;

/// <summary>
/// Stops game time while paused and gives back the time scale it had when paused.
/// </summary>
public class PauseManager : AutoSingleton<PauseManager>
{
	private bool _paused;
	private float _timeScale = 1f;

	public void Pause()
	{
		if (!_paused)
		{
			_paused = true;
			_timeScale = Time.timeScale;
			Time.timeScale = 0f;
			AudioListener.pause = true;
		}
	}

	public void Resume()
	{
		if (_paused)
		{
			_paused = false;
			Time.timeScale = _timeScale;
			AudioListener.pause = false;
		}
	}
}
