/*
 * Test menu page that stacks a spacer, a label, an animated power-start widget and another spacer
 * vertically. On every menu update it shows the current frame count in the label.
 */
using UnityEngine;

public class TestWidgetPowerStart : MetroMenuPage
{
    private MetroLabel _label;
    
	protected override void OnStart()
	{
        var layout = MetroLayout.Create(Direction.vertical);
	    Add(layout);
	    layout.Add(MetroSpacer.Create(2f));

        _label = MetroLabel.Create(MetroStyle.Default, "POWER START!");
        layout.Add(_label);

	    var widget = WidgetPowerStart.Create();
        layout.Add(widget);
        widget.Animate();

        layout.Add(MetroSpacer.Create(2f));
		
		base.OnStart();
	}
    
    protected override void OnMenuUpdate()
    {
        if (_label != null)
        {
            _label.SetText(Time.frameCount.ToString()); 
        }
        base.OnMenuUpdate();
    }
}
