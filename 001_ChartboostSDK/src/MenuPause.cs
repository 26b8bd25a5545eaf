/*
 * Builds the in-game pause overlay: a status bar, a close button, sound, music and ghost toggles,
 * an optional quit button and a resume button. Setup pauses the game as its last step. closeSelf
 * pops the menu and resumes, and both the close and resume buttons use it. The quit button pushes
 * a yes/no confirmation popup and sets _popupShown, which blocks closeSelf until the popup is
 * answered.
 */
using UnityEngine;

public class MenuPause : MetroMenuPage
{
    /// <summary>
    /// True while the quit confirmation popup is on the stack. It keeps closeSelf from popping the
    /// popup instead of this page and resuming under it.
    /// </summary>
    private bool _popupShown = false;
    public MenuPause() { }

    public MenuPause Setup(bool allowExit)
    {
        AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9MenuDarkTransparentOverlay));
        
        MetroLayout main = MetroLayout.Create(Direction.vertical);
        Add(main);

        MenuStatusBar statusBar = MenuStatusBar.Create(false);
        // The status bar takes clicks only when leaving the race is allowed, the same condition
        // that shows the quit button.
        statusBar.SetEnableClick(allowExit);
        statusBar.SetFixedSize(0.75f);
        main.Add(statusBar);

        // Spacer.
        MetroSpacer topSpacer = MetroSpacer.Create(14);
        topSpacer.SetPadding(0, 2.15f);
        main.Add(topSpacer);

        // Pop and Resume both run, or neither does, so the menu stack and the pause state stay in
        // step.
        System.Action closeSelf = new System.Action(() =>
        {
            if (!_popupShown)
            {
                AutoSingleton<MetroMenuStack>.Instance.Pop();
                AutoSingleton<PauseManager>.Instance.Resume();
            }
        });

        //create close
        topSpacer.Add(CreateCloseButton(closeSelf));

        // Popup layout.
        MetroLayout popupLayout = MetroLayout.Create(Direction.vertical);
        popupLayout.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9PopupFrame));
        popupLayout.SetPadding(0.6f);
        topSpacer.Add(popupLayout);

        // Setup title.
        popupLayout.Add(MetroSpacer.Create(0.5f));
        popupLayout.Add(MetroLabel.Create("txt_menuPauseTitle").SetFixedSize(0.8f));

        // PersistenceManager and this are used by the lambdas.
        PersistenceManager pm = AutoSingleton<PersistenceManager>.Instance;
        // Same 0-or-1 volume rule as the options tab: a stored volume other than exactly 1 shows
        // as off at start.
        System.Func<bool, bool, MetroWidget> sfxOnToggle = (bool on, bool state) =>
        {
            pm.SoundsVolume = (state ? 1 : 0);
            // Updates sound volume.
            PrefabSingleton<GameSoundManager>.Instance.RefreshVolumes();
            return CreateOnOffButtonLayout(state, state ? "txt_menuOptionsON" : "txt_menuOptionsOFF");
        };

        // SFX.
        MetroLayout sfx = CreateToggleWidget(MenuSpriteID.ICONSOUND, MenuSpriteID.ICONSOUNDOFF, "txt_menuOptionsSFX",
            pm.SoundsVolume == 1, sfxOnToggle);
        sfx.SetFixedSize(1.2f);
        popupLayout.Add(sfx);
        
        System.Func<bool, bool, MetroWidget> musicOnToggle = (bool on, bool state) =>
        {
            pm.MusicVolume = (state ? 1 : 0);
            // Updates sound volume.
            PrefabSingleton<GameSoundManager>.Instance.RefreshVolumes();
            return CreateOnOffButtonLayout(state, state ? "txt_menuOptionsON" : "txt_menuOptionsOFF");
        };

        // Music.
        MetroLayout music = CreateToggleWidget(MenuSpriteID.ICONMUSIC, MenuSpriteID.ICONMUSICOFF,
            "txt_menuOptionsMusic", pm.MusicVolume == 1, musicOnToggle);
        music.SetFixedSize(1.2f);
        popupLayout.Add(music);
        
        // The ghost setting is a plain bool and needs no sound refresh.
        System.Func<bool, bool, MetroWidget> ghostOnToggle = (bool on, bool state) =>
        {
            pm.GhostEnabled = state;
            return CreateOnOffButtonLayout(state, state ? "txt_menuOptionsON" : "txt_menuOptionsOFF");
        };

        // Setup ghost.
        MetroLayout ghost = CreateToggleWidget(MenuSpriteID.ICONGHOSTS, MenuSpriteID.ICONGHOSTSOFF,
            "txt_menuOptionsGhost", pm.GhostEnabled, ghostOnToggle);
        ghost.SetFixedSize(1.2f);
        popupLayout.Add(ghost);
        popupLayout.Add(MetroSpacer.Create(2f));

        // Second level layout.
        MetroLayout levelSecLayout = MetroLayout.Create(Direction.horizontal);
        levelSecLayout.SetPadding(0.2f, 0);
        levelSecLayout.SetFixedSize(1.2f);
        popupLayout.Add(levelSecLayout);

        // Show quit button if allowed.
        if (allowExit)
        {
            WidgetIconButton quit = WidgetIconButton.Create(
                new MetroStyleMenuButtonPadded(
                    0.1f,
                    MenuSkin.ColorButtonYellow, MenuSkin.FontMedium),
                "txt_menuPauseMenu",
                MenuSpriteID.ICONCARMENU,
                1f, true
                );
            quit.OnButtonClicked += delegate
                {
                    MetroPopupAlert popup = MetroMenuPage.Create<MetroPopupAlert>()
                        .Setup("txt_popupQuitConfirmationTitle", 
                               "txt_popupQuitConfirmationMsg",
                            "txt_no", "txt_yes");
                    // "No" removes only the popup and clears the flag, so the pause page and the
                    // paused game stay as they are.
                    popup.OnActionButton1Clicked += delegate
                        {
                            AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
                            _popupShown = false;
                        };
                    // "Yes" starts loading the menu and resumes the game, because Setup left it
                    // paused.
                    popup.OnActionButton2Clicked += delegate
                        {
                            AutoSingleton<LoadingManager>.Instance.Load(new LoadConfigMenu());
                            AutoSingleton<PauseManager>.Instance.Resume();
                            _popupShown = false;
                        };
                    // The flag is set before Push so that closeSelf is already blocked while the
                    // popup is shown.
                    _popupShown = true;
                    AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
                };
            levelSecLayout.Add(quit);
        }

        // Show resume button.
        WidgetIconButton resume = WidgetIconButton.Create(
            new MetroStyleMenuButtonPadded(
                0.1f,
                MenuSkin.ColorButtonRed, MenuSkin.FontMedium),
            "txt_menuPauseResume",
            MenuSpriteID.ICONNEWRACE,
            1f, true
            );
        // Resume and the close button share closeSelf, so both follow the same popup guard.
        resume.OnButtonClicked += closeSelf;
        levelSecLayout.Add(resume);
        
        // Spacer.
        popupLayout.Add(MetroSpacer.Create(0.5f));

        // Pause runs once for each Setup call, and it is balanced by the Resume in closeSelf or in
        // the quit confirmation.
        AutoSingleton<PauseManager>.Instance.Pause();
        return this;
    }

    private MetroWidget CreateOnOffButtonLayout(bool state, string text)
    {
        MetroLabel label = MetroLabel.Create(text);
        return label;
    }

    /// <summary>
    /// Private copy of the toggle row, with wider horizontal padding and the yellow/red colouring
    /// always applied.
    /// </summary>
    private MetroLayout CreateToggleWidget(string iconNameOn, string iconNameOff, string labelTxt,
                                           bool state, System.Func<bool, bool, MetroWidget> onToggle)
    {
        MetroLayout body = MetroLayout.Create(Direction.horizontal);
        body.SetPadding(0.4f, 0.1f);
        body.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9DisplayFrame));

        MetroIcon icon = MetroIcon.Create(state ? iconNameOn : iconNameOff);
        body.Add(icon);
        body.Add(MetroLabel.Create(labelTxt));

        // The captured icon is reassigned after each swap, so every toggle replaces the icon now
        // shown.
        System.Func<bool, bool, MetroWidget> onToggleInternal = (bool on, bool newState) =>
        {
            MetroIcon newIcon = MetroIcon.Create(newState ? iconNameOn : iconNameOff);
            icon.Replace(newIcon).Destroy();
            icon = newIcon;
            return onToggle(on, newState);
        };

        MetroButtonToggle toggleBtn =
            MetroButtonToggle.Create(state, onToggleInternal);
        toggleBtn.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9Button));
        toggleBtn.AddPressedBackground(new MetroBackgroundSlice9(MenuSkin.Slice9ButtonPressed));
        toggleBtn.SetPadding(0.1f);

        toggleBtn.SetColor(state ? MenuSkin.ColorButtonYellow : MenuSkin.ColorButtonRed);
        toggleBtn.ToggleEvent += delegate(bool newState)
        {
            toggleBtn.SetColor(newState ? MenuSkin.ColorButtonYellow : MenuSkin.ColorButtonRed);
        };

        body.Add(toggleBtn);

        return body;
    }

    /// <summary>
    /// A horizontal row whose flexible spacer pushes a fixed one-unit column to the right. The
    /// square close button sits at the top of that column, with a spacer below it.
    /// </summary>
    public MetroWidget CreateCloseButton(System.Action callback)
    {
        MetroLayout top = MetroLayout.Create(Direction.horizontal);
        top.Add(MetroSpacer.Create());

        MetroLayout right = MetroLayout.Create(Direction.vertical);
        right.SetFixedSize(1f);
        top.Add(right);

        MetroPivot place = MetroPivot.Create(new UnityEngine.Vector3(0, 0, -1));
        place.SetFixedSize(1f);
        right.Add(place);

        MetroButton close = MetroButton.Create(
            new MetroStyleMenuButton(MenuSkin.ColorButtonRed, MenuSkin.FontDefault));
        close.SetConstraint(MetroConstraint.Square);
        close.Add(MetroIcon.Create(MenuSpriteID.ICONCLOSE));
        close.AddSpecialKey(KeyCode.Escape);
        place.Add(close);

        right.Add(MetroSpacer.Create());

        // The caller's action is attached last. MenuPause passes closeSelf, so this button follows
        // the popup guard.
        close.OnButtonClicked += callback;

        return top;
    }
}
