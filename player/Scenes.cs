/*
 * Builds each scene's objects in code: Boot hands Build to EngineLoop as its SceneBuilder and
 * loads "1.Login", and Build dispatches on the scene name to Login, Lobby or Play. Most components
 * are made through Add, which creates a GameObject inactive, lets an inspector callback fill the
 * component's fields, then activates it. Popup wraps Add and moves a popup's children under its
 * goPopup. Prefab and ItemPrefab attach components to resource prefabs, and Persistent skips a
 * type that already has a live object. The builders depend on call order, because later ones look
 * up objects that earlier ones created, such as the LobbyStage and the shared UIPowerupTip.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The scene table: what Unity's scenes hold, in the plainest form — the game's scene objects and the
    /// Inspector values and references between them that the code reads. No layout and no art.
    /// </summary>
    public static class Scenes
    {
        /// <summary>Where the server stand-in answers (the code names no address: this setting does).</summary>
        public static string ServerUrl = "http://127.0.0.1:8600";
        /// <summary>
        /// Read only while the Login scene is built, when Login copies BattleHost and BattlePort
        /// into AuthConfig. AuthConfig is made with Add, not Persistent, so every build of
        /// "1.Login" takes the current values. The --battle-port option sets BattlePort before Boot
        /// runs.
        /// </summary>
        public static string BattleHost = "127.0.0.1";
        public static ushort BattlePort = 8601;

        /// <summary>Creates the first scene's objects and loads "1.Login", as Unity's player does.</summary>
        public static void Boot(string version = "1.0.0")
        {
            // Set before any scene object exists, so every component created later sees the
            // version given by --version ("1.0.0" by default).
            Application.version = version;
            // Assigned before the LoadScene call below, so the hook is already in place for the
            // first scene as well as for later ones.
            EngineLoop.SceneBuilder = Build;
            UnityEngine.SceneManagement.SceneManager.LoadScene("1.Login");
        }

        public static void Build(string scene)
        {
            // Any other scene name falls through and builds nothing.
            switch (scene)
            {
                case "1.Login": Login(); break;
                case "2.Lobby": Lobby(); break;
                case "3.Play": Play(); break;
            }
        }

        static void Login()
        {
            Add<AuthConfig>(c =>
            {
                c.s3 = ServerUrl + "/s3";
                c.cloudFront = ServerUrl + "/cdn";
                // The live and stage API URLs are the same, so either choice reaches the same
                // server.
                c.apiServerLiveUrl = ServerUrl;
                c.apiServerStageUrl = ServerUrl;
                c.gameServerAddr = BattleHost;
                c.gameServerPort = BattlePort;
                c.packetGuid = "game";
                c.locale = SystemLanguage.English;
            });
            // Configure, SceneLoading, InitBackground and InitManager go through Persistent, so a
            // later return to "1.Login" does not make second copies.
            Persistent<Configure>(c =>
            {
                c.swapTime = 0.2f; c.destroyTime = 0.2f; c.dropTime = 0.1f; c.changingTime = 0.2f; c.hintDelay = 5f;
                c.defaultCreatures = new int[0];
                c.scoreItem = 10; c.finishedScoreItem = 20;
                c.showHint = true; c.overtimeStart = 90f; c.overtimeEnd = 90f; c.comboBunus = 0.1f;
                c.maxTimeBonus = 100f; c.encouragingPopup = 3;
            });
            Persistent<SceneLoading>();
            Persistent<InitBackground>();
            Persistent<InitManager>();
            // The login progress bar starts empty.
            Add<LoginStage>(s => s.progressBar.fillAmount = 0f);
            Add<MsgPopup>();
            Add<WarningPopup>();
            Add<AccountPopup>();
        }

        static void Lobby()
        {
            // LobbyStage must come first, because Chests finds it with FindObjectOfType and uses
            // its goGachaButtons. Team must run before LobbyPopups, which looks up the
            // UIPowerupTip that Team creates.
            Add<LobbyStage>(Home);
            Team();
            LobbyPopups();
            Popup<MsgPopup>();
            Popup<WarningPopup>();
            Add<AccountPopup>();
            // Quest page: three rows (texts under goActive, the countdown under goEmpty) and the reward flight.
            Add<UIQuests>(q => q.questItems = new[] { QuestRow(q, 0), QuestRow(q, 1), QuestRow(q, 2) });
            // The three UICollectItem objects are made inside the inspector, so they are children
            // of UICollectQuest before it activates.
            Add<UICollectQuest>(c => c.collectItems = new[] { Add<UICollectItem>(null, c.transform), Add<UICollectItem>(null, c.transform), Add<UICollectItem>(null, c.transform) });
            Chests();
            // The test panel: the stage, duel and quest tools with their own field defaults.
            var tools = Child("TestPanel", null).transform;
            Add<PvETools>(null, tools);
            Add<PvPTools>(null, tools);
            Add<QuestTools>(null, tools);
        }

        /// <summary>Chest slots, the star chest, the chest opening, the shop and their popups.</summary>
        static void Chests()
        {
            // This lookup relies on Lobby having added LobbyStage already. Without it, lobby is
            // null and the next line throws.
            var lobby = UnityEngine.Object.FindObjectOfType<LobbyStage>();
            // This replaces the empty array that Home set. LobbyStage was activated with that
            // empty array, before these buttons existed.
            lobby.gachaButtons = new UIGachaButton[4];
            // Add runs the inspector at once, so each lambda reads i during its own iteration and
            // the slots get slotIndex 0, 1, 2 and 3.
            for (int i = 0; i < 4; i++)
                lobby.gachaButtons[i] = Add<UIGachaButton>(b => { b.slotIndex = i; b.gachaButton = Add<AnimatedButton>(null, b.transform); }, lobby.goGachaButtons.transform);
            Add<UITopStar>(s => { s.gachaName = "item_gacha_star"; s.gachaButton = Add<AnimatedButton>(null, s.transform); });
            Add<UICollectStar>();
            Add<UICollectPvP>();
            // The three progress items are parented straight to goPopup, so Popup's later move
            // leaves them where they are.
            Popup<PVEProgressPopup>(p => p.items = new[] { Add<UIPvEProgressItem>(null, p.goPopup.transform), Add<UIPvEProgressItem>(null, p.goPopup.transform), Add<UIPvEProgressItem>(null, p.goPopup.transform) });
            Popup<ChestInfoPopup>();

            // Prefab contents the code reads: chest and creature models animate, result rows carry their script.
            for (int id = 1; ChestData.Get(id) != null; id++) Prefab<Animator>(ChestData.Get(id).model);
            // The chest loop above walks ids from 1 and stops at the first id without ChestData:
            // ids 1 to 3 present and 4 missing give three models. This loop gives each creature's
            // level-1 model an Animator.
            foreach (string name in CreatureData.GetAllNames()) Prefab<Animator>(CreatureData.Get(name, 1).model);
            Prefab<UIGachaResultItem>("Prefabs/UI/List/GachaResultItem");
            Add<GachaStage>(g =>
            {
                // goContent is in the keep list as well as being the root, so it is not parented
                // under itself. Every other child of GachaStage moves into goContent.
                Under(g.transform, g.goContent, g.goContent, g.goGachaCanvas);
                // The content and the gacha canvas stay hidden, and off the screen listing, until
                // the gacha shows them.
                g.goContent.SetActive(false);
                g.goGachaCanvas.SetActive(false);
                g.cGachaCanvas.gameObject.AddComponent<UnityEngine.UI.CanvasScaler>();
                g.chestButton = Add<UIChest>(null, g.goContent.transform);
                // Three reward flights, each with four path points named p0 to p3 under its own
                // CoinPath.
                g.rewardPaths = new CoinPath[3];
                for (int i = 0; i < 3; i++)
                    g.rewardPaths[i] = Add<CoinPath>(c => c.paths = new[] { Child("p0", c.transform).transform, Child("p1", c.transform).transform, Child("p2", c.transform).transform, Child("p3", c.transform).transform }, g.goContent.transform);
                g.mshRewardCoins = new MeshRenderer[4];
                for (int i = 0; i < 4; i++)
                {
                    // The coins are bare GameObjects carrying only a MeshRenderer, not components
                    // made through Add.
                    var coin = new GameObject("coin" + i);
                    coin.transform.SetParent(g.goContent.transform, false);
                    g.mshRewardCoins[i] = coin.AddComponent<MeshRenderer>();
                }
            });
            Popup<GachaPopup>();
            // The TextEffect is added but disabled, so the description is not animated until the
            // popup enables it.
            Popup<NewCreaturePopup>(p => { p.descEffect = p.desc.gameObject.AddComponent<TextEffect>(); p.descEffect.enabled = false; });
            Popup<LevelUpPopup>();

            // The shop page: chests and gold for gems, gems for money (item_shop's in-app row).
            Add<UIShopScroll>(s =>
            {
                // Three chest rows go under content, three gold rows under goldSection, and one
                // in-app row under gemSection.
                ShopRow(s.content, ShopItemType.CHEST, "item_gacha_small");
                ShopRow(s.content, ShopItemType.CHEST, "item_gacha_medium");
                ShopRow(s.content, ShopItemType.CHEST, "item_gacha_large");
                foreach (string gold in new[] { "item_gold_1", "item_gold_2", "item_gold_3" })
                    ShopRow(s.goldSection, ShopItemType.GOLD, gold);
                ShopRow(s.gemSection, ShopItemType.INAPP, "com.sprouts.game.gems1");
            });
            Add<UICollectCurrency>(c => c.collectItems = new[] { Add<UICollectItem>(null, c.transform), Add<UICollectItem>(null, c.transform), Add<UICollectItem>(null, c.transform) });
            // The buy button is parented to goPopup itself, so it shows only while the popup is
            // open.
            Popup<ShopItemInfoPopup>(p => p.buyButton = Add<AnimatedButton>(null, p.goPopup.transform));
            Popup<LifeRefillPopup>();
            Popup<PackagePopup>();
        }

        /// <summary>The home page: top info, the stage and battle buttons, the team's model poses, the page scroll and tabs.</summary>
        static void Home(LobbyStage l)
        {
            // A CanvasScaler with a 1080 by 1920 portrait reference resolution for the lobby's
            // main canvas.
            l.mainCanvas.gameObject.AddComponent<UnityEngine.UI.CanvasScaler>().referenceResolution = new Vector2(1080, 1920);
            l.scrollPage = Add<PageScrollSnap>(null, l.transform);
            l.battleButton = Add<AnimatedButton>(null, l.transform);
            l.stageButton = Add<AnimatedButton>(null, l.transform);
            l.goCreaturePoses = new[] { Child("pose0", l.transform), Child("pose1", l.transform), Child("pose2", l.transform) };
            // An empty placeholder for now. Chests fills in the four real buttons after LobbyStage
            // is active.
            l.gachaButtons = new UIGachaButton[0];
            l.goStarterPack.SetActive(false);
            l.goExpProgress.SetActive(false);
            // LobbyStage takes the text fields of the top bar components as its own references, so
            // both update the same objects.
            l.userGold = Add<UITopGold>(null, l.goTopMenu.transform).userGold;
            l.userGem = Add<UITopGem>(null, l.goTopMenu.transform).userGem;
            l.userMedal = Add<UITopMedal>(null, l.goMedal.transform).userMedal;
            Prefab<TMPro.TextMeshProUGUI>("Prefabs/UI/MedalText");
            // qrStatus and qrProgress sit under goQualifyRound. They are active, and listed by the
            // screen, only while that object is active.
            l.qrStatus.transform.SetParent(l.goQualifyRound.transform, false);
            l.qrProgress.transform.SetParent(l.goQualifyRound.transform, false);
            // The array is sized 4 but still holds nulls when UIPageTabs activates; the loop below
            // fills it.
            var tabs = Add<UIPageTabs>(t => t.pageTabs = new PageTab[4], l.transform);
            for (int i = 0; i < 4; i++)
                tabs.pageTabs[i] = Add<PageTab>(t => { t.tabIndex = i; t.gameObject.AddComponent<UnityEngine.UI.Toggle>(); t.goBadge.SetActive(false); }, tabs.transform);
            // tabMenu is the Toggle of each tab, in the same order as pageTabs.
            l.tabMenu = Array.ConvertAll(tabs.pageTabs, t => t.GetComponent<UnityEngine.UI.Toggle>());
            // The MainCamera tag makes this camera the one Camera.main returns in the lobby.
            Add<Move3DCamera>(m => { m.gameObject.AddComponent<Camera>(); m.gameObject.tag = "MainCamera"; });
            Add<UICheckInternet>();
            Add<UIGettingExpStars>();
        }

        /// <summary>The team page: three team slots over the creature list, and the shared ability tip.</summary>
        static void Team()
        {
            // One tip is shared by every powerup icon in the team slots and by the lobby popups.
            var tip = Add<UIPowerupTip>();
            Add<UIMyTeam>(t => t.myTeams = new[] { TeamSlot(t, tip), TeamSlot(t, tip), TeamSlot(t, tip) });
            Add<UITeamScroll>(s => s.goArrows.SetActive(false));
            Add<UICreatures>(c => c.prefabItem = Resources.Load<GameObject>("Prefabs/UI/List/UICreatureItem"));
        }

        /// <summary>
        /// Each slot gets its own two powerup icons, both pointing at the shared tip.
        /// </summary>
        static UITeamSlot TeamSlot(UIMyTeam team, UIPowerupTip tip) => Add<UITeamSlot>(s =>
        {
            s.iconActive = Add<UIPowerupIcon>(i => { i.tip = tip; i.type = 1; }, s.transform);
            s.iconPassive = Add<UIPowerupIcon>(i => { i.tip = tip; i.type = 1; }, s.transform);
            s.goButtons.SetActive(false);
            s.goEquip.SetActive(false);
            s.iconCreature.gameObject.AddComponent<Animator>();
        }, team.transform);

        /// <summary>The lobby's popups for creatures, currencies, the profile and the settings.</summary>
        static void LobbyPopups()
        {
            // Found rather than created here, so it is the tip that Team made.
            var tip = UnityEngine.Object.FindObjectOfType<UIPowerupTip>();
            foreach (string name in CreatureData.GetAllNames()) Prefab<UnityEngine.UI.Image>(CreatureData.Get(name, 1).model2d);
            Prefab<UIUpgradeChangeItem>("Prefabs/UI/List/UpgradeChangeItem");
            Popup<ContextMenuPopup>();
            Popup<SwapModePopup>();
            Popup<SwapPopup>();
            Popup<CreaturePopup>(p =>
            {
                p.obsToolTip = Add<UIPowerupIcon>(i => i.tip = tip, p.transform);
                // Only the first description is flagged _isActive. The second keeps the default.
                p.activePowerup = Add<UIPowerupDesc>(d => d._isActive = true, p.transform);
                p.passivePowerup = Add<UIPowerupDesc>(null, p.transform);
                p.goUpgradeButton.AddComponent<UnityEngine.UI.Image>();
            });
            // goPopupBG gets a button, and Popup keeps goPopupBG outside goPopup.
            Popup<UpgradePopup>(p => p.goPopupBG.AddComponent<UnAnimatedButton>());
            Popup<CurrencyPopup>();
            Popup<CreatureUnlockPopup>(p =>
            {
                // Each call makes a new one-slot array, so there are twelve separate slots: the
                // default tier plus eleven stage tiers.
                UICreatureSlot[] Tier() => new[] { Add<UICreatureSlot>(null, p.transform) };
                p.default_creatures = Tier();
                (p.stage1_creatures, p.stage2_creatures, p.stage3_creatures, p.stage4_creatures) = (Tier(), Tier(), Tier(), Tier());
                (p.stage5_creatures, p.stage6_creatures, p.stage7_creatures, p.stage8_creatures) = (Tier(), Tier(), Tier(), Tier());
                (p.stage9_creatures, p.stage10_creatures, p.stage11_creatures) = (Tier(), Tier(), Tier());
                // Four arrays of eleven entries each, with index i filled by children named tier
                // i, unlock i, goUnlock i and goUnlocked i.
                p.tierBackgrounds = new UnityEngine.UI.Image[11];
                p.tier_unlocks = new TMPro.TextMeshProUGUI[11];
                p.goTierUnlock = new GameObject[11];
                p.goTierUnlocked = new GameObject[11];
                for (int i = 0; i < 11; i++)
                {
                    p.tierBackgrounds[i] = Child("tier" + i, p.transform).AddComponent<UnityEngine.UI.Image>();
                    p.tier_unlocks[i] = Child("unlock" + i, p.transform).AddComponent<TMPro.TextMeshProUGUI>();
                    p.goTierUnlock[i] = Child("goUnlock" + i, p.transform);
                    p.goTierUnlocked[i] = Child("goUnlocked" + i, p.transform);
                }
            });
            Popup<ProfilePopup>();
            Popup<SettingPopup>();
            Popup<ChangePopup>();
            Popup<AppReviewPopup>();
            Popup<NewPvEPopup>(p => p.prefabItem = Resources.Load<GameObject>("Prefabs/UI/List/UINewPvEItem"));
            Popup<SelectPvEPopup>(p =>
            {
                // Three entries per array, one for each creature of the team.
                p.teamIcon = new UnityEngine.UI.Image[3];
                p.teamAffinity = new UnityEngine.UI.Image[3];
                p.teamAbility = new UIPowerupIcon[3];
                p.teamLv = new TMPro.TextMeshProUGUI[3];
                for (int i = 0; i < 3; i++)
                {
                    p.teamIcon[i] = Child("teamIcon" + i, p.transform).AddComponent<UnityEngine.UI.Image>();
                    p.teamAffinity[i] = Child("teamAffinity" + i, p.transform).AddComponent<UnityEngine.UI.Image>();
                    p.teamAbility[i] = Add<UIPowerupIcon>(a => a.tip = tip, p.transform);
                    p.teamLv[i] = Child("teamLv" + i, p.transform).AddComponent<TMPro.TextMeshProUGUI>();
                }
                p.startButton = Add<AnimatedButton>(null, p.transform);
            });
            Tutorial(true, LobbyTutorial);
            Popup<GreetingPopup>();
            Popup<LobbyNewCreaturePopup>(p => { p.descEffect = p.desc.gameObject.AddComponent<TextEffect>(); p.descEffect.enabled = false; });
            Popup<JoinPopup>();
            // Six PvP tiers, with a matching six-slot contentPos array.
            Popup<PvPPopup>(p => { p.pvpTiers = Enumerable.Range(0, 6).Select(_ => Add<UIPvPTier>(null, p.transform)).ToArray(); p.contentPos = new float[6]; });
        }

        /// <summary>A popup whose texts and parts sit under goPopup, so they are on screen only while it is open.</summary>
        static T Popup<T>(Action<T> inspector = null) where T : BasePopup<T> => Add<T>(p =>
        {
            // The caller's inspector runs first, so anything it adds under the popup is moved
            // under goPopup too.
            inspector?.Invoke(p);
            // ToArray takes a snapshot before reparenting. Moving children while enumerating the
            // live transform would skip some of them.
            foreach (Transform child in p.transform.Cast<Transform>().ToArray())
                if (child != p.goPopup.transform && (p.goPopupBG == null || child != p.goPopupBG.transform))
                    child.SetParent(p.goPopup.transform, false);
        });

        static GameObject Child(string name, Transform parent)
        {
            // Unlike Add, the object is active at once and carries no component.
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// A shop row holds its type, its item name and its own main button.
        /// </summary>
        static UIShopItem ShopRow(Transform parent, ShopItemType type, string item) =>
            Add<UIShopItem>(r => { r.itemType = type; r.shopItemName = item; r.mainButton = Add<AnimatedButton>(null, r.transform); }, parent);

        /// <summary>Moves the children of owner, but keep, under root.</summary>
        static void Under(Transform owner, GameObject root, params GameObject[] keep)
        {
            // Walks backwards because SetParent removes the child from owner and shifts later
            // indices. With three children, moving index 2 first leaves indices 0 and 1 in place.
            for (int i = owner.childCount - 1; i >= 0; i--)
                if (Array.IndexOf(keep, owner.GetChild(i).gameObject) < 0) owner.GetChild(i).SetParent(root.transform, false);
        }

        /// <summary>The placeholder prefab at this path carries T, as the real prefab does.</summary>
        static void Prefab<T>(string path) where T : Component
        {
            // The component is added only if it is missing, so building a scene again does not
            // stack duplicates on the loaded prefab.
            var go = Resources.Load<GameObject>(path);
            if (go.GetComponent<T>() == null) go.AddComponent<T>();
        }

        /// <summary>The placeholder gem prefab at this path carries the item's renderer, animator, script and tap button.</summary>
        static void ItemPrefab(string path)
        {
            var prefab = Resources.Load<GameObject>(path);
            // A prefab that already has Item was prepared on an earlier build, so none of its
            // components are added twice.
            if (prefab.GetComponent<Item>() != null) return;
            prefab.AddComponent<SpriteRenderer>();
            prefab.AddComponent<Animator>();
            var item = prefab.AddComponent<Item>();
            item.fxParticles = new ParticleSystem[0];
            item.goSubIcon.AddComponent<SpriteRenderer>();
            prefab.AddComponent<SpecialItemButton>();
        }

        /// <summary>
        /// The row's texts and claim button go under goActive and the countdown under goEmpty, so
        /// the screen listing shows one group or the other depending on which object is active.
        /// </summary>
        static UIQuestItem QuestRow(UIQuests page, int index) => Add<UIQuestItem>(r =>
        {
            r.index = index;
            r.claimButton = Add<AnimatedButton>(null, r.goActive.transform);
            foreach (Component c in new Component[] { r.title, r.desc, r.status, r.amount, r.progress, r.reward })
                c.transform.SetParent(r.goActive.transform, false);
            r.remainTime.transform.SetParent(r.goEmpty.transform, false);
        }, page.transform);

        static void Play()
        {
            // The message, warning and account popups are made again for the play scene, built
            // with plain Add as in Login.
            Add<MsgPopup>();
            Add<WarningPopup>();
            Add<AccountPopup>();
            // The board: its curves, the power-up slots, the reshuffle popup, the objectives UI.
            var linear = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            // One linear curve from (0,0) to (1,1) serves all four gem curves.
            Add<GemAnimCurves>(c => { c.destroyCurve = c.dropCurve = c.dropCurve2 = c.dropCurve3 = linear; });
            var powerUps = Add<PowerUpController>();
            // The three PowerUpItem objects are added after the controller is active, into its
            // existing powerUpItems list.
            for (int k = 0; k < 3; k++) powerUps.powerUpItems.Add(Add<PowerUpItem>(null, powerUps.transform));
            Add<NoMatchPopup>();
            // The match: the team and objective rows, the moves and clock under the puzzle panel,
            // the creatures, the versus screen, the cheers, the pause and the two results.
            Add<UIController>(u =>
            {
                // Each team row has three slots under its own team slot object.
                u.newLocalTeamSlots = Slots(u.goLocalTeamSlot.transform);
                u.newOppTeamSlots = Slots(u.goOppTeamSlot.transform);
                // All four fields share one empty array.
                u.twMyTeam = u.twOppTeam = u.twLocalDefense = u.twOppDefense = new TweenPosition[0];
                u.cachedDamages = new TMPro.TextMeshProUGUI[0];
                u.goObjectives.AddComponent<TweenPosition>().animationCurve = linear;
                u.goCollection.AddComponent<UnityEngine.UI.HorizontalLayoutGroup>();
                u.rectHPBar.gameObject.AddComponent<UnityEngine.UI.Image>();
                // The texts move under goMoves and the collection under goObjectives, and then
                // both go under goPuzzle, so all of them show and hide with the puzzle panel.
                foreach (Component c in new Component[] { u.limitText, u.movesText, u.timesText }) c.transform.SetParent(u.goMoves.transform, false);
                u.goCollection.transform.SetParent(u.goObjectives.transform, false);
                u.goObjectives.transform.SetParent(u.goPuzzle.transform, false);
                u.goMoves.transform.SetParent(u.goPuzzle.transform, false);
            });
            Prefab<UICollection>("Prefabs/UI/List/Collection");
            Prefab<UIHistoryItem>("Prefabs/UI/List/ActiveHistoryItem");
            // For each creature, the level-1 model and its 2D image are prepared, including the
            // "_B" variant of the image path.
            foreach (string name in CreatureData.GetAllNames())
            {
                var cData = CreatureData.Get(name, 1);
                Prefab<Animator>(cData.model);
                Prefab<UnityEngine.UI.Image>(cData.model2d);
                Prefab<UnityEngine.UI.Image>(cData.model2d + "_B");
            }
            Add<CreatureController>();
            Popup<IntroPlayPopup>(p =>
            {
                p.myTeam = Add<UIIntroTeamSlot>(t => t.slots = Slots(t.transform), p.transform);
                p.opponentTeam = Add<UIIntroTeamSlot>(t => t.slots = Slots(t.transform), p.transform);
            });
            Popup<InspiringPopup>(p => p.ratings = new[] { Child("good", p.transform), Child("great", p.transform), Child("amazing", p.transform) });
            Popup<PausePopup>();
            Popup<ChatPopup>();
            Popup<ObstaclePopup>();
            Popup<NewGoalPopup>();
            Popup<ResultPvEPopup>(p =>
            {
                // The win text sits in the win panel, which only a win shows.
                p.winText.transform.SetParent(p.goWinStage.transform, false);
                p.goNextButton.AddComponent<Animator>();
                p.goNextButton.AddComponent<AnimatedButton>();
                p.goLobby.AddComponent<AnimatedButton>();
                p.goTryAgainButton.AddComponent<AnimatedButton>();
            });
            Popup<ResultWinPopup>(p =>
            {
                p.myTeam = Add<UIResultTeamSlot>(t => t.slots = Slots(t.transform), p.transform);
                p.opponentTeam = Add<UIResultTeamSlot>(t => t.slots = Slots(t.transform), p.transform);
                p.goLobby.AddComponent<Animator>();
                p.goLobby.AddComponent<AnimatedButton>();
            });
            // The board's camera (orthographic, the 9 columns across the screen), its prefabs and the board.
            var cam = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            // orthographicSize is half the view height, so 8 shows 16 world units from top to
            // bottom around the origin.
            cam.orthographic = true;
            cam.orthographicSize = 8f;
            // The camera sits at z -10, in front of a board laid out at z 0.
            cam.transform.position = new Vector3(0f, 0f, -10f);
            // These prefabs are set up before PlayStage is added below.
            Prefab<Node>(Configure.NodePrefab());
            Prefab<Tile>(Configure.TilePrefab());
            Prefab<Obstacle>(Configure.Obstacle());
            Prefab<Counter>(Configure.Counter());
            // Six gem prefabs, covering the plain gem, rainbow, ability, bomb, column and row
            // kinds, get the item components.
            foreach (string path in new[] { Configure.Gem(), "Prefabs/Items/breaker_rainbow", "Prefabs/Items/item_ability", Configure.PowerGemBomb(), Configure.PowerGemCol(), Configure.PowerGemRow() })
                ItemPrefab(path);
            // The tutorial mask and the opponent creature effect start hidden.
            Add<PlayStage>(c => { c.goFTUEMask.SetActive(false); c.fxOppCreatureApear.SetActive(false); });
            Add<AIPowerUpController>();
            // The duel: the opponent's board beside the player's, seen by its minimap camera, and its prefabs.
            Add<OpponentStage>(o => o.transform.position = new Vector3(100f, 0f, 0f));
            // The opponent stage sits at x 100, away from the player's board at the origin. Each
            // AI item prefab gets a renderer and an AItem script.
            foreach (string item in new[] { "ai_item", "ai_item_bomb", "ai_item_col", "ai_item_row", "ai_item_ability", "ai_breaker_rainbow" })
            {
                Prefab<SpriteRenderer>("Prefabs/Items/AI/" + item);
                Prefab<AItem>("Prefabs/Items/AI/" + item);
            }
            Prefab<ANode>(Configure.ANodePrefab());
            Prefab<Obstacle>(Configure.ObstacleAI());
            Prefab<Counter>(Configure.CounterAI());
            // The same HP prefab gets a SpriteRenderer and then an HPBlock.
            Prefab<SpriteRenderer>(HPData.GetAIPrefab());
            Prefab<HPBlock>(HPData.GetAIPrefab());
            // The play scene has its own FTUEPopup with lobbyFTUE false and the game parts.
            Tutorial(false, GameTutorial);
        }

        /// <summary>
        /// The tutorial's parts, as FTUEPart's constants and FTUEStep's branches name them: stage number (0 for
        /// the gacha, upgrade and arena parts), its steps' group and their count (stepNo is the child's place).
        /// </summary>
        static readonly (int stage, FTUEStepGroup group, int steps)[] LobbyTutorial =
        {
            (1, FTUEStepGroup.Lobby, 3), (2, FTUEStepGroup.Lobby, 1), (3, FTUEStepGroup.Lobby, 1), (4, FTUEStepGroup.Lobby, 1),
            (5, FTUEStepGroup.Lobby, 6), (8, FTUEStepGroup.Lobby, 6), (10, FTUEStepGroup.Lobby, 1), (15, FTUEStepGroup.Lobby, 6),
            (16, FTUEStepGroup.Lobby, 1), (20, FTUEStepGroup.Lobby, 6),
            (0, FTUEStepGroup.Gacha, 4), (0, FTUEStepGroup.Upgrade, 7), (0, FTUEStepGroup.Arena, 1),
        };
        /// <summary>
        /// Seventeen game parts, all in the Game group, against thirteen lobby parts.
        /// </summary>
        static readonly (int stage, FTUEStepGroup group, int steps)[] GameTutorial =
        {
            (1, FTUEStepGroup.Game, 5), (2, FTUEStepGroup.Game, 3), (3, FTUEStepGroup.Game, 3), (4, FTUEStepGroup.Game, 3),
            (5, FTUEStepGroup.Game, 2), (6, FTUEStepGroup.Game, 4), (8, FTUEStepGroup.Game, 3), (10, FTUEStepGroup.Game, 3),
            (14, FTUEStepGroup.Game, 3), (24, FTUEStepGroup.Game, 1), (44, FTUEStepGroup.Game, 1), (54, FTUEStepGroup.Game, 1),
            (57, FTUEStepGroup.Game, 1), (73, FTUEStepGroup.Game, 1), (83, FTUEStepGroup.Game, 1), (94, FTUEStepGroup.Game, 1),
            (104, FTUEStepGroup.Game, 1),
        };

        /// <summary>FTUEPopup with its parts as children, each with its (inactive) steps: a bubble text, and the name field on lobby 1.1.</summary>
        static FTUEPopup Tutorial(bool lobby, (int stage, FTUEStepGroup group, int steps)[] parts) => Add<FTUEPopup>(p =>
        {
            p.lobbyFTUE = lobby;
            foreach (var (stage, group, steps) in parts)
            {
                // Names join the stage and the group, for example "Part5Lobby" or "Part0Gacha".
                var go = new GameObject("Part" + stage + group);
                // The part is built inactive so its steps exist before FTUEPart activates.
                go.SetActive(false);
                go.transform.SetParent(p.transform, false);
                var part = go.AddComponent<FTUEPart>();
                part.stage = stage;
                // Steps are numbered from 1, so the k-th child is named "Stepk" and sits in the
                // k-th place.
                for (int k = 1; k <= steps; k++)
                {
                    var s = Child("Step" + k, go.transform);
                    s.SetActive(false);
                    var step = s.AddComponent<FTUEStep>();
                    step.group = group;
                    // For Lobby, stage 5, step 2, this gives "ftue_lobby_5_2".
                    step.funnelString = string.Format("ftue_{0}_{1}_{2}", group, stage, k).ToLower();
                    step.delayedObjects = new GameObject[0];
                    step.goChat.AddComponent<TMPro.TextMeshProUGUI>().text = string.Format("Tutorial: {0} part {1}, step {2}", group, stage, k);
                    // Only the first step of lobby part 1 gets the name field.
                    if (lobby && stage == 1 && k == 1) s.AddComponent<FTUEChangeName>();
                }
                // The part becomes active while its steps stay inactive.
                go.SetActive(true);
                // A later part of the same group would overwrite these fields. In LobbyTutorial,
                // Gacha, Upgrade and Arena each appear once.
                if (group == FTUEStepGroup.Gacha) p.gachaFTUE = part;
                if (group == FTUEStepGroup.Upgrade) p.upgradeFTUE = part;
                if (group == FTUEStepGroup.Arena) p.arenaFTUE = part;
            }
        });

        /// <summary>Three creature slots of a team.</summary>
        static UINewTeamSlot[] Slots(Transform parent) => new[] { Add<UINewTeamSlot>(null, parent), Add<UINewTeamSlot>(null, parent), Add<UINewTeamSlot>(null, parent) };

        /// <summary>
        /// A scene object: built inactive so its Inspector values are set before Awake, as Unity loads a
        /// scene, then activated.
        /// </summary>
        public static T Add<T>(Action<T> inspector = null, Transform parent = null) where T : MonoBehaviour
        {
            // The object is named after the type, so the screen listing shows paths such as
            // "UIQuests/UIQuestItem/…".
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent, false);
            var c = go.AddComponent<T>();
            // The inspector works on the inactive object, so fields and child objects are in place
            // before activation.
            inspector?.Invoke(c);
            // Activation comes last, when the component starts running with the values the
            // inspector set.
            go.SetActive(true);
            return c;
        }

        /// <summary>A DontDestroyOnLoad object of the first scene: made once, kept when the scene comes back.</summary>
        static void Persistent<T>(Action<T> inspector = null) where T : MonoBehaviour
        {
            // If a live T exists, for example one kept from an earlier load of the first scene,
            // nothing is made and the inspector does not run.
            if (UnityEngine.Object.FindObjectOfType<T>() == null) Add(inspector);
        }
    }
}
