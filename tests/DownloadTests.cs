/*
 * Drives Player.Start through EngineHost's stepped loop against the fixture's loopback server,
 * then checks what ends up in the app folder, the scene table and the message boxes. The tests
 * share one process and one data folder, so Sync gives each a known start: local data matching the
 * server's list and the Main scene shown. Message boxes are found by the path UguiMessageBox,
 * their text is matched by its leading words, and they are answered by clicking the OK or Cancel
 * child. Tests that change ExpirationTime or the API address put it back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using Mono.Data.Sqlite;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Jobs: data check and download at start, scene use counts, account expiry.
[Collection("app")]
public class DownloadTests
{
    // The list version the server hands out now (what the sign-in would pass on).
    static bool OnMain() { return EngineHost.Find("Main") != null; }

    /// <summary>
    /// Gives null while no message box is shown, which is how the waits below tell that a box has
    /// appeared.
    /// </summary>
    static string BoxMessage()
    {
        GameObject go = EngineHost.Find("UguiMessageBox/Message");
        return go == null ? null : go.GetComponent<Text>().text;
    }

    /// <summary>
    /// Resets the engine before starting so each start begins without objects left from earlier
    /// steps, and returns the first message the box shows.
    /// </summary>
    static string StartAndWaitForBox(string version)
    {
        EngineHost.Reset();
        Player.Start(version);
        Assert.True(EngineHost.RunUntil(() => BoxMessage() != null, 10), "no message box");
        return BoxMessage();
    }

    static void AnswerAndReachMain(string button)
    {
        Player.Click("UguiMessageBox/" + button);
        Assert.True(EngineHost.RunUntil(OnMain, 20), "Main not reached");
    }

    // Brings the local data up to the server's list and ends on Main; returns the list version.
    static string Sync()
    {
        // The version is read before the reset so Player.Start gets the server's current one; if
        // the start stops at a box instead of Main, OK accepts the download and Main is awaited.
        string version = AppFixture.ListVersion();
        EngineHost.Reset();
        Player.Start(version);
        Assert.True(EngineHost.RunUntil(() => OnMain() || BoxMessage() != null, 20));
        if (!OnMain())
        {
            AnswerAndReachMain("OK");
        }
        return version;
    }

    static string App(string title) { return GlobeClass.GetApp_FilePath() + "/" + title; }
    static string ServerApp(string title) { return Path.Combine(AppFixture.ServerData, "app", title); }
    /// <summary>
    /// Exactly one row counts as present; ClickSum reads that row and so throws when the scene is
    /// missing.
    /// </summary>
    static bool HasScene(string id) { return DataHelper.SelectSceneBySceneId(id).Rows.Count == 1; }
    static string ClickSum(string id) { return DataHelper.SelectSceneBySceneId(id).Rows[0]["scene_clicksum"].ToString(); }

    [Fact]
    public void FirstStartDownloadsEveryListedFileAndSceneThenMain()
    {
        EngineHost.Reset();
        // Emptying the scene table and deleting the app folder leaves nothing local, so every
        // listed file and scene has to be fetched.
        DataHelper.CreateAllSceneDataBase();
        DataHelper.DeleteAllScene();
        Directory.Delete(GlobeClass.GetApp_FilePath(), true);
        Player.Start(AppFixture.ListVersion());
        Text slider = EngineHost.Find("Login/DownLoadWindow/ImageSlider/SliderText").GetComponent<Text>();
        Text message = EngineHost.Find("Login/DownLoadWindow/Message").GetComponent<Text>();
        List<string> messages = new List<string>();
        // The message text is sampled on every step, because the download messages are replaced
        // before Main appears.
        Assert.True(EngineHost.RunUntil(() => { messages.Add(message.text); return OnMain(); }, 30));

        Assert.Equal("100.0%", slider.text);
        Assert.Contains(messages, m => m != null && (m.StartsWith("冰清玉洁正在努力下载中") || m.StartsWith("正在更新数据库")));
        XmlDocument zips = new XmlDocument();
        zips.Load(GlobeClass.GetBrand_FilePath() + "/zips.xml");
        Assert.NotEmpty(zips.SelectNodes("note/xml"));
        foreach (XmlElement x in zips.SelectNodes("note/xml"))
        {
            string title = x.GetAttribute("title");
            Assert.True(File.Exists(App(title)), title);
            // Each listed file must match the server's copy in size, not just exist.
            Assert.Equal(new FileInfo(ServerApp(title)).Length, new FileInfo(App(title)).Length);
        }
        Assert.NotEmpty(zips.SelectNodes("note/scene"));
        foreach (XmlElement s in zips.SelectNodes("note/scene"))
        {
            Assert.True(HasScene(s.GetAttribute("id")), s.GetAttribute("name"));
        }
    }

    [Fact]
    public void SameVersionGoesStraightToMainOrFetchesWhatIsMissing()
    {
        string version = Sync();
        string zips = GlobeClass.GetBrand_FilePath() + "/zips.xml";
        // zips.xml is backdated so that an unchanged time afterwards shows the same version did
        // not rewrite the list; boxed stays true once any box was seen during the run.
        DateTime listed = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        File.SetLastWriteTimeUtc(zips, listed);
        EngineHost.Reset();
        Player.Start(version);
        bool boxed = false;
        Assert.True(EngineHost.RunUntil(() => { boxed |= BoxMessage() != null; return OnMain(); }, 10));
        Assert.False(boxed);
        Assert.Equal(listed, File.GetLastWriteTimeUtc(zips));

        // Removing one listed file must bring the incomplete-data box, whose OK button reads as a
        // download, and OK restores the file.
        File.Delete(App("20/menu.xml"));
        Assert.StartsWith("检测到本地文件不全", StartAndWaitForBox(version));
        Assert.Equal("下载", EngineHost.Find("UguiMessageBox/OK/Text").GetComponent<Text>().text);
        AnswerAndReachMain("OK");
        Assert.True(File.Exists(App("20/menu.xml")));

        // A missing scene row is treated like a missing file and is fetched again.
        DataHelper.ExecuteNonQuery("delete from scenelist where id=@id", new SqliteParameter("@id", 103));
        Assert.StartsWith("检测到本地文件不全", StartAndWaitForBox(version));
        AnswerAndReachMain("OK");
        Assert.True(HasScene("103"));
    }

    [Fact]
    public void NewListVersionUpdatesChangedFilesOnlyAndDeletesUnlistedOnes()
    {
        string version = Sync();
        // menu.xml is backdated as a marker: if its time is unchanged afterwards, the unchanged
        // file was not downloaded again; stale.html is a file no list names.
        DateTime old = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        File.SetLastWriteTimeUtc(App("20/menu.xml"), old);
        File.WriteAllText(App("help/stale.html"), "no longer listed");
        // Appending a unique comment to the server's index.html changes that file, and the
        // assertion below shows it also changes the list version.
        File.AppendAllText(ServerApp("20/index.html"), "<!-- " + Guid.NewGuid().ToString("N") + " -->");
        string newVersion = AppFixture.ListVersion();
        Assert.NotEqual(version, newVersion);

        Assert.StartsWith("检测到有可用的更新文件", StartAndWaitForBox(newVersion));
        AnswerAndReachMain("OK");

        Assert.Equal(File.ReadAllBytes(ServerApp("20/index.html")), File.ReadAllBytes(App("20/index.html")));
        Assert.Equal(old, File.GetLastWriteTimeUtc(App("20/menu.xml")));
        Assert.False(File.Exists(App("help/stale.html")));
    }

    [Fact]
    public void OtherVersionSkipsToMainAndAnUnreachableServerOffersRetry()
    {
        Sync();
        string zips = File.ReadAllText(GlobeClass.GetBrand_FilePath() + "/zips.xml");
        // A version the server does not hand out still brings the update box; Cancel skips it, and
        // zips.xml must stay as it was.
        Assert.StartsWith("检测到有可用的更新文件", StartAndWaitForBox("other"));
        Assert.Equal("跳过", EngineHost.Find("UguiMessageBox/Cancel/Text").GetComponent<Text>().text);
        AnswerAndReachMain("Cancel");
        Assert.Equal(zips, File.ReadAllText(GlobeClass.GetBrand_FilePath() + "/zips.xml"));

        string api = GlobeClass.NetworkApi;
        // The port is taken from a listener that is stopped again at once, so nothing listens
        // there and every request to the API fails; the real address is put back in finally.
        TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        GlobeClass.NetworkApi = "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port + "/api";
        closed.Stop();
        try
        {
            StartAndWaitForBox("other");
            Player.Click("UguiMessageBox/OK");
            Assert.True(EngineHost.RunUntil(() => BoxMessage() == "获取配置文件失败，是否需要重试", 20));
            // A second OK asks for a retry; the same failure box appearing again shows the retry
            // ran and failed, and Cancel then still reaches Main.
            Player.Click("UguiMessageBox/OK");
            EngineHost.Step();
            Assert.True(EngineHost.RunUntil(() => BoxMessage() == "获取配置文件失败，是否需要重试", 20), "no retry");
            AnswerAndReachMain("Cancel");
        }
        finally
        {
            GlobeClass.NetworkApi = api;
        }
    }

    // The server's stored use count of a scene after one more download of its bundle.
    static string BumpUseCount(string id, string name)
    {
        // Downloading the scene's bundle from the server makes it raise that scene's usenum in
        // scenes.xml, which is then read back by the scene's id.
        using (WebClient web = new WebClient())
        {
            web.DownloadData(GlobeClass.NetworkUrl + "/f/scene/" + name + ".unity3d");
        }
        XmlDocument scenes = new XmlDocument();
        scenes.Load(Path.Combine(AppFixture.ServerData, "scenes.xml"));
        return ((XmlElement)scenes.SelectSingleNode("note/scene[@id='" + id + "']")).GetAttribute("usenum");
    }

    static void Minute()
    {
        // 61 steps of Step(1f), one more than 60, so a per-minute poll falls inside them.
        for (int i = 0; i < 61; i++)
        {
            EngineHost.Step(1f);
        }
    }

    [Fact]
    public void UseCountsArePolledEveryMinuteIntoTheSceneTable()
    {
        UserDataHelper.ExpirationTime = DateTime.Now.AddDays(1);
        try
        {
            Sync();
            // SceneClicks is cleared so the values checked below can only come from a poll made
            // after this point.
            GlobeClass.SceneClicks = null;
            string count = BumpUseCount("101", "A01");
            Assert.NotEqual(count, ClickSum("101"));
            Minute();
            Assert.True(EngineHost.RunUntil(() => ClickSum("101") == count, 10), "count not written");
            Assert.Equal(count, GlobeClass.SceneClicks["101"]);

            // A second bump and another minute show the polling repeats instead of stopping after
            // the first write.
            count = BumpUseCount("101", "A01");
            Minute();
            Assert.True(EngineHost.RunUntil(() => ClickSum("101") == count, 10), "polling stopped");
            Assert.True(OnMain());
            Assert.NotNull(EngineHost.Find("ApplicationController"));
        }
        finally
        {
            UserDataHelper.ExpirationTime = default(DateTime);
        }
    }

    [Fact]
    public void UseCountOfASceneTheLocalListLacksKeepsThePollingGoing()
    {
        UserDataHelper.ExpirationTime = DateTime.Now.AddDays(1);
        try
        {
            Sync();
            // With scene 103 deleted locally, the poll must still write scene 101's count, and
            // SceneClicks still gets an entry for 103.
            DataHelper.ExecuteNonQuery("delete from scenelist where id=@id", new SqliteParameter("@id", 103));
            GlobeClass.SceneClicks = null;
            string count = BumpUseCount("101", "A01");
            Minute();
            Assert.True(EngineHost.RunUntil(() => ClickSum("101") == count, 10), "count not written");
            Assert.NotNull(GlobeClass.SceneClicks["103"]);
        }
        finally
        {
            UserDataHelper.ExpirationTime = default(DateTime);
            // Sync runs again with the default expiration, so scene 103 is fetched back and later
            // tests find it in the table.
            Sync();
        }
        Assert.True(HasScene("103"));
    }

    [Fact]
    public void ExpiredAccountReturnsToLoginAndTheControllerIsGone()
    {
        // The account expired a minute ago, yet after 55 one-second steps Main is still shown;
        // only after a further minute does the app return to Login.
        UserDataHelper.ExpirationTime = DateTime.Now.AddMinutes(-1);
        Sync();
        Assert.NotNull(EngineHost.Find("ApplicationController"));
        for (int i = 0; i < 55; i++)
        {
            EngineHost.Step(1f);
        }
        Assert.True(OnMain());
        Minute();
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Login", 5));
        // One more step after Login appears lets the controller's removal take effect before it is
        // looked for.
        EngineHost.Step();
        Assert.Null(EngineHost.Find("ApplicationController"));
        Assert.True(ApplicationController.Init == null);
        Assert.NotNull(EngineHost.Find("Login/LoginWindow"));
    }
}
