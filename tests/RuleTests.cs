/*
 * Tests for the championship list, the server client, the daily levels and the language settings.
 * They talk to a faked server: a test writes a canned answer under a path prefix with
 * Harness.Write and points the RequestManager at Harness.ServerUrl plus that same prefix, so each
 * test reads only its own answer. Host.Settle or Host.Frame is called before asserting so that
 * requests and frames can finish. Harness.Fresh resets the shared state first, because
 * PlayerPrefs, files and scene objects would otherwise leak from one test into the next.
 */
using System;
using System.Globalization;
using System.IO;
using Assets.Scripts.Common;
using Assets.Scripts.DayLevelsManagerNS;
using Common.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules and error paths that the jobs rest on.</summary>
public class ChampionshipTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test in this class begins with
    /// Harness.Fresh.
    /// </summary>
    public ChampionshipTests() { Harness.Fresh(); }

    /// <summary>
    /// Gives whole seconds since the Unix epoch, measured in UTC, and the cast drops any fraction.
    /// For example, 00:01:30.9 UTC on 1 Jan 1970 gives 90.
    /// </summary>
    static long Unix(DateTime time) { return (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds; }

    /// <summary>
    /// Adds the RequestManager and sets its URL before adding the ChampionshipManager to the same
    /// object, so the URL is already in place when the championship component is added.
    /// </summary>
    static ChampionshipManager Manager(string serverPath)
    {
        var go = new GameObject("Managers");
        go.AddComponent<RequestManager>().ServerUrl = Harness.ServerUrl + serverPath;
        return go.AddComponent<ChampionshipManager>();
    }

    [Fact]
    public void CachedListGivesLatestArchivedActiveAndWaitingWithTheDefaultOffset()
    {
        // Three archived cups (active 2) have dates 100, 300 and 200, so the latest one is idCup
        // 4. The cup with active 1 is the active cup and the one with active 0 is the waiting cup.
        // The cached curdate of 1000 must come back as a 1000-minute offset, and data read only
        // from prefs is not current.
        PlayerPrefs.SetString("championship_data", "{\"curdate\": 1000, \"list\": [{\"idCup\": 1, \"active\": 2, \"date\": 100}," +
            "{\"idCup\": 4, \"active\": 2, \"date\": 300}, {\"idCup\": 5, \"active\": 2, \"date\": 200}, {\"idCup\": 2, \"active\": 1}, {\"idCup\": 3, \"active\": 0}]}");
        // The empty prefix means no server answer applies, so every result here comes from the
        // saved prefs.
        ChampionshipManager manager = Manager("");
        Assert.Equal(4, manager.GetPrevChampionShip().idCup);
        Assert.Equal(2, manager.GetActiveChampionShip().idCup);
        Assert.Equal(3, manager.GetWaitChampionShip().idCup);
        Assert.Equal(TimeSpan.FromMinutes(1000), manager.GetServerTimeOffset());
        Assert.False(manager.isActualData());
    }

    [Fact]
    public void OnlineListMeasuresTheClockOffsetAndIsKeptForAnHour()
    {
        // The server clock is set two hours behind local time, so the measured offset should be
        // about 120 minutes. The 119 to 121 window allows for seconds that pass while the test
        // runs.
        Harness.Write("online/cup/get", "{\"curdate\": " + Unix(DateTime.Now.AddHours(-2)) + ", \"list\": [{\"idCup\": 9, \"name\": \"Live Cup\", \"active\": 1}]}");
        ChampionshipManager manager = Manager("online/");
        bool updated = false;
        manager.UpdateMainInfo(() => updated = true);
        Host.Settle();
        Assert.True(updated);
        Assert.Equal("Live Cup", manager.GetActiveChampionShip().nameCup);
        Assert.InRange(manager.GetServerTimeOffset().TotalMinutes, 119, 121);
        Assert.True(manager.isActualData());
        // A second update inside the hour must not send any GET, as the captured output shows.
        Assert.DoesNotContain("GET", Harness.Capture(() => { manager.UpdateMainInfo(() => { }); Host.Settle(); }));
        Host.Reset();
        // After Host.Reset, a manager pointed at a prefix that has no answer still sees the same
        // cup, offset and current flag, which proves the online result was saved.
        ChampionshipManager restarted = Manager("down/");
        Assert.Equal("Live Cup", restarted.GetActiveChampionShip().nameCup);
        Assert.InRange(restarted.GetServerTimeOffset().TotalMinutes, 119, 121);
        Assert.True(restarted.isActualData());
    }

    [Fact]
    public void TimeSpanCountsWholeDaysWithTheOffset()
    {
        var now = new DateTime(2026, 1, 1);
        // 2 days 23 hours counts as " 2" because only whole days count. Adding a one-hour offset
        // makes it exactly 3 days, giving " 3". A date in the past gives " 0", and every result
        // starts with a space.
        Assert.Equal(" 2", ChampionshipManager.GetTimeSpanStr(now.AddDays(2).AddHours(23), now, TimeSpan.Zero));
        Assert.Equal(" 3", ChampionshipManager.GetTimeSpanStr(now.AddDays(2).AddHours(23), now, TimeSpan.FromHours(1)));
        Assert.Equal(" 0", ChampionshipManager.GetTimeSpanStr(now.AddHours(-5), now, TimeSpan.Zero));
    }

    [Fact]
    public void WithNoneActiveTheScreenShowsTheWaitingOneOrSoon()
    {
        // The start is set 3 days and 1 hour ahead, which the screen shows as 3 days.
        Harness.Write("waiting/cup/get", "{\"curdate\": " + Unix(DateTime.Now) + ", \"list\": [{\"idCup\": 3, \"name\": \"Spring Cup\", \"active\": 0, \"date\": " + Unix(DateTime.Now.AddDays(3).AddHours(1)) + "}]}");
        string waiting = Harness.Run("waiting/", "championship");
        Assert.Contains("Championship/CurPanel/Title text=\"Spring Cup\"", waiting);
        Assert.Contains("Championship/CurPanel/Info text=\"Days before start: 3\"", waiting);
        Assert.DoesNotContain("CurPanel/Play", waiting);
        // Wiped between the two runs so that the first cup list cannot carry over. An empty list
        // then shows the "Soon" placeholder and no previous-cup panel.
        Harness.Wipe();
        Harness.Write("none/cup/get", "{\"curdate\": " + Unix(DateTime.Now) + ", \"list\": []}");
        string none = Harness.Run("none/", "championship");
        Assert.Contains("Championship/CurPanel/Title text=\"Next championship\"", none);
        Assert.Contains("Championship/CurPanel/Info text=\"Soon\"", none);
        Assert.DoesNotContain("PrevPanel", none);
    }

    [Fact]
    public void LevelIsLockedWithoutItsFileWhateverItsSavedState()
    {
        // Level 8 is saved as passed and level 3 as locked, yet the test expects both to be
        // non-interactable, while level 4 stays usable. A locked level also shows no crystal
        // count.
        PlayerPrefs.SetInt("level_0_1/8", (int)LevelState.Passed);
        PlayerPrefs.SetInt("level_0_1/3", (int)LevelState.Locked);
        Example.Build("levels");
        Host.Frame();
        Assert.False(GameObject.Find("ChampionshipMenu/Level8").GetComponent<Selectable>().interactable);
        Assert.False(GameObject.Find("ChampionshipMenu/Level3").GetComponent<Selectable>().interactable);
        Assert.True(GameObject.Find("ChampionshipMenu/Level4").GetComponent<Selectable>().interactable);
        Assert.Null(GameObject.Find("ChampionshipMenu/Level3/CrystalCount"));
        // The checked lookups throw, and their message names both the object and the child or
        // component it lacks.
        var e = Assert.ThrowsAny<Exception>(() => Utils.FindChildChecked(GameObject.Find("ChampionshipMenu").transform, "LevelLabel"));
        Assert.Contains("ChampionshipMenu has no child LevelLabel", e.Message);
        e = Assert.ThrowsAny<Exception>(() => GameObject.Find("ChampionshipMenu").transform.GetComponentChecked<Text>());
        Assert.Contains("ChampionshipMenu has no Text", e.Message);
    }
}

public class ServerClientTests
{
    public ServerClientTests() { Harness.Fresh(); }

    [Fact]
    public void ResultTellsARefusalFromABodyThatIsNotJsonAndReadsItsItems()
    {
        // A JSON error field makes a result both an error and a refusal, but a body that is not
        // JSON is only an error.
        var refused = new RequestManager.Result("{\"error\": \"bad uid\"}", false, null);
        Assert.True(refused.isError && refused.isErrorResult);
        var garbage = new RequestManager.Result("<html>", false, null);
        Assert.True(garbage.isError);
        Assert.False(garbage.isErrorResult);
        // A numeric string such as "12" reads as 12. An empty string or a missing key falls back
        // to the given default, and so does the image URL when its index is empty.
        var list = new RequestManager.Result("{\"curdate\": \"12\", \"list\": [{\"id\": 42, \"imageIndex\": \"\"}]}", false, null);
        Assert.Equal(12L, list.GetResultParamValue<long>("curdate", 0));
        // With one item, listItemsCount - 1 is index 0.
        RequestManager.Result item = list.GetListItemResult(list.listItemsCount - 1);
        Assert.Equal("42", item.GetResultParamValue<string>("id", null));
        Assert.Equal(-1L, item.GetResultParamValue<long>("imageIndex", -1));
        Assert.Equal(7L, item.GetResultParamValue<long>("missing", 7));
        Assert.Equal("none", item.GetResultParamImageUrl("news", "imageIndex", "none"));
    }

    [Fact]
    public void AnswerThatIsNotOkIsAnErrorThatIsNotARefusal()
    {
        RequestManager requests = new GameObject("Managers").AddComponent<RequestManager>();
        requests.ServerUrl = Harness.ServerUrl;
        RequestManager.Result result = null;
        // No answer is written for this method, so the call fails but is not counted as a refusal.
        requests.MakeGetRequest("no/such/method", "limit", "1", res => result = res);
        Host.Settle();
        Assert.True(result.isError);
        Assert.False(result.isErrorResult);
    }

    [Fact]
    public void ResultRefusedByTheServerIsDropped()
    {
        Harness.Write("refuse/result/set", "{\"error\": \"unknown cup\"}");
        // The result is sent for cup 9, refused, and then gone from the queue printed after that
        // command.
        string output = Harness.Run("refuse/", "profile", "result:9,1,0,1,x");
        Assert.Contains("result/set?idCup=9", output);
        Assert.Contains("queued results: \n", output.Part("result:9,1,0,1,x"));
    }

    [Fact]
    public void NewsButtonRaisesTheIdGapOnlyForADifferentId()
    {
        // A stored last id of 40 raises a gap of 2. A stored id of 42 raises no event and shows
        // the no-news sprite.
        PlayerPrefs.SetInt("news_lastid", 40);
        Assert.Contains("NewNews event: 2", Harness.Capture(() => { Example.Build("newsbtn"); Host.Settle(); }));
        Harness.Fresh();
        PlayerPrefs.SetInt("news_lastid", 42);
        Assert.DoesNotContain("NewNews", Harness.Capture(() => { Example.Build("newsbtn"); Host.Settle(); }));
        Assert.Equal("News/NoNew", GameObject.Find("MainMenu/NewsBtn").GetComponent<SpriteRenderer>().sprite.name);
    }
}

public class DayLevelsTests
{
    [Fact]
    public void UpdateRemovesListedFilesOncePerNameAndNeverOutsidePersistentData()
    {
        Harness.Fresh();
        // One level file sits in persistent data and one sits outside it. The update list names
        // the outside file through "../".
        string dir = Application.persistentDataPath, level = Path.Combine(dir, "daylevel_21170105_0.xml"), outside = Path.Combine(Harness.Root, "outside.xml");
        File.WriteAllText(level, "<level/>");
        File.WriteAllText(outside, "<level/>");
        string xml = Path.Combine(dir, "updatelevels.xml");
        File.WriteAllText(xml, "<updatelevels><updatelevel name=\"fix\"><level name=\"daylevel_21170105_0.xml\"/><level name=\"../outside.xml\"/></updatelevel></updatelevels>");
        // The first run deletes only the file inside persistent data.
        DayLevelsUpdate.Run(xml);
        Assert.False(File.Exists(level));
        Assert.True(File.Exists(outside));
        File.WriteAllText(level, "<level/>");
        // The same update name does not run twice, so the recreated file survives.
        DayLevelsUpdate.Run(xml);
        Assert.True(File.Exists(level));
        // Even updatelevels.xml is gone afterwards, since the folder is empty.
        DayLevelsUpdate.RemoveAllDayLevels();
        Assert.Empty(Directory.GetFiles(dir));
    }

    [Fact]
    public void PassedStateIsKeptPerDate()
    {
        Harness.Fresh();
        // The passed flag is keyed by the date in the level's file name, so only 3 Jan 2117 reads
        // as passed.
        PlayerPrefs.SetInt("daylevel_21170103_0", (int)LevelState.Passed);
        Func<DateTime, Level> level = date => new Level(ChapterId.Championship, 0, 0, string.Empty, DayLevelsManager.GetLevelFilePath(date, 0));
        Assert.True(DayLevelsManager.IsPassedLevelThisDate(level(new DateTime(2117, 1, 3))));
        Assert.False(DayLevelsManager.IsPassedLevelThisDate(level(new DateTime(2117, 1, 4))));
    }
}

public class LanguageTests
{
    [Fact]
    public void TextsCountryAndDatesFollowTheLanguage()
    {
        Harness.Fresh();
        CultureInfo culture = CultureInfo.CurrentUICulture;
        try
        {
            // Under ru-RU the texts are Russian, the country code is RU and short dates use
            // day.month.year.
            CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
            Assert.Equal("Скоро", Localization.GetText("soon"));
            Assert.Equal("RU", UserManager.GetCountryCode());
            Assert.Equal("13.12.2025", new DateTime(2025, 12, 13).ToString("d", CountryUtils.GetDateTimeFormat()));
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            // de-DE falls back to English, and an unknown key returns the key itself.
            Assert.Equal("Soon", Localization.GetText("soon"));
            Assert.Equal("no_such_key", Localization.GetText("no_such_key"));
            // A saved country code wins over the one taken from the culture.
            UserManager.SaveUserCountryCode("FR");
            Assert.Equal("FR", UserManager.GetCountryCode());
        }
        finally
        {
            // Restores the culture so that later tests run under the original language.
            CultureInfo.CurrentUICulture = culture;
        }
    }
}
