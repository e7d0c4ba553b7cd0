/*
 * These tests check the game through the example in two ways. Most start the example as a new
 * process with Harness.Run, passing a scene and then actions, and assert on what each action
 * printed, cut out with Output.Part. The rest build a scene in this process after Harness.Fresh
 * and drive it with Host.Frame, Host.Settle and Example.Perform, reading the printed lines through
 * Harness.Capture. All tests share one server. The "down" path sends requests to a closed port,
 * which tests the offline branches. Each test begins with empty persistent data and prefs, and
 * runs within one test deliberately see what earlier runs saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Common;
using Common.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each thing the game does, through the example as it joins the game's code.</summary>
public class JobTests
{
    /// <summary>
    /// This image lies in the server's data copy, so the same file can be picked locally and served
    /// over HTTP; both ways it yields a sprite named by its size, 32x32.
    /// </summary>
    static readonly string Avatar = Path.Combine(Harness.Data, "image", "user", "anna.png");

    /// <summary>
    /// xUnit makes a new instance for each test, so the wipe runs before every test; several Run
    /// calls inside one test still share their persistent data and prefs file.
    /// </summary>
    public JobTests() { Harness.Wipe(); }

    [Fact]
    public void PromoScreenShowsTheAppAndOpensItsLink()
    {
        // The first argument names the scene, and each later one is an action whose output starts
        // with a "> action" line, which is what Part looks for.
        string output = Harness.Run("", "promo", "tap:MainScene/AdBtn", "escape");
        Assert.Contains("MainScene/AdBtn sprite=Promo/Winter", output);
        Assert.Contains("screen Winter", output);
        string tap = output.Part("tap:MainScene/AdBtn");
        Assert.Contains("Sound: Sounds/click", tap);
        Assert.Contains("event Winter/select", tap);
        Assert.Contains("OpenURL: https://apps.example/winter", tap);
        Assert.Contains("visit flags: Winter=1", tap);
        Assert.Contains("LoadLevel: MainMenu", output.Part("escape"));
        // A second process on the same persistent data shows that the back button also returns to
        // the main menu, not only the escape key.
        Assert.Contains("LoadLevel: MainMenu", Harness.Run("", "promo", "tap:MainScene/StatusPanel/BackBtn"));
    }

    [Fact]
    public void DownloadedPromoShowsItsImageAndOpensItsLink()
    {
        string output = Harness.Run("", "promo2", "tap:MainScene/AdBtn", "escape");
        // The sprite is named 800x1100, the size of the downloaded picture, not a built-in
        // resource path as in the first promo test.
        Assert.Contains("MainScene/AdBtn sprite=800x1100", output);
        Assert.Contains("OpenURL: https://apps.example/promo2", output.Part("tap:MainScene/AdBtn"));
        Assert.Contains("promo2.jpg=1", output.Part("tap:MainScene/AdBtn"));
        Assert.Contains("LoadLevel: MainMenu", output.Part("escape"));
    }

    [Fact]
    public void AdvertButtonGoesToTheMainMenu()
    {
        string output = Harness.Run("", "advert", "tap:Advert/AppturboBigBtn");
        Assert.Contains("LoadLevel: MainMenu", output);
        Assert.Contains("Sound: Sounds/click", output);
        Assert.Contains("AdvertManager: StartAppturbo=False unlocked=False performed=False", output);
    }

    [Fact]
    public void AnalyticsSwitchedOffStaysOffOnTheNextStart()
    {
        // The "off" action runs after start, so this run still makes a hit; the next start must
        // read StatisticsOff from the prefs file that PlayerPrefs writes beside the persistent
        // folder.
        Assert.Contains("Analytics hit [YOUR_TRACKING_CODE", Harness.Run("", "analytics", "off").Part("start"));
        string next = Harness.Run("", "analytics");
        Assert.Contains("analytics enabled: False", next);
        Assert.DoesNotContain("Analytics hit", next);
        Assert.Contains("\"StatisticsOff\":1", File.ReadAllText(Harness.Persistent + ".prefs.json"));
        Assert.Contains("timing Settings/1500/load", Harness.Run("", "analytics", "on").Part("on"));
    }

    [Fact]
    public void LevelMenuShowsStatesAndOpensAnOpenLevel()
    {
        string output = Harness.Run("", "levels", "tap:ChampionshipMenu/Level8", "tap:ChampionshipMenu/Level2");
        Assert.Contains("ChampionshipMenu/Level0 sprite=Levels/Passed interactable", output);
        Assert.Contains("ChampionshipMenu/Level1/CrystalCount text=\"10\"", output);
        // Crystal counts are padded to two characters, so 10 shows as "10" and 5 as " 5".
        Assert.Contains("ChampionshipMenu/Level7/CrystalCount text=\" 5\"", output);
        Assert.Contains("ChampionshipMenu/Level7/LevelLabel text=\"8\"", output);
        Assert.Contains("ChampionshipMenu/Level8 sprite=Levels/Open not-interactable", output);
        // Level8 is open but not interactable, so a tap on it must load nothing.
        Assert.DoesNotContain("LoadLevel", output.Part("tap:ChampionshipMenu/Level8"));
        Assert.Contains("LoadLevel: Game", output.Part("tap:ChampionshipMenu/Level2"));
        Assert.Contains("level_0_1_2.xml", output.Part("tap:ChampionshipMenu/Level2"));
        Assert.Contains("LoadLevel: Championship", Harness.Run("", "levels", "tap:ChampionshipMenu/Back"));
    }

    [Fact]
    public void ChampionshipScreenDrawsTournamentsAndLeaderboards()
    {
        string output = Harness.Run("", "championship", "tap:Championship/CurPanel/Play");
        Assert.Contains("Championship/PrevPanel/Title text=\"Autumn Cup\"", output);
        Assert.Contains("Championship/CurPanel/Title text=\"Winter Cup\"", output);
        string rows = output.Part("start");
        Assert.Contains("Results/UserItem(Clone)/Medal sprite=Medals/Bronze", rows);
        Assert.Contains("Results/UserItem(Clone)/Place text=\"4\"", rows);
        Assert.Contains("Results/UserItem(Clone)/Avatar sprite=32x32", rows);
        Assert.Contains("Results/UserItem(Clone)/Flag sprite=Flags/UA", rows);
        // Exactly two leaderboard rows may carry a Selection child.
        Assert.Equal(2, Regex.Matches(rows, "/Selection").Count);
        Assert.Contains("LoadLevel: ChampionshipMenu", output.Part("tap:Championship/CurPanel/Play"));
        // With the server down, the Winter Cup title must still come from what the first run left
        // in persistent data, and Settings must send the player to Authorization.
        string offline = Harness.Run("down", "championship", "tap:Championship/Settings");
        Assert.Contains("Championship/CurPanel/Title text=\"Winter Cup\"", offline);
        Assert.Contains("LoadLevel: Authorization", offline);
        Assert.Contains("LoadLevel: MainMenu", Harness.Run("down", "championship", "tap:Championship/Back"));
        Harness.Fresh();
        Example.Build("championship");
        Host.Settle();
        // Destroying the manager's object before the pause checks that resuming still fills
        // CurPanel/Info when ChampionshipManager.instance no longer has a live object.
        UnityEngine.Object.Destroy(ChampionshipManager.instance.gameObject);
        // Capture collects the "> skip:11" and "> pause" lines that Perform prints, so Part can
        // find the pause section.
        string resumed = Harness.Capture(() => { Example.Perform("skip:11"); Example.Perform("pause"); });
        Assert.Contains("Championship/CurPanel/Info text=\"Soon\"", resumed.Part("pause"));
    }

    [Fact]
    public void DailyLevelsAreDownloadedAndUpdated()
    {
        string output = Harness.Run("", "daily", "sleep:12", "sleep:21", "sync:daily/level.php?num=1&date=21170103");
        Assert.Contains("file daylevel_21170104_0.xml", output.Part("sleep:12"));
        string updated = output.Part("sleep:21");
        Assert.Contains("file daylevel_21170103_0.xml", updated);
        // After sleep:21 the earlier day's file must be replaced, not kept beside the new one.
        Assert.DoesNotContain("file daylevel_21170104_0.xml", updated);
        Assert.Contains("file Update_2117-01-fix", updated);
        // The expected path keeps a doubled slash exactly as the game joins it, so any change in
        // that joining breaks this assertion.
        Assert.Contains("GetLevelFilePath(2117-01-03) = " + Harness.Persistent + "//daylevel_21170103_0.xml", updated);
        Assert.Contains("IsExistLevelThisDate: today=True 2117-01-03=True 2117-01-04=False", updated);
        // The sync action issues its request synchronously and must report the 27-byte body.
        Assert.Contains("SyncWebRequest daily/level.php?num=1&date=21170103: 27 bytes", output);
    }

    [Fact]
    public void NewsButtonShowsNewNewsAndOpensNewsOnARealTap()
    {
        string output = Harness.Run("", "newsbtn", "tapoff:MainMenu/NewsBtn", "tap:MainMenu/NewsBtn");
        Assert.Contains("NewNews event: 42", output.Part("start"));
        Assert.Contains("MainMenu/NewsBtn sprite=News/HasNew", output.Part("start"));
        // A tapoff on the news button must not open News; only the tap action does.
        Assert.DoesNotContain("LoadLevel", output.Part("tapoff:MainMenu/NewsBtn"));
        Assert.Contains("LoadLevel: News", output.Part("tap:MainMenu/NewsBtn"));
        // The next start on the same data must show NoNew and make no news/get request, because
        // the news was already seen.
        string next = Harness.Run("", "newsbtn");
        Assert.Contains("MainMenu/NewsBtn sprite=News/NoNew", next);
        Assert.DoesNotContain("news/get", next);
    }

    [Fact]
    public void NewsScreenListsTilesOpensLinksAndRefreshes()
    {
        string output = Harness.Run("", "news", "link:0", "link:1", "skip:11", "pause", "skip:601");
        string start = output.Part("start");
        Assert.Contains("StartLoading event", start);
        Assert.Contains("EndLoading event", start);
        Assert.Contains("NewsTile(Clone)/Date text=\"12/13/2025\"", start);
        Assert.Contains("NewsTile(Clone)/Image sprite=200x100 pos=(0,-30) size=(300,100)", start);
        Assert.Contains("NewsTile(Clone)/Text text=\"Daily levels every day.\"", start);
        Assert.Contains("OpenURL: http://news.example/winter-cup", output.Part("link:0"));
        Assert.Contains("OpenURL: https://news.example/daily", output.Part("link:1"));
        // Both a pause after skipping 11 and a skip of 601 must make the screen request
        // news/get?limit=10 again.
        Assert.Contains("news/get?limit=10", output.Part("pause"));
        Assert.Contains("news/get?limit=10", output.Part("skip:601"));
    }

    [Fact]
    public void WebImageIsDownloadedOnceCachedAndDefaultsOnFailure()
    {
        Harness.Fresh();
        // ImageFromWeb downloads through a FileDownloadManager, so one must exist on an object
        // before any URL is set.
        new GameObject("Managers").AddComponent<FileDownloadManager>();
        Sprite fallback = Resources.Load<Sprite>("Default");
        Func<string, ImageFromWeb> image = name =>
        {
            var go = new GameObject(name);
            go.AddComponent<Image>();
            var web = go.AddComponent<ImageFromWeb>();
            web.defaultImage = fallback;
            return web;
        };
        ImageFromWeb first = image("First"), second = image("Second"), missing = image("Missing");
        // Nullable flags tell "event not raised" (null) from a false result, and Assert.True on a
        // null value fails.
        bool? downloaded = null, failed = null;
        first.DownloadEvent += ok => downloaded = ok;
        missing.DownloadEvent += ok => failed = ok;
        Host.Frame();
        first.SetImageUrl(Harness.ServerUrl + "image/user/anna.png");
        missing.SetImageUrl(Harness.ServerUrl + "image/user/none.png");
        // The Loading(Clone) child is shown right after SetImageUrl and must be hidden once Settle
        // has finished the downloads.
        Assert.True(first.transform.Find("Loading(Clone)").gameObject.activeSelf);
        Host.Settle();
        Assert.True(downloaded);
        Assert.Equal("32x32", first.GetComponent<Image>().sprite.name);
        Assert.False(first.transform.Find("Loading(Clone)").gameObject.activeSelf);
        // A missing file raises DownloadEvent with false and leaves the defaultImage sprite in
        // place.
        Assert.False(failed);
        Assert.Same(fallback, missing.GetComponent<Image>().sprite);
        // The second component asks for the same URL and must be served from the cache without a
        // new GET request.
        string again = Harness.Capture(() => second.SetImageUrl(Harness.ServerUrl + "image/user/anna.png"));
        Assert.Contains("FILE IN CACHE", again);
        Assert.DoesNotContain("GET ", again);
        Assert.Equal("32x32", second.GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void AvatarChangesOnlyToAReadablePickedImage()
    {
        // A pick with no path and a pick of a file that does not exist must both leave the default
        // avatar; only the readable file changes it.
        string output = Harness.Run("", "avatar", "pick", "pick:/nonexistent.png", "pick:" + Avatar);
        Assert.Contains("Profile/Avatar sprite=Avatars/Default", output.Part("pick"));
        Assert.Contains("Profile/Avatar sprite=Avatars/Default", output.Part("pick:/nonexistent.png"));
        Assert.Contains("Profile/Avatar sprite=32x32", output.Part("pick:" + Avatar));
    }

    [Fact]
    public void ProfileIsSavedAndResultsAreQueuedUntilSent()
    {
        string output = Harness.Run("", "profile", "country:RU", "name:Anna", "email:anna@mail.example", "avatar:" + Avatar);
        // A new profile starts with empty name and email, country US and no avatar.
        Assert.Contains("name= email= country=US avatar=none", output.Part("start"));
        Assert.Contains("name=Anna email=anna@mail.example country=RU avatar=32x32", output.Part("avatar:" + Avatar));
        // Offline, the result is queued in prefs instead of sent, and it must still wait in the
        // queue when the server comes back in the next run.
        string offline = Harness.Run("down", "profile", "result:2,3,0,15,abc");
        Assert.Contains("queued results: idCup=2&numLevel=3&hints=0&moves=15&combination=abc", offline.Part("result:2,3,0,15,abc"));
        string online = Harness.Run("", "profile", "result:2,4,1,20,def").Part("result:2,4,1,20,def");
        // On the next online run, the queued numLevel=3 result must be sent before the new
        // numLevel=4, and afterwards the queue must be empty.
        Assert.True(online.IndexOf("numLevel=3") < online.IndexOf("numLevel=4"));
        Assert.Contains("result/set?idCup=2&numLevel=4&hints=1&moves=20&combination=def", online);
        Assert.Contains("queued results: \n", online);
        Harness.Fresh();
        Example.Build("profile");
        // Two results added back to back and then settled must each be sent exactly once, which
        // Assert.Single checks, and the user_results pref must end up empty.
        string sent = Harness.Capture(() => { UserManager.AddResult("2", "5", 0, 9, 0, "ghi"); UserManager.AddResult("2", "6", 0, 9, 0, "jkl"); Host.Settle(); });
        Assert.Single(Regex.Matches(sent, "GET http.*numLevel=5"));
        Assert.Single(Regex.Matches(sent, "GET http.*numLevel=6"));
        Assert.Equal("", PlayerPrefs.GetString("user_results"));
    }

    [Fact]
    public void SocialGamesSignInPostAndShowOnlyWhileSignedIn()
    {
        // The score of 200 is posted while signed out, so showall after signing in must list only
        // 100, and show while signed out must show no leaderboard.
        string output = Harness.Run("", "social", "auto", "post:100", "signout", "post:200", "show", "signin", "showall", "signout");
        Assert.Contains("Play Games: signed in", output.Part("auto"));
        Assert.DoesNotContain("leaderboard", output.Part("show"));
        Assert.Contains("Play Games leaderboard YOUR_LEADERBOARD_ID: 100", output.Part("showall"));
        // The sign-out at the end of the first run must stop the next start from signing in on its
        // own, until a run that signs in explicitly restores auto sign-in.
        string next = Harness.Run("", "social", "auto");
        Assert.DoesNotContain("Play Games: signed in", next);
        Assert.Contains("signed in: False", next.Part("auto"));
        Harness.Run("", "social", "signin");
        Assert.Contains("Play Games: signed in", Harness.Run("", "social", "auto"));
    }

    [Fact]
    public void KeyboardOverlayAndHidePanelShowAndHide()
    {
        string output = Harness.Run("", "keyboard", "show:Name|Enter your name", "type:Anna", "end:Anna", "hide");
        // The overlay's Title must not print before the keyboard is shown.
        Assert.DoesNotContain("Title", output.Part("start"));
        Assert.Contains("Canvas/Overlay/SubTitle text=\"Enter your name\"", output.Part("show:Name|Enter your name"));
        Assert.Contains("Canvas/Input/InputFieldHidePanel(Clone)", output.Part("type:Anna"));
        // Ending the edit must remove the InputFieldHidePanel clone that typing created.
        Assert.DoesNotContain("InputFieldHidePanel", output.Part("end:Anna"));
        Assert.Contains("overlay scale: 0", output.Part("hide"));
    }

    [Fact]
    public void BackKeyLoadsTheTargetAndCaptionShowsTheUserId()
    {
        string output = Harness.Run("", "back", "escape");
        // Without a stored user_uid the caption shows "x".
        Assert.Contains("Scene/IdCaption text=\"Your ID: x\"", output);
        Assert.Contains("LoadLevel: MainMenu", output.Part("escape"));
        Harness.Fresh();
        // Setting the pref after Fresh and before Build makes the caption read the id 7.
        PlayerPrefs.SetString("user_uid", "7");
        Example.Build("back");
        Assert.Equal("Your ID: 7", GameObject.Find("Scene/IdCaption").GetComponent<Text>().text);
    }

    [Fact]
    public void DetachedCoroutineEndsWithItsObjectAndEventsReachSubscribers()
    {
        Harness.Fresh();
        int steps = 0;
        Coroutiner.StartCoroutine(Count(() => steps++));
        // StartCoroutine runs the first step at once, before any frame, and creates a Coroutiner
        // object to host it.
        Assert.Equal(1, steps);
        Assert.NotNull(GameObject.Find("Coroutiner"));
        Host.Frame();
        Host.Frame();
        // Each frame advances the routine by one yield: 1 step at the start, 2 after the first
        // frame, 3 after the second, which ends it.
        Assert.Equal(3, steps);
        Host.Frame();
        // The Coroutiner object must be gone one frame after the routine ends.
        Assert.Null(GameObject.Find("Coroutiner"));
        // Raising these events with no subscribers must not throw.
        CommonEvents.OnGameTap();
        CommonEvents.OnNewNews(1);
        int news = 0;
        Action<int> handler = count => news = count;
        CommonEvents.NewNews += handler;
        CommonEvents.OnNewNews(5);
        // The handler is removed again because CommonEvents is static and would otherwise keep it
        // for later tests in this process.
        CommonEvents.NewNews -= handler;
        Assert.Equal(5, news);
    }

    /// <summary>
    /// Runs three steps separated by two yields, so it finishes on the second frame after it
    /// starts.
    /// </summary>
    static System.Collections.IEnumerator Count(Action step)
    {
        step();
        yield return null;
        step();
        yield return null;
        step();
    }
}
