/*
 * Fills a vertical scrolling list from the credits database in database order. It shows French
 * text when the player's language is French and English otherwise. Each row becomes a title, a
 * paragraph, a blank spacer or a link button, according to its section type.
 */
using UnityEngine;

/// <summary>
/// Scrolling list of the credits rows in the player's language: titles, names, blank lines and
/// links that open in the browser.
/// </summary>
public class WidgetCredits : MetroSlider
{
    public static WidgetCredits Create(float visibleRows)
    {
        WidgetCredits credits = Create<WidgetCredits>(Direction.vertical, visibleRows, false);
        // French is the only language that gets its own strings; every other language gets the
        // English column.
        bool french = AutoSingleton<PersistenceManager>.Instance.Language == Language.french;
        foreach (CreditsConfig row in Databases.CreditsDB.GetConfigs())
        {
            string text = french ? row.FrenchString : row.EnglishString;
            switch (row.SectionType)
            {
                case CreditsSectionType.title:
                    credits.Add(MetroLabel.Create(MetroStyle.Title, text));
                    break;
                case CreditsSectionType.text:
                    credits.Add(MetroLabel.Create(new MetroStyleParagraph(Color.white), text));
                    break;
                case CreditsSectionType.emptyLine:
                    credits.Add(MetroSpacer.Create());
                    break;
                // For a link, the same string is both the button's label and the URL it opens.
                case CreditsSectionType.url:
                    MetroButton link = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonBlue, MenuSkin.FontSmall), text);
                    // text is declared inside the loop, so each button keeps its own string rather
                    // than the last row's.
                    link.OnButtonClicked += () => Application.OpenURL(text);
                    credits.Add(link);
                    break;
            }
        }
        return credits;
    }
}
