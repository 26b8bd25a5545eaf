/*
 * Builds a small tag that shows a car's star count next to a star icon. The tag is tinted with the
 * body category color from WidgetCarBackground. Create places the game object at the origin, and
 * Setup nests horizontal and vertical layouts inside the tag icon so the text sits in its upper
 * part.
 */
using UnityEngine;
using P31RestKit;

public class WidgetCarBanner : MetroWidget
{	
	public WidgetCarBanner() {}

	public static WidgetCarBanner Create(CarProfile car)
	{
		GameObject go = new GameObject(typeof(WidgetCarBanner).ToString());
		go.transform.position = Vector3.zero;
		WidgetCarBanner widget = go.AddComponent<WidgetCarBanner>();

		widget.Setup(car);
		return widget;
	}

	/// <summary>
	/// Reads car.GetStars without a null check, so the car must be non-null.
	/// </summary>
	private WidgetCarBanner Setup(CarProfile car)
	{
		MetroIcon bg = MetroIcon.Create(MenuSpriteID.ICONSTARTAG, 0.5f);
		bg.SetMass(2.0f);
		bg.SetAlignment(MetroAlign.TopRight);
		Add(bg);

		SpriteRenderer bgRenderer = bg.Renderer as SpriteRenderer;
		// The tint is applied only when the tag's renderer is a SpriteRenderer; any other renderer
		// keeps its own color.
		if (bgRenderer != null)
		{
			bgRenderer.color = WidgetCarBackground.GetCarBackgroundColor(car);
		}
		
		MetroLayout layout = MetroLayout.Create(Direction.horizontal);
		bg.Add(layout);

		layout.Add(MetroSpacer.Create());

		MetroLayout textLayout = MetroLayout.Create(Direction.vertical);
		layout.Add(textLayout);

		MetroLayout header = MetroLayout.Create(Direction.horizontal);
		header.SetMass(3.0f);

		textLayout.Add(header);
		textLayout.Add(MetroSpacer.Create(7));
		
		header.Add(MetroSpacer.Create(3));

		MetroLabel starLbl = MetroLabel.Create(car.GetStars().ToString(), null);
		starLbl.SetMass(2f);
		starLbl.SetAlignment(MetroAlign.Right);
		starLbl.SetFont(MenuSkin.FontSmall);
		header.Add(starLbl);
		
		MetroIcon star = MetroIcon.Create(MenuSpriteID.ICONSTARTAGSTAR, 0.5f);
		star.SetMass(4f);
		header.Add(star);

		return this;
	}
}
