using UnityEngine;

/// <summary>
/// Gives its first child a band of fixed size along one side and the rest of the zone to the
/// others.
/// </summary>
public class MetroAttach : MetroWidget
{
	private Attach _side;
	private float _size;

	public static MetroAttach Create(Attach side, float size)
	{
		GameObject go = new GameObject(typeof(MetroAttach).ToString());
		MetroAttach attach = go.AddComponent<MetroAttach>();
		attach._side = side;
		attach._size = size;
		return attach;
	}

	protected override void LayoutChilds(Rect inner)
	{
		float s = Mathf.Min(_size, _side == Attach.top || _side == Attach.bottom ? inner.height : inner.width);
		Rect band = inner;
		Rect rest = inner;
		switch (_side)
		{
			case Attach.top:
				band = new Rect(inner.xMin, inner.yMax - s, inner.width, s);
				rest.height -= s;
				break;
			case Attach.bottom:
				band.height = s;
				rest.yMin += s;
				break;
			case Attach.left:
				band.width = s;
				rest.xMin += s;
				break;
			case Attach.right:
				band = new Rect(inner.xMax - s, inner.yMin, s, inner.height);
				rest.width -= s;
				break;
		}
		for (int i = 0; i < _childs.Count; i++)
		{
			_childs[i].Layout(i == 0 ? band : rest);
		}
	}
}
