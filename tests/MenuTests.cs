/*
 * Drives the app through Player and EngineHost from a fresh start to the Main menu. It then checks
 * the brand pages that open in a web view, the buttons that load the PeiShi scene with a page
 * chosen, the menu toggles, the user icon, sign-out and the customer service page. Each test
 * begins with StartAtMain, which resets the engine and the static user state before starting.
 * Click, Text and Shown look objects up by scene path, and Click steps the engine once so the next
 * assertion sees the click's effects. WithoutPage removes one brand file for an action and copies
 * it back from the server data afterwards, even when an assertion inside throws.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs: main menu and brand pages, function menu, customer service.
[Collection("app")]
public class MenuTests
{
    // The start as in the Player: sign-in stand-in, data check (a first start downloads, a later one
    // is offered an update and skips it), then Main.
    static void StartAtMain()
    {
        // Reset comes first so that the waits below cannot find any scene or object left over from
        // an earlier test in the same collection.
        EngineHost.Reset();
        // A sign-in expiry a day ahead, an empty sex and no opened address give every test the
        // same starting user state. Clearing LastOpenedURL means later assertions on it see only
        // what the test itself opened.
        UserDataHelper.ExpirationTime = DateTime.Now.AddDays(1);
        UserDataHelper.Sex = string.Empty;
        Application.LastOpenedURL = null;
        Player.Start("0");
        // The start ends either at Main or at a message box, because a later start is offered an
        // update first. The wait of 30 is longer than the 10 below so that a first start's
        // download fits.
        Assert.True(EngineHost.RunUntil(() => EngineHost.Find("Main") != null || EngineHost.Find("UguiMessageBox") != null, 30));
        if (EngineHost.Find("Main") == null)
        {
            // Cancel declines the offered update, so Main comes up without another download.
            Click("UguiMessageBox/Cancel");
        }
        Assert.True(EngineHost.RunUntil(() => EngineHost.Find("Main") != null, 10));
    }

    static void Click(string path)
    {
        // Asserting here makes a missing path fail as a clear null assertion rather than somewhere
        // inside Player.Click.
        Assert.NotNull(Player.Find(path));
        Player.Click(path);
        // One engine step after the click lets that frame react, so the caller's next assertion
        // sees the state after the click.
        EngineHost.Step();
    }

    static string Text(string path)
    {
        // If the path is missing or has no Text component, this throws instead of returning, so
        // callers use it only on objects they expect to exist.
        return EngineHost.Find(path).GetComponent<Text>().text;
    }

    static bool Shown(string path)
    {
        GameObject go = EngineHost.Find(path);
        // An object that exists under an inactive parent counts as not shown, because
        // activeInHierarchy also checks its ancestors.
        return go != null && go.activeInHierarchy;
    }

    static string BrandFile(string name)
    {
        // A query string can be appended to the name, as in index.html?name=ap_about, to build the
        // exact URL the web view is expected to load.
        return GlobeClass.GetBrand_FilePath() + "/" + name;
    }

    // Takes a brand page away for the action, then puts the server's copy back.
    static void WithoutPage(string name, Action action)
    {
        string file = BrandFile(name);
        // Deleting the file before the action sends the app down its missing-file branch. The copy
        // in finally overwrites the target, so later tests find the page even when an assertion
        // inside failed.
        if (File.Exists(file)) File.Delete(file);
        try { action(); }
        finally { File.Copy(Path.Combine(AppFixture.ServerData, "app/20/" + name), file, true); }
    }

    static bool WebViewOpen()
    {
        // The title shows only once the web view controller is up, so its appearance within 5
        // stands for the page having opened.
        return EngineHost.RunUntil(() => Shown("WebViewController/Title"), 5);
    }

    [Fact]
    public void AboutShowsTheBrandPageAfterTheFadeAndCloseBringsTheMenuBack()
    {
        StartAtMain();
        // There is no floating controller at Main; the PeiShi toggle test expects its Service
        // button once PeiShi has loaded.
        Assert.False(Shown("FloatingController"));
        Click("Main/MainUI/About");
        Assert.True(WebViewOpen());
        // The menu is hidden while the web view is up and comes back when it closes.
        Assert.False(Shown("Main/MainUI"));
        Assert.Equal(BrandFile("index.html?name=ap_about"), EngineHost.Find("WebViewController").GetComponent<UniWebView>().url);
        Assert.Equal("品牌介绍", Text("WebViewController/Title"));

        Click("WebViewController/关闭");
        Assert.True(EngineHost.RunUntil(() => EngineHost.Find("WebViewController") == null, 2));
        Assert.True(Shown("Main/MainUI"));
        // The menu is active again at once, but its CanvasGroup alpha climbs back to 1 over time,
        // so the test waits for that.
        Assert.True(EngineHost.RunUntil(() => EngineHost.Find("Main/MainUI").GetComponent<CanvasGroup>().alpha == 1f, 2));
    }

    [Fact]
    public void EachBrandButtonOpensItsSection()
    {
        StartAtMain();
        // Each button maps to a page query of ap_ plus its lower-cased name; for example,
        // Panoramic gives index.html?name=ap_panoramic.
        foreach (string name in new[] { "Honor", "Case", "Panoramic", "Video" })
        {
            Click("Main/MainUI/" + name);
            Assert.True(WebViewOpen());
            Assert.EndsWith("/index.html?name=ap_" + name.ToLower(), EngineHost.Find("WebViewController").GetComponent<UniWebView>().url);
            // Back inside the web view keeps the viewer open; only the close button returns to the
            // menu.
            Click("WebViewController/Back");
            Assert.True(Shown("WebViewController/Title"));
            Click("WebViewController/关闭");
            Assert.True(EngineHost.RunUntil(() => Shown("Main/MainUI"), 2));
        }
    }

    [Fact]
    public void PageLinksOpenTheBrowserOrLoadTheChosenMenuPage()
    {
        StartAtMain();
        Click("Main/MainUI/Honor");
        Assert.True(WebViewOpen());
        // The site link goes out through Application.OpenURL, seen here via LastOpenedURL. The
        // order link instead drops the web view and loads PeiShi with Manage chosen.
        Click("WebViewController/官方网站");
        Assert.Equal("http://example.org", Application.LastOpenedURL);
        Click("WebViewController/订单管理");
        Assert.True(EngineHost.RunUntil(() => EngineHost.Find("PeiShi/UICanvas/UIWindow/Manage") != null, 5));
        Assert.True(EngineHost.Find("PeiShi/UICanvas/MenuList/Manage").GetComponent<Toggle>().isOn);
        Assert.Null(EngineHost.Find("WebViewController"));
    }

    [Fact]
    public void MenuButtonsLoadPeiShiWithTheirPageChosen()
    {
        foreach (string name in new[] { "PeiShi", "Product", "Manage" })
        {
            // StartAtMain runs inside the loop because each button replaces Main with PeiShi,
            // which leaves no menu to click next time.
            StartAtMain();
            Click("Main/MainUI/" + name);
            Assert.True(EngineHost.RunUntil(() => EngineHost.Find("PeiShi/UICanvas/UIWindow/" + name) != null, 5));
            Assert.Null(EngineHost.Find("Main"));
            Toggle chosen = EngineHost.Find("PeiShi/UICanvas/MenuList/" + name).GetComponent<Toggle>();
            Assert.True(chosen.isOn);
            // The chosen toggle is on and not interactable, so clicking it cannot reload its own
            // page.
            Assert.False(chosen.interactable);
        }
    }

    [Fact]
    public void AMissingBrandPageSaysSo()
    {
        StartAtMain();
        // The Case section reads index.html, so without that file the app shows a missing-file
        // message instead of the viewer.
        WithoutPage("index.html", delegate
        {
            Click("Main/MainUI/Case");
            Assert.Equal("缺少文件", Text("UguiMessageBox/Message"));
            // The engine runs for 0.5 with a condition that never holds. This gives a late-opening
            // viewer the chance to appear before the null check below.
            EngineHost.RunUntil(() => false, 0.5f);
            Assert.Null(EngineHost.Find("WebViewController"));
            Assert.True(Shown("Main/MainUI"));
        });
    }

    [Fact]
    public void MenuTogglesReplaceTheShownPage()
    {
        StartAtMain();
        Click("Main/MainUI/PeiShi");
        Assert.True(EngineHost.RunUntil(() => EngineHost.Find("PeiShi/UICanvas/UIWindow/PeiShi") != null, 5));
        // Loading PeiShi also brings up the floating controller's Service button.
        Assert.True(Shown("FloatingController/Service"));

        Click("PeiShi/UICanvas/MenuList/PeiShi");
        Assert.True(EngineHost.Find("PeiShi/UICanvas/MenuList/PeiShi").GetComponent<Toggle>().isOn);

        Click("PeiShi/UICanvas/MenuList/Free");
        // The extra step lets the page swap finish. Free then sets SceneType to 1, removes the
        // PeiShi page and makes the PeiShi toggle clickable again.
        EngineHost.Step();
        Assert.Equal("1", PeiShiController.SceneType);
        Assert.Null(EngineHost.Find("PeiShi/UICanvas/UIWindow/PeiShi"));
        Assert.NotNull(EngineHost.Find("PeiShi/UICanvas/UIWindow/Free/SelectTextBox"));
        Assert.True(EngineHost.Find("PeiShi/UICanvas/MenuList/PeiShi").GetComponent<Toggle>().interactable);

        foreach (string name in new[] { "User", "VR" })
        {
            Click("PeiShi/UICanvas/MenuList/" + name);
            EngineHost.Step();
            Assert.Equal("0", PeiShiController.SceneType);
            // User and VR set SceneType back to 0 and leave exactly one child under UIWindow, so
            // each toggle replaces the shown page rather than adding to it.
            Assert.Equal(1, EngineHost.Find("PeiShi/UICanvas/UIWindow").transform.childCount);
            Assert.NotNull(EngineHost.Find("PeiShi/UICanvas/UIWindow/" + name));
        }
    }

    [Fact]
    public void TheUserIconFollowsTheSex()
    {
        StartAtMain();
        // Sex is set before Product loads, so the icon picked at load follows it. That value maps
        // to IconList index 1, and the two values passed to SetIcon below map to indexes 0 and 2.
        UserDataHelper.Sex = "女";
        Click("Main/MainUI/Product");
        Assert.True(EngineHost.RunUntil(() => MainMenuController.Init != null, 5));
        MainMenuController menu = MainMenuController.Init;
        Assert.Same(menu.IconList[1], menu.IconImage.sprite);
        menu.SetIcon("男");
        Assert.Same(menu.IconList[0], menu.IconImage.sprite);
        menu.SetIcon("保密");
        Assert.Same(menu.IconList[2], menu.IconImage.sprite);
    }

    [Fact]
    public void SignOutAsksFirstThenUnloadsTheDataAndShowsLogin()
    {
        StartAtMain();
        Click("Main/MainUI/PeiShi");
        // A non-null SceneTypeNodes marks the loaded data that sign-out is expected to clear.
        Assert.True(EngineHost.RunUntil(() => GlobeClass.SceneTypeNodes != null, 5));

        Click("PeiShi/UICanvas/FeedBackBtn");
        Assert.True(Shown("FeedbackController/Content"));
        Click("FeedbackController/Close");

        Click("PeiShi/UICanvas/ExitBtn");
        // The question names the current account. Cancel keeps PeiShi open and its data loaded.
        Assert.Equal("当前账号:demo001\n您确定要退出该账号吗?", Text("UguiMessageBox/Message"));
        Click("UguiMessageBox/Cancel");
        Assert.True(Shown("PeiShi/UICanvas/MenuList"));
        Assert.NotNull(GlobeClass.SceneTypeNodes);

        Click("PeiShi/UICanvas/ExitBtn");
        // OK unloads everything: PeiShi is gone, SceneTypeNodes is null and the login window
        // shows.
        Click("UguiMessageBox/OK");
        Assert.True(EngineHost.RunUntil(() => Shown("Login/LoginWindow"), 5));
        Assert.Null(EngineHost.Find("PeiShi"));
        Assert.Null(GlobeClass.SceneTypeNodes);
    }

    [Fact]
    public void CustomerServiceShowsTheContactPageWhoseLinksOpenTheBrowser()
    {
        StartAtMain();
        CustomerServiceController.Show();
        Assert.True(WebViewOpen());
        Assert.Equal("联系客服", Text("WebViewController/Title"));
        UniWebViewEdgeInsets insets = EngineHost.Find("WebViewController").GetComponent<UniWebView>().insets;
        // The four insets are compared as one array in top, left, bottom, right order, so a
        // mismatch reports all of them at once.
        Assert.Equal(new[] { 222, 390, 222, 390 }, new[] { insets.top, insets.left, insets.bottom, insets.right });

        Click("WebViewController/在线客服");
        Assert.Equal("http://example.org/contact", Application.LastOpenedURL);
        Click("WebViewController/官方网站");
        Assert.Equal("http://example.org", Application.LastOpenedURL);

        // Closing the canvas also removes its web view, and the test waits up to 2 for both to go.
        Click("CustomerServiceCanvas(Clone)/CloseBtn");
        Assert.True(EngineHost.RunUntil(() => EngineHost.Find("WebViewController") == null && EngineHost.Find("CustomerServiceCanvas(Clone)") == null, 2));
    }

    [Fact]
    public void CustomerServiceWithoutAContactPageSaysSo()
    {
        StartAtMain();
        WithoutPage("contactcus.html", delegate
        {
            // Without contactcus.html, Show puts up a message box and creates no canvas at all.
            CustomerServiceController.Show();
            Assert.Equal("暂无联系方式", Text("UguiMessageBox/Message"));
            Assert.Null(EngineHost.Find("CustomerServiceCanvas(Clone)"));
        });
    }
}
