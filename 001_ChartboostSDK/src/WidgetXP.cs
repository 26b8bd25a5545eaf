using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// XP meter: a bar filled by the progress in the shown level, with a caption over it. UpdateMeter
/// fills it towards the owner's current level and progress at AnimSpeed bars a second (at once when
/// skipped); at each level reached it stops, raises LevelUpEvent, and goes on at the next
/// UpdateMeter.
/// </summary>
public abstract class WidgetXP : MetroWidget
{
	private int _level;
	private float _progress;
	private bool _filling;
	private bool _paused;
	private bool _skip;
	private MetroSpacer _fill;
	private MetroLabel _caption;

	public event Action<int> LevelUpEvent;

	public float AnimSpeed { get; set; } = 1f;
	public WidgetXPFillSound WidgetXPFillSound { get; set; }
	public WidgetXPLevelUpSound WidgetXPLevelUpSound { get; set; }

	protected abstract int TargetLevel();
	protected abstract float TargetProgress();
	protected abstract int MaxLevel();

	/// <summary>
	/// Text over the bar for the shown level.
	/// </summary>
	protected abstract string Caption(int level);

	protected void Setup(int level, float progress)
	{
		_level = level;
		_progress = progress;
		AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9MeterBase));
		_fill = MetroSpacer.Create();
		_fill.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9MeterFillBlue));
		Add(_fill);
		_caption = MetroLabel.Create(MetroStyle.Level, string.Empty);
		Add(_caption);
		Show();
	}

	public bool IsUpToDate()
	{
		return !_filling && _level == TargetLevel() && _progress == TargetProgress();
	}

	public void UpdateMeter()
	{
		UpdateMeter(false);
	}

	public void UpdateMeter(bool skip)
	{
		_skip = skip;
		_paused = false;
		if (!_filling && gameObject.activeInHierarchy)
		{
			StartCoroutine(FillCR());
		}
	}

	private IEnumerator FillCR()
	{
		_filling = true;
		GameEvents.OnWidgetXPFill(this, true);
		while (_level < TargetLevel() || _progress != TargetProgress())
		{
			float end = _level < TargetLevel() ? 1f : TargetProgress();
			_progress = _skip ? end : Mathf.MoveTowards(_progress, end, AnimSpeed * Time.unscaledDeltaTime);
			if (_progress >= 1f && _level < TargetLevel())
			{
				_level++;
				_progress = 0f;
				_paused = true;
				Show();
				GameEvents.OnWidgetXPLevelUp(this);
				if (LevelUpEvent != null)
				{
					LevelUpEvent(_level);
				}
				while (_paused)
				{
					yield return null;
				}
			}
			Show();
			yield return null;
		}
		_filling = false;
		GameEvents.OnWidgetXPFill(this, false);
	}

	private void Show()
	{
		_caption.SetText(Caption(_level));
		Reflow();
	}

	protected override void LayoutChilds(Rect inner)
	{
		base.LayoutChilds(inner);
		float fill = _level >= MaxLevel() ? 1f : _progress;
		_fill.Layout(new Rect(inner.xMin, inner.yMin, inner.width * fill, inner.height));
	}
}
