/*
 * Runs one game session from setup to the end-run screen. Create makes a single manager object,
 * and Setup seeds randomness, builds the world, stats, car and HUD, then starts the PlayGameCR
 * coroutine. That coroutine speeds up time, spawns replay ghosts that must share the run's seed,
 * records the car, and polls each frame until the car crashes. It then closes the HUD and fires
 * game-over events. Collected tokens lead into a pachinko round, and both paths end in
 * GameOpExecutor.EndRun and the end-run menu. OnMessage stores the crash position so the pachinko
 * round can appear where the car stopped on screen.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadTripGameManager : Singleton<RoadTripGameManager> {
    private GameSetup _gameSetup;
    private bool _gameOver = false;
    private int _seed;
    private MenuHUD _hud;
    /// <summary>
    /// Grows by 0.5 for each ghost accepted in CreateReplayPuppet, so ghost indicators stack at
    /// distinct depths.
    /// </summary>
    private float _puppetIndicatorOffsetZ;
    private int _bestScore;
    /// <summary>
    /// Set by OnMessage on a car crash, then converted to GUI coordinates as the pachinko start
    /// point.
    /// </summary>
    private Vector3 _carCrashPosition;
    /// <summary>
    /// Ghost visibility setting as of the last frame, compared each frame to detect toggles.
    /// </summary>
    private bool _cachedPuppetEnabled;

    public CarProfile CarProfile { get; private set; }
    public CarController CarController { get; private set; }
    public RoadTripGameStats GameStats { get; private set; }

    /// <summary>
    /// On a second call the existing instance is returned and the new gameSetup is ignored, because
    /// Setup only runs on first creation.
    /// </summary>
    public static RoadTripGameManager Create(GameSetup gameSetup) {
        if(!IsCreated()) {
            GameObject roadTripGameManagerGO = new GameObject("RoadTripGameManager");
            return roadTripGameManagerGO.AddComponent<RoadTripGameManager>().Setup(gameSetup);
        }
        return Instance;
    }

    protected override void OnAwake() {
        // The crash listener is attached here and detached in OnDisable.
        GameEvents.EntityMessageEvent += OnMessage;
        base.OnAwake();
    }

    private void OnDisable() {
        GameEvents.EntityMessageEvent -= OnMessage;
    }

    private RoadTripGameManager Setup(GameSetup gameSetup) {
        PrefabSingleton<GameMusicManager>.Instance.PlayGameMusic();

        // The micro tutorial shows only below a player level read from the key-value database,
        // with 10 used when that key is absent.
        if(AutoSingleton<PlayerLevelManager>.Instance.Current.Level < Databases.KeyValueDB.Get<int>(KeyValues.MINI_TUTORIAL_MAX_DISPLAY_LEVEL, 10)) {
            PrefabSingleton<MicroTutorial>.Instance.Create();
        }

        _gameSetup = gameSetup;
        _puppetIndicatorOffsetZ = 0f;
        // An active event run reuses the event's seed, so its world matches and its ghosts pass
        // the seed check in CreateReplayPuppet. Other runs draw a fresh seed.
        if(!_gameSetup.GameModeEvent.IsActive) {
            _seed = SeedUtil.ResetSeed();
        } else {
            _seed = _gameSetup.GameModeEvent.Seed;
            SeedUtil.SetSeed(_seed);
        }
        AutoSingleton<WorldManager>.Instance.Create(_gameSetup.Location, _gameSetup.Conditions, _seed);
        // Stats are added before SpawnCar because the car factory receives GameStats.
        GameStats = gameObject.AddComponent<RoadTripGameStats>();

        CarController = SpawnCar();
        AutoSingleton<PlayerLevelManager>.Instance.Create();

        AutoSingleton<PachinkoManager>.Instance.Setup(PrefabSingleton<CameraGUI>.Instance.Camera);

        // Without a car there is no HUD and no coroutine, but Setup still returns this instance.
        if(CarController != null) {
            GameStats.Setup(CarController);
            _bestScore = 0;

            // Best score comes from the local leaderboard entry for this mode and the main score's
            // leaderboard, and stays 0 when there is none. It feeds both the HUD and the end-run
            // menu.
            GameModeLeaderboard modeLeaderboard = AutoSingleton<GameStateLocalManager>.Instance.State.Leaderboards.GetEntry(_gameSetup.GameModeEvent.ModeID,_gameSetup.MainScoreData.LeaderboardId);
            if(modeLeaderboard != null) {
                _bestScore = modeLeaderboard.GameInfoBestEver.Score;
            }

            GameModeConfig config = Databases.GameModeDB.GetConfig(_gameSetup.GameModeEvent.ModeID);
            System.Func<int> tokensDelegate = null;
            if(config.Visuals.ShowTokens) {
                // When the mode hides tokens, the HUD receives a null token getter.
                tokensDelegate = () => { return GameStats.GetAmount(LootItemFactory.LOOT_TOKEN); };
            }

            // The HUD is given getters rather than values, so it reads live distance, loot, time,
            // boost and gas on each call.
            _hud = MetroMenuPage.Create<MenuHUD>().Setup(
                    ()=> { return GameStats.Distance; },
                    ()=> { return GameStats.GetAmount(LootItemFactory.LOOT_BUCK); },
                    tokensDelegate,
                    () => { return _gameSetup.Conditions.GetTimeLeft(GameStats.TimeS); },
                    () => { return CarController.CarBoost.BoostState; },
                    () => { return CarController.CarGas.GetGas01(); },
                    () => { return CarController.CarBoost.GetBoost01(); },
                    () => { return GameStats.BestStuntScore; },
                    _bestScore,
                    _gameSetup.MainScoreData.Category,
                    _gameSetup.AllowExit
                    );
            AutoSingleton<MetroMenuStack>.Instance.Push(_hud);

            StartCoroutine(PlayGameCR());
        }
        return this;
    }

    /// <summary>
    /// Places the car at (0, 0.5, 0). It returns null when the factory gives no object or the
    /// object has no CarController, and only a found controller is set up.
    /// </summary>
    private CarController SpawnCar() {
        CarProfile = _gameSetup.Car;

        CarController carController = null;
        GameObject carGO = CarGOFactory.CreateGameGO(CarProfile, _gameSetup, GameStats);
        if(carGO != null) {
            carGO.transform.position = new Vector3(0f, 0.5f, 0f);
            carController = carGO.GetComponent<CarController>();
        }
        if(carController != null) {
            carController.Setup(CarProfile);
        }
        return carController;
    }

    private void OnMessage(EntityMessage em) {
        if(em is EMCarCrash) {
            _carCrashPosition = em.From.Position;
        }
    }

    public bool IsGameOver() {
        return _gameOver;
    }

    private System.Collections.IEnumerator PlayGameCR() {
        // Start time scale
        Time.timeScale = Databases.KeyValueDB.Get<float>(KeyValues.GAMEPLAY_TIMESCALE, 2f);
        _gameOver = false;

        // Wait a frame for camera to be somewhere after world manager creation
        yield return null;

        // Create replay puppets
        List<ReplayPuppet> puppets = CreateReplayPuppets();

        // Tell the world you are starting game
        GameEvents.OnGameStart(_gameSetup);
        GameEvents.OnGameRecordStart();

        // Add replay recorder
        ReplayRecorder recorder = CarController.gameObject.AddComponent<ReplayRecorder>();

        // Setup camera
        PrefabSingleton<CameraGame>.Instance.SetTarget(CarController.transform);

        // Start the puppets
        var pm = AutoSingleton<PersistenceManager>.Instance;
        // Puppets start with the current ghost setting, which is cached here so the loop below
        // only touches visibility when the player toggles it.
        _cachedPuppetEnabled = pm.GhostEnabled;
        puppets.ForEach(p => { p.Play(); p.SetVisible(pm.GhostEnabled); });

        // Start recorder
        recorder.StartRecording();

        // Send setup messages
        EntityMessage.Send(new EMCarStartup(null, null));
        // Setup mode is signalled on at start and switched off once distance passes 40. The flag
        // below makes that switch-off happen once.
        EntityMessage.Send(new EMCarSetup(null, null, true));
        bool setupEndSent = false;

        // Watch the car
        while(!CarController.IsCrashed()) {
            foreach(ReplayPuppet p in puppets) {
                p.UpdateLead(CarController);
                // A catch-up message fires on the frame a puppet's lead flag drops from true to
                // false, carrying the puppet's lead.
                if(p.WasInLead && !p.IsInLead) {
                    GameEvents.OnEntityMessage(new EMCarGhostCatchUp(CarController, null, p.Lead));
                }
                if(pm.GhostEnabled != _cachedPuppetEnabled) {
                    p.SetVisible(pm.GhostEnabled);
                }
            }
            // The cache is updated after every puppet has been checked, so all of them see a
            // toggle in the same frame.
            _cachedPuppetEnabled = pm.GhostEnabled;
            if(!setupEndSent && GameStats.Distance > 40.0f) {
                EntityMessage.Send(new EMCarSetup(null, null, false));
                setupEndSent = true;
            }
            // Hitting the mode's distance or time limit ends the run by calling Crash on the car,
            // rather than by leaving the loop directly.
            if(_gameSetup.Conditions.HasReachConditionsLimit(GameStats.Distance, GameStats.TimeS)) {
                CarController.Crash();
            }
            yield return null;
        }

        // Set before the game-over events, so IsGameOver already reports true to their listeners.
        _gameOver = true;

        PrefabSingleton<GameMusicManager>.Instance.SemiFade();

        puppets.ForEach(p => { p.RemoveGhostIndicator(); } );

        // Close hud
        if(AutoSingleton<MetroMenuStack>.Instance.Peek() == _hud) {
            AutoSingleton<MetroMenuStack>.Instance.Pop();
        }

        // Stop recorder
        recorder.StopRecording();

        // Tell the world you are game over
        GameEvents.OnGameOver(GameStats, _gameSetup);
        GameEvents.OnGameRecordEnd(CarController, GameStats.Distance);

        string friendValnevexId = string.Empty;

        // Prepare continuation
        LootInventory lootInventory = AutoSingleton<GameStateLocalManager>.Instance.State.Profile.LootInventory;
        // Gold and bucks are snapshotted for the end-run menu's before-and-after display. The
        // lambdas capture these locals, so the re-read in continuationPachinko after pachinko
        // rewards are redeemed is what MenuEndRun sees.
        int previousGold = lootInventory.Get(LootItemFactory.LOOT_GOLD).Amount;
        int previousBucks = lootInventory.Get(LootItemFactory.LOOT_BUCK).Amount;
        // Called by EndRun with a success flag, rewards by level and XP gained. It builds the
        // end-run menu, reports the rewards and slides the menu in.
        System.Action<bool, Dictionary<int, List<Reward>>, int> continuationEndRun = (success, levelRewards, xpGained) => {
            MenuEndRun menuEndRun = MetroMenuPage.Create<MenuEndRun>().Setup(_gameSetup, _bestScore, levelRewards, GameStats, previousBucks, previousGold);

            GameEvents.OnEndRunRewards(GameStats, _gameSetup, levelRewards);

            AutoSingleton<MetroMenuStack>.Instance.Push(menuEndRun, MetroAnimation.slideDown);
        };
        System.Action continuationPachinko = () => {
            previousGold = lootInventory.Get(LootItemFactory.LOOT_GOLD).Amount;
            previousBucks = lootInventory.Get(LootItemFactory.LOOT_BUCK).Amount;
            
            // Submits the run with the recorded replay and seed. The second callback loads the
            // menu configuration.
            GameOpExecutor.EndRun(_gameSetup, friendValnevexId, GameStats, recorder.GetReplay(), _seed, continuationEndRun, () => { AutoSingleton<LoadingManager>.Instance.Load(new LoadConfigMenu()); });
        };

        // Return time scale to 1.0f
        Time.timeScale = 1f;
        
        // Start pachinko!
        int tokenCount = GameStats.GetAmount(LootItemFactory.LOOT_TOKEN);
        // A pachinko round needs at least one token. It gets 5 configs picked from the pachinko
        // database, each paired with the first reward its id creates.
        if(tokenCount > 0) {
            int rewardCount = 5;
            List<PachinkoConfig> pachinkoConfigs = new List<PachinkoConfig>();
            List<Reward> rewards = new List<Reward>();
            for(int i = 0; i < rewardCount; ++i) {
                PachinkoConfig config = Databases.PachinkoDB.Pick();
                pachinkoConfigs.Add(config);
                rewards.Add(RewardFactory.Create(config.RewardId)[0]);
            }

            // With winnings, the rewards are redeemed inside a state transaction and shown in a
            // popup whose close action continues to EndRun. With no winnings, it continues
            // directly.
            System.Action<List<Reward>> continuation = wonRewards => {
                if(wonRewards != null && wonRewards.Count > 0) {
                    GameEvents.OnPachinkoRewards(GameStats, _gameSetup, wonRewards);
                    
                    AutoSingleton<GameStateLocalManager>.Instance.State.ExecuteTxn(() => {
                        PlayerProfile playerProfile = AutoSingleton<GameStateLocalManager>.Instance.State.Profile;
                        RewardHelper.Redeem(wonRewards, playerProfile);
                    });
                    AutoSingleton<MetroMenuStack>.Instance.Push(MetroMenuPage.Create<PopupReward>().Setup("txt_pachinkoRewardTitle", "txt_pachinkoRewardDesc", wonRewards,
                    () => {
                        AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
                        continuationPachinko();
                        }));
                } else {
                    continuationPachinko();
                }
            };

            // The crash point goes from world to screen through the game camera, then from screen
            // to GUI world space through the GUI camera, so the pachinko starts where the crash
            // appears.
            Vector3 screenPosition = PrefabSingleton<CameraGame>.Instance.camera.WorldToScreenPoint(_carCrashPosition);
            Vector3 guiPosition = PrefabSingleton<CameraGUI>.Instance.Camera.ScreenToWorldPoint(screenPosition);
            AutoSingleton<PachinkoManager>.Instance.Go(pachinkoConfigs, rewards, continuation, tokenCount, guiPosition);
        } else {
            // Time scale is already back to 1 here, so this is a one-second pause before
            // submitting.
            yield return new WaitForSeconds(1f);
            continuationPachinko();
        }
    }

    /// <summary>
    /// For an event group, it makes one ghost per group player, labelled with the localized self
    /// name when the id matches the session's own id. Otherwise it uses each friend's latest
    /// longest-distance run for this mode, then the player's own latest run. Names are cut to 10
    /// characters, and entries with no usable replay are skipped.
    /// </summary>
    private List<ReplayPuppet> CreateReplayPuppets () {
        List<ReplayPuppet> replayPuppets = new List<ReplayPuppet>();
        GameModeEventGroup gameModeEventGroup = _gameSetup.GameModeEvent.Group;

        if(gameModeEventGroup != null) {
            DictDataNode<GameModeEventGroupPlayer> players = gameModeEventGroup.Players;
            foreach(GameModeEventGroupPlayer player in players.Values) {
                GameRunInfo runInfo = player.GameRunInfo;
                string name = (AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity.GetValnevexId() == player.ValnevexID) ? StringLocalizationExtension.Localize("txt_otherYou") : player.DisplayName;
                name = StringUtil.Trunc(name, 10);
                string pictureUrl = AutoSingleton<SocialManager>.Instance.GetPictureUrl(player.FacebookID, player.GameCenterID, player.GoogleID);
                ReplayPuppet replayPuppet = CreateReplayPuppet(runInfo, name, pictureUrl);
                if(replayPuppet != null) {
                    replayPuppets.Add(replayPuppet);
                }
            }
        } else {
            // Friends
            string leaderboardType = LeaderboardType.longestDistance.ToString();
            List<Friend> friends = AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Friends.Get();
            foreach(Friend friend in friends) {
                GameModeLeaderboard modeLeaderboard = friend.Leaderboards.GetEntry(_gameSetup.GameModeEvent.ModeID, leaderboardType);
                if(modeLeaderboard != null) {
                    GameRunInfo runInfo = modeLeaderboard.GameInfoLatestEvent;
                    string name = StringUtil.Trunc(SocialHelper.GetFriendsName(friend), 10);
                    string pictureUrl = AutoSingleton<SocialManager>.Instance.GetPictureUrl(friend.FacebookID, friend.GameCenterID, friend.GoogleID);
                    ReplayPuppet replayPuppet = CreateReplayPuppet(runInfo, name, pictureUrl);
                    if(replayPuppet != null) {
                        replayPuppets.Add(replayPuppet);
                    }
                }
            }

            // Self
            GameModeLeaderboard localLeaderboard = AutoSingleton<GameStateLocalManager>.Instance.State.Leaderboards.GetEntry(_gameSetup.GameModeEvent.ModeID, leaderboardType);
            if(localLeaderboard != null) {
                GameRunInfo runInfo = localLeaderboard.GameInfoLatestEvent;
                ReplayPuppet replayPuppet = CreateReplayPuppet(runInfo, StringLocalizationExtension.Localize("txt_otherYou"), GameSocialHelper.GetLoggedUserPictureUrl());
                if(replayPuppet != null) {
                    replayPuppets.Add(replayPuppet);
                }
            }
        }
        return replayPuppets;
    }

    /// <summary>
    /// Returns null unless the replay is found and non-empty, was played with this run's seed, and
    /// matches the replay version from the database (fallback 1). The ghost's score is passed only
    /// when the main score category is distance, and is 0 otherwise.
    /// </summary>
    private ReplayPuppet CreateReplayPuppet(GameRunInfo runInfo, string displayName, string pictureUrl) {
        if(runInfo == null) {
            return null;
        }

        // Get compatible replay (version and seed)
        Replay ghostReplay = AutoSingleton<ReplayManager>.Instance.GetReplay(runInfo.Replay);
        if(ghostReplay != null
           && ghostReplay.GetLength() > 0
           && runInfo.Seed == _seed
           && ghostReplay.Version() == Databases.KeyValueDB.Get<int>(KeyValues.REPLAY_VERSION, 1)) {
            // Indicator offsets rise per accepted ghost: the first gets 0.5, the second 1.0.
            _puppetIndicatorOffsetZ += 0.5f;
            return ReplayPuppet.Create(ghostReplay, runInfo.CarProfile, 5f, displayName, pictureUrl, true, _gameSetup.MainScoreData.Category == ScoreCategory.distance ? runInfo.Score : 0, _puppetIndicatorOffsetZ);
        }
        return null;
    }
}
