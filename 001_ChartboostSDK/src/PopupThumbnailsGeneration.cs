/*
 * Shows a titled popup with a "done / total" progress label. Setup must run first because it
 * creates the label that Reset, AddTodo and AddDone rewrite.
 */
using UnityEngine;

/// <summary>
/// Progress of the car pictures being made: "done / total".
/// </summary>
public class PopupThumbnailsGeneration : PopupBase
{
	private MetroLabel _progress;
	private int _done;
	private int _total;

	public PopupThumbnailsGeneration Setup(int done, int total)
	{
		Setup(0.5f, 3f);
		_content.Add(MetroLabel.Create(MetroStyle.Title, "txt_popupThumbnailsGenerationTitle"));
		_progress = MetroLabel.Create(string.Empty);
		_content.Add(_progress);
		Reset(done, total);
		return this;
	}

	public void Reset(int done, int total)
	{
		_done = done;
		_total = total;
		_progress.SetText(_done + " / " + _total);
	}

	public void AddTodo()
	{
		// Only the total grows, so 3 / 5 becomes 3 / 6.
		Reset(_done, _total + 1);
	}

	public void AddDone()
	{
		Reset(_done + 1, _total);
	}
}
