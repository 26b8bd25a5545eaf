/*
 * Builds one leaderboard row: a rank number, the player's picture, the name, the score shown for
 * its category and, for other players, an optional action button. Create makes a GameObject, adds
 * this component and passes every argument to Setup, which builds a stacked layout for horizontal
 * lists or a single-row layout for vertical lists. Both layouts compare the session's player id
 * with the score's player id to give the current player's row a red header instead of a white one.
 */
using UnityEngine;

public class WidgetLeaderboardScore : MetroWidget 
{
    public static WidgetLeaderboardScore Create(System.Action btnClick, string btnCaption, LeaderboardScore score, ScoreCategory category, string pictureUrl, string name, int position, Direction direction)
	{
		GameObject go = new GameObject(typeof(WidgetLeaderboardScore).ToString());
		return go.AddComponent<WidgetLeaderboardScore>().Setup(btnClick, btnCaption, score, category, pictureUrl, name, position, direction);
	}
	
    private WidgetLeaderboardScore Setup(System.Action btnClick, string btnCaption, LeaderboardScore score, ScoreCategory category, string pictureUrl, string name, int position, Direction direction)
	{
		// A direction that is neither horizontal nor vertical adds no child, so the widget stays
		// empty.
		if (direction == Direction.horizontal)
		{
			Add(CreateHorizontalLayout(btnClick, btnCaption, score, category, pictureUrl, name, position));
		}
		else if (direction == Direction.vertical)
		{
			Add(CreateVerticalLayout(btnClick, btnCaption, score, category, pictureUrl, name, position));
		}
			
		return this;
	}

    private MetroWidget CreateHorizontalLayout(System.Action btnClick, string btnCaption, LeaderboardScore score, ScoreCategory category, string pictureUrl, string name, int position)
	{
        // The current player's row gets the red header and never gets an action button, even when
        // a callback is passed.
        bool isYou = AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity.GetValnevexId().Equals(score.PlayerId);

		MetroLayout ml = MetroLayout.Create(Direction.vertical);
        ml.AddBackground(new MetroBackgroundSlice9(isYou ? MenuSkin.Slice9HeaderRed : MenuSkin.Slice9HeaderWhite));

		// The top row holds the rank, the square picture and the name; the score and then the
		// button or spacer stack beneath it.
		MetroLayout topLayout = MetroLayout.Create(Direction.horizontal);
		ml.Add(topLayout);
		
        MetroLabel positionLbl = MetroLabel.Create(position.ToString());
		positionLbl.SetFont(MenuSkin.FontSmall);
		positionLbl.SetFixedSize(0.3f);
        topLayout.Add(positionLbl);
		
        MetroWidget picture = WidgetPlayerPicture.Create(pictureUrl, MetroStretch.fullRatio);
        picture.SetConstraint(MetroConstraint.Square);
        picture.SetFixedSize(0.5f);
        topLayout.Add(picture);

        MetroLabel nameLbl = MetroLabel.Create(StringUtil.Trunc(name, 10));
		nameLbl.SetFont(MenuSkin.FontSmall);
        topLayout.Add(nameLbl);
		
		MetroWidget scoreWidget = GameModeScoreData.CreateOutputWidget(category, score.Score.GetScoreValue());
        ml.Add(scoreWidget);

        // When there is no button, a spacer takes the button's place as the third entry of the
        // stack.
        if (!isYou && btnClick != null)
		{
            MetroButton mb = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonGreen, MenuSkin.FontDefault), btnCaption);
            mb.SetPadding(0f);
            ml.Add(mb);
            mb.OnButtonClicked += btnClick;
		}
		else
		{
			ml.Add(MetroSpacer.Create());
		}
			
		return ml;
	}

    private MetroWidget CreateVerticalLayout(System.Action btnClick, string btnCaption, LeaderboardScore score, ScoreCategory category, string pictureUrl, string name, int position)
	{
        bool isYou = AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity.GetValnevexId().Equals(score.PlayerId);

        MetroWidget ml = MetroLayout.Create(Direction.horizontal);
        ml.AddBackground(new MetroBackgroundSlice9(isYou ? MenuSkin.Slice9HeaderRed : MenuSkin.Slice9HeaderWhite));
		
        MetroLabel positionLbl = MetroLabel.Create(position.ToString());
        positionLbl.SetFont(MenuSkin.FontMedium);
        ml.Add(positionLbl);

        MetroWidget picture = WidgetPlayerPicture.Create(pictureUrl, MetroStretch.fullRatio);
        ml.Add(picture);

        MetroLabel nameLbl = MetroLabel.Create(StringUtil.Trunc(name, 10));
        nameLbl.SetAlignment(MetroAlign.Left);
        nameLbl.AlignmentOffset = .1f;
        // The name gets less room only when a plain button will follow (callback and no car). For
        // example, with a callback and no car the name has mass 2 and the button or its spacer
        // 2.5, together the 4.5 a row without that button gives the name alone.
        nameLbl.SetMass((btnClick != null && score.Car == null) ? 2 : 4.5f);
        ml.Add(nameLbl);

        // A cached car thumbnail is used when one exists. Otherwise the manager is asked to build
        // one, and a car icon is shown meanwhile, or a spacer if no icon can be made. Rows without
        // a car also get a spacer, so the same number of entries always follows the name.
        if (score.Car != null)
        {
            Texture2D thumbnail = CarThumbnailManager.GetThumbnail(score.Car);
            if (thumbnail != null)
            {
                MetroPng garageIcon = MetroPng.CreateFromTexture(thumbnail);
                garageIcon.SetScale(0.4f);
                ml.Add(garageIcon);
            }
            else
            {
                AutoSingleton<CarThumbnailManager>.Instance.CreateCarThumbnail(score.Car, false);
                MetroIcon carIcon = WidgetIconCar.Create(score.Car, false, 0.2f);
                if (carIcon != null)
                {
                    ml.Add(carIcon);
                }
                else
                {
                    ml.Add(MetroSpacer.Create());
                }
            }
        }
        else
        {
            ml.Add(MetroSpacer.Create());
        }

		MetroWidget scoreWidget = GameModeScoreData.CreateOutputWidget(category, score.Score.GetScoreValue());
		scoreWidget.SetMass(3f);
		scoreWidget.AlignmentOffset = -.1f;
        scoreWidget.SetAlignment(MetroAlign.Right);
		ml.Add(scoreWidget);
		
		// A fixed half-unit gap separates the right-aligned score from the button column.
		ml.Add(MetroSpacer.Create(0.5f));
        if (btnClick != null)
		{
            if (!isYou)
            {
                if (score.Car == null)
                {
                    MetroButton mb = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonGreen, MenuSkin.FontDefault), btnCaption);
                    mb.SetPadding(0f);
                    mb.SetMass(2.5f);
                    ml.Add(mb);
                    mb.OnButtonClicked += btnClick;
                }
                else 
                {
                    // With a car and a callback on another player's row, the whole row becomes
                    // clickable. Its own background is removed and the row is nested inside a
                    // transparent button that shows white and pressed header backgrounds. That
                    // button is returned in place of the row.
                    ml.ClearBackground();
                    MetroButton mb = MetroButton.Create(MetroStyle.Transparent);
                    mb.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9HeaderWhite));
                    mb.AddPressedBackground(new MetroBackgroundSlice9(MenuSkin.Slice9Header));
                    mb.OnButtonClicked += btnClick;
                    mb.Add(ml);
                    return mb;
                }
            }
            else if (score.Car == null)
            {
                // The current player's row reserves the 2.5 mass that other rows give their
                // button, so the score columns line up.
                ml.Add(MetroSpacer.Create(2.5f));
            }
		}
		
		return ml;
	}
}
