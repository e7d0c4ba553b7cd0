// The host's part for every screen of the game: builds the objects that the screen's scene holds
// (names, children and Inspector fields as the scripts look them up, blank placeholder art, prefabs
// as assets), runs frames until its requests settle, performs the actions, and prints the screen
// after each step.
//
//   dotnet run --project example -- SCREEN [ACTION ...]
//
// SERVER_URL (default http://127.0.0.1:5000/) is the game's server, set into RequestManager.ServerUrl
// as the scene's Inspector would, and the proxy for the daily levels' own addresses. DATA_DIR is the
// persistent-data folder (default: a folder in the temp folder), so runs can start clean or go on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Assets.Scripts.Common;
using Assets.Scripts.DayLevelsManagerNS;
using AdvertManagerNS;
using Common;
using Common.Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Drives the game's scripts from the command line, one screen per run. Main calls Start, then
/// Build, then Step once, then Perform for each further argument in order. Each screen method fills
/// two shared statics: actions, read by Perform for names it does not handle itself, and status,
/// called by Step after every printed screen. Start empties both and sets the data paths, so it
/// must run before Build. Some screen methods also write their files or PlayerPrefs under those
/// paths before the scene is made.
/// </summary>
public static class Example
{
    public static readonly string ServerUrl = Environment.GetEnvironmentVariable("SERVER_URL") ?? "http://127.0.0.1:5000/";
    /// <summary>
    /// The cache path is derived from this as a sibling folder, DataDir + "-cache", not a folder
    /// inside it.
    /// </summary>
    public static readonly string DataDir = Environment.GetEnvironmentVariable("DATA_DIR") ?? Path.Combine(Path.GetTempPath(), "game-example");

    /// <summary>Lines printed after the screen at each step, for screens whose result is not on screen.</summary>
    static Action status = () => { };
    /// <summary>Screen-specific actions, by their name before the colon.</summary>
    static Dictionary<string, Action<string>> actions = new Dictionary<string, Action<string>>();

    public static int Main(string[] args)
    {
        // With no screen name, the names Build accepts are printed and the exit code is 1; no
        // scene is made.
        if (args.Length == 0)
        {
            Console.WriteLine("screens: promo promo2 advert analytics levels championship daily newsbtn news avatar profile social keyboard back");
            return 1;
        }
        Console.WriteLine("> start");
        Start();
        Build(args[0]);
        Step("start");
        // Perform ends with its own Step, so the output alternates "> action" and "--- action"
        // blocks, one pair per argument.
        foreach (string action in args.Skip(1)) Perform(action);
        return 0;
    }

    /// <summary>What the device gives the app before its first scene.</summary>
    public static void Start()
    {
        // Set before any scene exists, so the proxy is already in the environment when a script
        // starts its first request.
        Environment.SetEnvironmentVariable("http_proxy", ServerUrl);
        Application.persistentDataPath = DataDir;
        Application.temporaryCachePath = DataDir + "-cache";
        // Start is public and may run more than once; clearing status and actions here keeps a
        // screen's lines and actions from carrying over into the next Build.
        status = () => { };
        actions = new Dictionary<string, Action<string>>();
    }

    static void Step(string what)
    {
        // Settling first means the printed screen and the status lines show the answers to
        // requests started by the last action, not the state before they arrive.
        Host.Settle();
        Console.WriteLine("--- " + what);
        Console.Write(Host.Print());
        status();
    }

    /// <summary>tap:PATH, tapoff:PATH (released off it), escape, pause (to the background and back),
    /// skip:SECONDS (the clock moves on), sleep:SECONDS (frames for that long), or the screen's own.</summary>
    public static void Perform(string action)
    {
        // Only the first colon splits: "sync:a:b" gives name "sync" and arg "a:b". Without a colon
        // arg is null, which is how "pick" alone picks no file.
        string name = action.Split(':')[0], arg = action.Contains(':') ? action.Substring(name.Length + 1) : null;
        Console.WriteLine("> " + action);
        // PATH is a GameObject.Find path such as "Canvas/Input"; tap releases on the object,
        // tapoff releases off it.
        if (name == "tap" || name == "tapoff") Host.Tap(GameObject.Find(arg), name == "tap");
        else if (name == "escape") Host.PressKey(KeyCode.Escape);
        else if (name == "pause") { Host.Pause(true); Host.Pause(false); }
        else if (name == "skip") Host.Skip(double.Parse(arg));
        else if (name == "sleep") for (var end = DateTime.Now.AddSeconds(double.Parse(arg)); DateTime.Now < end; Thread.Sleep(20)) Host.Frame();
        else actions[name](arg);
        Step(action);
    }

    /// <summary>
    /// Every object gets a RectTransform, so UI components can be added and News can set
    /// anchoredPosition and sizeDelta through GetComponent&lt;RectTransform&gt;().
    /// </summary>
    static GameObject Obj(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent.transform);
        return go;
    }

    static Text Label(string name, GameObject parent)
    {
        return Obj(name, parent).AddComponent<Text>();
    }

    static GameObject Button(string name, GameObject parent, UnityAction onClick)
    {
        GameObject go = Obj(name, parent);
        // The listener is the screen script's own public method, wired as the Inspector's On Click
        // list would wire it.
        go.AddComponent<Button>().onClick.AddListener(onClick);
        return go;
    }

    static Sprite Art(string path) { return Resources.Load<Sprite>(path); }

    /// <summary>Builds a scene root as a scene file would: every object and field first, then Awake.</summary>
    static GameObject Scene(string name, Action<GameObject> build)
    {
        // Kept inactive while build runs so no Awake sees a field still unset (for example
        // UserItemPrefab); activation at the end wakes every script with all fields in place.
        GameObject root = Obj(name, null);
        root.SetActive(false);
        build(root);
        root.SetActive(true);
        return root;
    }

    static GameObject Prefab(string name, Action<GameObject> build)
    {
        GameObject root = Obj(name, null);
        // Marked as an asset before any component is added, as a prefab file would be; the
        // returned root goes into a scene field such as UserItemPrefab or NewsTile.
        Host.MarkAsset(root);
        build(root);
        return root;
    }

    /// <summary>The managers object of the first scene, kept across scenes.</summary>
    static void Managers()
    {
        // RequestManager's Awake keeps the first instance across scene loads and destroys any
        // later copy; ServerUrl is set while the root is still inactive, so it is there by the
        // time Awake runs.
        Scene("Managers", root =>
        {
            root.AddComponent<RequestManager>().ServerUrl = ServerUrl;
            root.AddComponent<FileDownloadManager>();
            root.AddComponent<ChampionshipManager>();
        });
    }

    public static void Build(string screen)
    {
        switch (screen)
        {
            case "promo": Promo(false); break;
            case "promo2": Promo(true); break;
            case "advert": Advert(); break;
            case "analytics": Analytics(); break;
            case "levels": Levels(); break;
            case "championship": Championship(); break;
            case "daily": Daily(); break;
            case "newsbtn": NewsButton(); break;
            case "news": News(); break;
            case "avatar": Avatar(); break;
            case "profile": Profile(); break;
            case "social": SocialGames(); break;
            case "keyboard": Keyboard(); break;
            case "back": Back(); break;
            // Unknown names throw out of Main; nothing catches this.
            default: throw new ArgumentException("no screen " + screen);
        }
    }

    /// <summary>The promo screen; promo2 is the downloaded one, whose config and image the opening screen provides.</summary>
    static void Promo(bool downloaded)
    {
        // persistentDataPath was set by Start, so Build must come after it. AdConf is a static set
        // before the scene wakes, so Ad2Btn finds it on start.
        if (downloaded)
        {
            Ad2Btn.AdConf = new AdConfig { name = "promo2.jpg", link = "https://apps.example/promo2" };
            string image = Path.Combine(Application.persistentDataPath, Ad2Btn.AdConf.name);
            // A blank 800 by 1100 JPEG is written only when the file is missing, so a run with a
            // kept DATA_DIR reuses whatever image is already there.
            if (!File.Exists(image)) File.WriteAllBytes(image, new Texture2D(800, 1100).EncodeToJPG());
        }
        Scene("MainScene", root =>
        {
            GameObject back = Obj("BackBtn", Obj("StatusPanel", root));
            // The collider lets the button receive mouse-up; BackBtn then plays the "click" sound
            // and calls EndSceneFunc if the scene set one.
            back.AddComponent<Collider2D>();
            back.AddComponent<BackBtn>();
            GameObject button = Obj("AdBtn", root);
            button.AddComponent<SpriteRenderer>();
            button.AddComponent<Collider2D>();
            if (downloaded)
            {
                root.AddComponent<Ad2Scene>();
                button.AddComponent<Ad2Btn>();
                // The downloaded promo needs no app list, so the return skips AdScene and the
                // AdAppInfo array.
                return;
            }
            root.AddComponent<AdScene>();
            button.AddComponent<AdBtn>().AdAppInfoArray = new List<AdBtn.AdAppInfo>
            {
                new AdBtn.AdAppInfo { ButtonSprite = Art("Promo/Hard"), Name = "Hard", Link = "https://apps.example/hard" },
                new AdBtn.AdAppInfo { ButtonSprite = Art("Promo/Winter"), Name = "Winter", Link = "https://apps.example/winter" }
            };
        });
        // The keys are the visit-flag keys: the app's Name ("Winter") and AdConf.name
        // ("promo2.jpg"); GetInt prints 0 while a key is unset.
        status = () => Console.WriteLine("visit flags: Winter=" + PlayerPrefs.GetInt("Winter") + " promo2.jpg=" + PlayerPrefs.GetInt("promo2.jpg"));
    }

    static void Advert()
    {
        Scene("Advert", root =>
        {
            Obj("AppturboBtn", root).AddComponent<AdvertAppturboBtn>();
            Obj("AppturboBigBtn", root).AddComponent<AdvertAppturboBigBtn>();
        });
        status = () => Console.WriteLine("AdvertManager: StartAppturbo=" + AdvertManager.StartAppturbo() + " unlocked=" + AdvertManager._isAppturboUnlock() + " performed=" + AdvertManager._isAppturboPerformed());
    }

    /// <summary>Actions on and off switch analytics, as the settings screen does; each step sends a screen, an event and a timing.</summary>
    static void Analytics()
    {
        // Both actions only flip the flag; the effect shows in the hits that status sends at every
        // step after it.
        actions["on"] = arg => Analitics.Enabled = true;
        actions["off"] = arg => Analitics.Enabled = false;
        status = () =>
        {
            Console.WriteLine("analytics enabled: " + Analitics.Enabled);
            Analitics.Provider.LogScreen("Settings");
            Analitics.Provider.LogEvent("Settings", "open", null, 0L);
            Analitics.Provider.LogTiming("Settings", 1500L, "load", null);
        };
    }

    /// <summary>Nine preset level buttons; the files of levels 0 to 7 are there, as the championship
    /// screen leaves them, and level 0 was passed.</summary>
    static void Levels()
    {
        // Levels 0 to 7 get a placeholder file written only if none exists, so of the nine buttons
        // (0 to 8) only button 8 has no file.
        for (int i = 0; i < 8; i++)
        {
            string file = Path.Combine(Application.persistentDataPath, string.Format("level_0_1_{0}.xml", i));
            if (!File.Exists(file)) File.WriteAllText(file, "<level/>");
        }
        // Stored as the int of LevelState.Passed, which is 2 (Locked 0, Available 1), and only
        // when no state is saved yet, so a kept DATA_DIR keeps the earlier state.
        if (!PlayerPrefs.HasKey("level_0_1/0")) PlayerPrefs.SetInt("level_0_1/0", (int)LevelState.Passed);
        Scene("ChampionshipMenu", root =>
        {
            ChampionshipLevelButtons menu = root.AddComponent<ChampionshipLevelButtons>();
            for (int i = 0; i < 9; i++)
            {
                GameObject go = Obj("Level" + i, root);
                go.AddComponent<Image>().sprite = Art("Levels/Open");
                go.AddComponent<Selectable>();
                go.AddComponent<Collider2D>();
                Label("CrystalCount", go);
                Label("LevelLabel", go);
                var button = go.AddComponent<ChampionshipLevelButton>();
                button.LevelNum = i;
                button.spritePassed = Art("Levels/Passed");
            }
            Button("Back", root, menu.Back);
        });
        status = () =>
        {
            // SceneChange.FromLevelMenuToGame stores the chosen level in
            // SceneSharingInfo.CurrentLevel before loading "Game", so its File is readable here
            // once the scene has changed.
            if (Application.loadedLevelName == "Game") Console.WriteLine("Game level: " + SceneSharingInfo.CurrentLevel.File);
        };
    }

    /// <summary>The championship screen; the signed-in user's id is the one the sign-in screen stores.</summary>
    static void Championship()
    {
        // RequestManager.UID reads this key; it is overwritten on every build of this screen.
        PlayerPrefs.SetString("user_uid", "7");
        // The managers scene wakes first, so RequestManager.instance is set before
        // LeaderBoardScene wakes and before any row asks it for ServerUrl in
        // GetResultParamImageUrl.
        Managers();
        GameObject row = Prefab("UserItem", root =>
        {
            var user = root.AddComponent<UserInLeaderboard>();
            user.Place = Label("Place", root);
            user.Name = Label("Name", root);
            user.Value = Label("Value", root);
            GameObject avatar = Obj("Avatar", root);
            avatar.AddComponent<Image>();
            user.Avatar = avatar.AddComponent<ImageFromWeb>();
            user.Avatar.defaultImage = Art("Avatars/Default");
            user.Flag = Obj("Flag", root).AddComponent<Image>();
            user.Medal = Obj("Medal", root).AddComponent<Image>();
            user.Selection = Obj("Selection", root).AddComponent<Image>();
            user.spriteGoldMedal = Art("Medals/Gold");
            user.spriteSilverMedal = Art("Medals/Silver");
            user.spriteBronzeMedal = Art("Medals/Bronze");
        });
        Scene("Championship", root =>
        {
            var scene = root.AddComponent<LeaderBoardScene>();
            scene.UserItemPrefab = row;
            scene.PrevChampionshipPanel = Obj("PrevPanel", root);
            scene.PrevChampionshipTitle = Label("Title", scene.PrevChampionshipPanel);
            scene.PrevResultsContent = Obj("Results", scene.PrevChampionshipPanel);
            scene.CurChampionshipPanel = Obj("CurPanel", root);
            // Both panels hold children with the same names (Title, Results, Loading), so tap
            // paths must go through PrevPanel or CurPanel to tell them apart.
            scene.CurChampionshipPanel.transform.localPosition = new Vector3(0, -300);
            scene.CurChampionshipTitle = Label("Title", scene.CurChampionshipPanel);
            scene.CurChampionshipInfo = Label("Info", scene.CurChampionshipPanel);
            scene.CurResultsContent = Obj("Results", scene.CurChampionshipPanel);
            scene.PlayButton = Button("Play", scene.CurChampionshipPanel, scene.Play);
            // Each Loading object gets its Image before its LoadingAnimate.
            GameObject prevLoading = Obj("Loading", scene.PrevChampionshipPanel), curLoading = Obj("Loading", scene.CurChampionshipPanel);
            prevLoading.AddComponent<Image>();
            curLoading.AddComponent<Image>();
            scene.PrevLoading = prevLoading.AddComponent<LoadingAnimate>();
            scene.CurLoading = curLoading.AddComponent<LoadingAnimate>();
            Button("Back", root, scene.Back);
            Button("Settings", root, scene.AuthSettings);
        });
    }

    /// <summary>ActivateTimerCallback as the game calls it on start; the other public calls as actions.
    /// The screen lists the day-level and update files in persistent data.</summary>
    static void Daily()
    {
        // Called once at build time, so whatever it starts is settled by the first Step.
        DayLevelsManager.ActivateTimerCallback();
        DateTime first = new DateTime(2117, 1, 3);
        // remove-month:211701 parses to 2117-01-01, since ParseExact fills the missing day with 1.
        actions["remove-month"] = arg => DayLevelsUpdate.RemoveMonthDayLevels(DateTime.ParseExact(arg, "yyyyMM", null));
        actions["remove-all"] = arg => DayLevelsUpdate.RemoveAllDayLevels();
        actions["sync"] = arg => Console.WriteLine("SyncWebRequest " + arg + ": " + new SyncWebRequest(ServerUrl + arg).DownloadData().Length + " bytes");
        status = () =>
        {
            // Names with "day" or "pdate" ("update" or "Update") are listed, sorted, so files that
            // appear or vanish between steps show in the diff.
            foreach (string file in Directory.GetFiles(Application.persistentDataPath).Select(Path.GetFileName).Where(f => f.Contains("day") || f.Contains("pdate")).OrderBy(f => f)) Console.WriteLine("file " + file);
            string path = DayLevelsManager.GetLevelFilePath(first, 0);
            Console.WriteLine("GetLevelFilePath(2117-01-03) = " + path);
            Console.WriteLine("IsExistLevelThisDate: today=" + DayLevelsManager.IsExistLevelThisDate(DateTime.Today, 0) + " 2117-01-03=" + DayLevelsManager.IsExistLevelThisDate(first, 0) + " 2117-01-04=" + DayLevelsManager.IsExistLevelThisDate(first.AddDays(1), 0));
            Console.WriteLine("IsPassedLevelThisDate(2117-01-03) = " + DayLevelsManager.IsPassedLevelThisDate(new Level(ChapterId.Championship, 0, 0, string.Empty, path)));
        };
    }

    /// <summary>The main menu's news button; the menu's badge listens to NewNews.</summary>
    static void NewsButton()
    {
        Managers();
        Scene("MainMenu", root =>
        {
            GameObject go = Obj("NewsBtn", root);
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<Collider2D>();
            var button = go.AddComponent<NewsBtn>();
            button.HasNewNewsSprite = Art("News/HasNew");
            button.NoNewNewsSprite = Art("News/NoNew");
            button.PressSprite = Art("News/Press");
        });
        // Subscribed after the scene is built but before the first Step, whose Settle runs the
        // frames in which answers arrive; Start does not clear this static event.
        CommonEvents.NewNews += count => Console.WriteLine("NewNews event: " + count);
    }

    /// <summary>The news screen. link:N taps the link of tile N (from 0), as the tile's button does.</summary>
    static void News()
    {
        Managers();
        GameObject tile = Prefab("NewsTile", root =>
        {
            var news = root.AddComponent<NewsTile>();
            news.Image = Obj("Image", root);
            // The image sits 30 units below the tile's origin with a width of 300.
            news.Image.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -30);
            news.Image.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 0);
            news.Image.AddComponent<Image>();
            news.Image.AddComponent<ImageFromWeb>().defaultImage = Art("News/NoImage");
            news.Text = Label("Text", root).gameObject;
            news.Date = Label("Date", root).gameObject;
            news.Link = Label("Link", Obj("LinkButton", root)).gameObject;
            news.ForCurrentUser = Obj("ForCurrentUser", root);
        });
        Scene("News", root =>
        {
            GameObject content = Obj("Content", root);
            var panel = content.AddComponent<NewsPanel>();
            panel.NewsTile = tile;
            panel.Content = content;
            root.AddComponent<ContentPanelManager>().ContentPanel = content;
        });
        CommonEvents.StartLoading += () => Console.WriteLine("StartLoading event");
        CommonEvents.EndLoading += () => Console.WriteLine("EndLoading event");
        // link:1 taps the second tile in GetComponentsInChildren order; the template root is not
        // under Content, so it is never counted.
        actions["link"] = arg => GameObject.Find("News/Content").GetComponentsInChildren<NewsTile>()[int.Parse(arg)].OnClickLink();
    }

    /// <summary>pick:FILE picks that image in the gallery; pick alone picks none.</summary>
    static void Avatar()
    {
        Scene("Profile", root =>
        {
            Image avatar = Obj("Avatar", root).AddComponent<Image>();
            avatar.sprite = Art("Avatars/Default");
            Obj("AvatarChange", root).AddComponent<AvatarChange>().Avatar = avatar;
        });
        actions["pick"] = arg =>
        {
            // ChangeAvatar is called directly, as the gallery's return would call it; pick alone
            // stores a null path.
            Images.PickedPath = arg;
            GameObject.Find("Profile/AvatarChange").GetComponent<AvatarChange>().ChangeAvatar();
        };
    }

    /// <summary>name:, email:, country:, avatar:FILE and result:CUP,LEVEL,HINTS,MOVES,COMBINATION, as the
    /// profile and game screens call UserManager.</summary>
    static void Profile()
    {
        Managers();
        actions["name"] = UserManager.SaveUserName;
        actions["email"] = UserManager.SaveUserEmail;
        actions["country"] = UserManager.SaveUserCountryCode;
        actions["avatar"] = arg => UserManager.SaveAvatar(Images.LoadImage(arg));
        actions["result"] = arg =>
        {
            string[] r = arg.Split(',');
            // Exactly five comma-separated parts are needed; result:1,5,2,30,abc calls
            // AddResult("1", "5", 2, 30L, 0, "abc"), with the fifth argument always 0.
            UserManager.AddResult(r[0], r[1], int.Parse(r[2]), long.Parse(r[3]), 0, r[4]);
        };
        status = () =>
        {
            Texture2D avatar = UserManager.GetAvatar();
            Console.WriteLine("name=" + UserManager.GetName() + " email=" + UserManager.GetEmail() + " country=" + UserManager.GetCountryCode() + " avatar=" + (avatar == null ? "none" : avatar.width + "x" + avatar.height));
            // The queue is printed raw as stored in PlayerPrefs under "user_results".
            Console.WriteLine("queued results: " + PlayerPrefs.GetString("user_results"));
        };
    }

    /// <summary>auto (as on start), signin, signout, post:SCORE, show, showall.</summary>
    static void SocialGames()
    {
        SocialGameManager social = SocialGameManager.DefaultManager;
        // The one callback serves both auto and signin, so either prints "sign-in: True" or
        // "sign-in: False".
        Action<bool> done = ok => Console.WriteLine("sign-in: " + ok);
        actions["auto"] = arg => social.AutoSignInIfNeed(done);
        actions["signin"] = arg => social.SignIn(done);
        actions["signout"] = arg => social.SignOut();
        actions["post"] = arg => social.PostMainLeaderboard(long.Parse(arg));
        actions["show"] = arg => social.ShowMainLeaderboard();
        actions["showall"] = arg => social.ShowAllLeaderboards();
        status = () => Console.WriteLine("signed in: " + social.isSignedIn);
    }

    /// <summary>show:TITLE|SUBTITLE and hide raise the overlay events; type:TEXT and end edit the field.</summary>
    static void Keyboard()
    {
        Scene("Canvas", root =>
        {
            GameObject overlay = Obj("Overlay", root);
            // The overlay starts at scale 0, and status prints its x scale after each step, so
            // show and hide show up as that number changing.
            overlay.transform.localScale = new Vector3(0, 0, 0);
            var script = overlay.AddComponent<InputOverlay>();
            script.titleObject = Label("Title", overlay).gameObject;
            script.subTitleObject = Label("SubTitle", overlay).gameObject;
            GameObject input = Obj("Input", root);
            input.AddComponent<InputField>();
            input.AddComponent<ObdaZa.Common.InputFieldHidePanel>();
        });
        // The title is the part before the first '|' and the subtitle the part after the last;
        // show:Name passes "Name" as both.
        actions["show"] = arg => CommonEvents.OnShowKeyboardWithOverlay(arg.Split('|')[0], arg.Split('|').Last());
        actions["hide"] = arg => CommonEvents.OnHideKeyboardWithOverlay();
        // The field's events are invoked directly, as typing and then leaving the field would
        // raise them.
        actions["type"] = arg => GameObject.Find("Canvas/Input").GetComponent<InputField>().onValueChange.Invoke(arg);
        actions["end"] = arg => GameObject.Find("Canvas/Input").GetComponent<InputField>().onEndEdit.Invoke(arg);
        status = () => Console.WriteLine("overlay scale: " + GameObject.Find("Canvas/Overlay").transform.localScale.x);
    }

    static void Back()
    {
        Scene("Scene", root =>
        {
            Obj("Back", root).AddComponent<GoBackToScene>().TargetSceneName = "MainMenu";
            GameObject caption = Obj("IdCaption", root);
            caption.AddComponent<Text>();
            // "user_id" has a text in Localization: "Your ID:" in English, the current language's
            // own where it has one.
            caption.AddComponent<LocalizationTextAddId>().localizeKey = "user_id";
        });
    }
}
