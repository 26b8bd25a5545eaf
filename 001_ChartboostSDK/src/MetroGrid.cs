/*
 * Setup clamps both counts to at least one and calls SetDirty; LayoutChilds then splits the inner
 * rect into equal cells.
 */
using UnityEngine;

/// <summary>
/// Cells of equal size, filled row by row from the top left.
/// </summary>
public class MetroGrid : MetroWidget
{
	private int _cols;
	private int _rows;

	public int NbRows { get { return _rows; } }

	public static MetroGrid Create(int cols, int rows)
	{
		GameObject go = new GameObject(typeof(MetroGrid).ToString());
		MetroGrid grid = go.AddComponent<MetroGrid>();
		grid.Setup(cols, rows);
		return grid;
	}

	public void Setup(int cols, int rows)
	{
		_cols = Mathf.Max(1, cols);
		_rows = Mathf.Max(1, rows);
		SetDirty();
	}

	public bool IsFull()
	{
		return _childs.Count >= _cols * _rows;
	}

	protected override void LayoutChilds(Rect inner)
	{
		float w = inner.width / _cols;
		float h = inner.height / _rows;
		for (int i = 0; i < _childs.Count; i++)
		{
			// Cell i is in column i % cols and in row i / cols, counted from the top. With 3
			// columns, child 4 is in column 1 of row 1, and its bottom is at yMax minus 2h.
			_childs[i].Layout(new Rect(inner.xMin + (i % _cols) * w, inner.yMax - (i / _cols + 1) * h, w, h));
		}
	}
}
