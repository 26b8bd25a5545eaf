using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dark overlay in front of the menu during a tutorial step. It takes every touch that misses the
/// widgets moved into it; a widget moved in keeps the place it had on screen.
/// </summary>
public class WidgetTutorialPanel : MetroButton
{
    private const float Depth = -2f;

    private readonly Dictionary<MetroWidget, Rect> _places = new Dictionary<MetroWidget, Rect>();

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

    public override MetroWidget Add(MetroWidget child)
    {
        Rect place = child.WorldRect();
        if (place.width > 0f && place.height > 0f)
        {
            _places[child] = place;
        }
        return base.Add(child);
    }

    protected override void LayoutChilds(Rect inner)
    {
        Vector3 p = transform.position;
        foreach (MetroWidget child in _childs)
        {
            Rect place;
            if (_places.TryGetValue(child, out place))
            {
                child.Layout(new Rect(place.x - p.x, place.y - p.y, place.width, place.height));
            }
            else
            {
                child.Layout(inner);
            }
        }
    }
}
