using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dark overlay in front of the menu during a tutorial step. It takes every touch that misses the
/// widgets moved into it; a widget moved in keeps the place it had on screen.
/// </summary>
public class WidgetTutorialPanel : MetroButton
{
    private const float Depth = -2f;

    private readonly Dictionary<MetroWidget, Vector3> _places = new Dictionary<MetroWidget, Vector3>();

    public static WidgetTutorialPanel Create()
    {
        GameObject go = new GameObject(typeof(WidgetTutorialPanel).ToString());
        WidgetTutorialPanel panel = go.AddComponent<WidgetTutorialPanel>();
        panel.ButtonPressedSound = ButtonPressedSound.none;
        panel.ButtonReleasedSound = ButtonReleasedSound.none;
        panel.AddBackground(new MetroBackgroundSolid(MetroSkin.DarkMask));
        panel.SetOffset(new Vector3(0f, 0f, Depth));
        return panel;
    }

    /// <summary>
    /// A widget laid out before keeps its size and its place relative to the panel.
    /// </summary>
    public override MetroWidget Add(MetroWidget child)
    {
        if (child.Zone.width > 0f)
        {
            Vector3 d = child.transform.position - transform.position;
            _places[child] = new Vector3(d.x, d.y, -ZStep);
        }
        return base.Add(child);
    }

    protected override void LayoutChilds(Rect inner)
    {
        foreach (MetroWidget child in _childs)
        {
            Vector3 place;
            if (_places.TryGetValue(child, out place))
            {
                child.Reflow();
                child.transform.localPosition = place;
            }
            else
            {
                child.Layout(inner);
            }
        }
    }
}
