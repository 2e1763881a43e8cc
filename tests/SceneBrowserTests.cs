/*
 * Tests for the scene-template pages (PeiShi and Free) and for the saved plans on the Manage page.
 * Listed turns each page's list into one comma-joined string of scene numbers, so a single assert
 * checks filtering and order together. Plans are seeded with MakePlans through UserDataHelper and
 * their folders. ShowPlans then waits for the panel's Collider to go inactive before any slot is
 * read. The restore tests write scene files by hand before clicking restore, and the outcome
 * depends on whether a file exists and on its bytes.
 */
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs: the scene-template browser (PeiShi/Free pages) and the saved plans (Manage page).
// Seed scenes: A01 (free, 720, room 1, style 11), A02 (rooms 1,2, style 12), B01 (free, room 2, style 11), C01 (room 3).
[Collection("app")]
public class SceneBrowserTests
{
    const string Menu = "PeiShi/UICanvas/MenuList/";
    const string Plans = "PeiShi/UICanvas/UIWindow/Manage/Plans/PlanPanel/";

    // The start as the Player runs it (sign-in stand-in, data sync, Main), then a menu button of Main.
    static void StartAt(string mainButton)
    {
        AppFixture.StartToMain();
        Player.Click("Main/MainUI/" + mainButton);
        Assert.True(EngineHost.RunUntil(() => EngineHost.Find("PeiShi/UICanvas/UIWindow/" + mainButton) != null, 10));
        EngineHost.Step();
    }

    // Scene numbers shown in the page's list, in order.
    static string Listed(string page)
    {
        Transform list = EngineHost.Find("PeiShi/UICanvas/UIWindow/" + page + "/SceneList/List").transform;
        return string.Join(",", Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i))
            .Where(t => t.gameObject.activeSelf).Select(t => t.Find("SceneNumber").GetComponent<Text>().text.Replace("编号：", "")));
    }

    /// <summary>
    /// Returns null when no message box exists, so asserts can check that none is up.
    /// </summary>
    static string Message()
    {
        GameObject box = EngineHost.Find("UguiMessageBox");
        return box == null ? null : box.transform.Find("Message").GetComponent<Text>().text;
    }

    [Fact]
    public void BrowserListsOnlyThePagesSceneTypeFromTheFirstRoomType()
    {
        StartAt("PeiShi");
        Toggle first = EngineHost.Find("PeiShi/UICanvas/UIWindow/PeiShi/FunctionList/1").GetComponent<Toggle>();
        Assert.True(first.isOn);
        Assert.Equal("客厅", first.transform.Find("Label").GetComponent<Text>().text);
        Assert.NotNull(EngineHost.Find("PeiShi/UICanvas/UIWindow/PeiShi/StylePanel/SpaceStyleList/12"));
        // With the first room type on, the PeiShi page lists A02 alone, and the Free page below
        // lists A01 alone.
        Assert.Equal("A02", Listed("PeiShi"));
        Player.Click(Menu + "Free");
        EngineHost.Step();
        Assert.Equal("A01", Listed("Free"));
        Player.Click("PeiShi/UICanvas/UIWindow/Free/HelpBtn");
        Assert.True(EngineHost.RunUntil(() => EngineHost.Find("WebViewController/Title") != null, 10));
        // The Free page's help button opens the web view with its own title.
        Assert.Equal("配砖帮助", EngineHost.Find("WebViewController/Title").GetComponent<Text>().text);
    }

    [Fact]
    public void FiltersStylePanelAnd720NarrowTheFreeList()
    {
        StartAt("PeiShi");
        Player.Click(Menu + "Free");
        EngineHost.Step();
        string p = "PeiShi/UICanvas/UIWindow/Free/";
        Player.Click(p + "FunctionList/2");
        // Room 2 narrows the list to B01. The style, category and 720 buttons below each empty the
        // list or keep B01.
        Assert.Equal("B01", Listed("Free"));
        Player.Click(p + "StyleBtn");
        Assert.True(EngineHost.Find(p + "StylePanel").activeSelf);
        Player.Click(p + "StylePanel/SpaceStyleList/12");
        Assert.Equal("", Listed("Free"));
        Player.Click(p + "StylePanel/SpaceStyleList/11");
        Assert.Equal("B01", Listed("Free"));
        Player.Click(p + "StylePanel/CloseBtn");
        Assert.False(EngineHost.Find(p + "StylePanel").activeSelf);
        Player.Click(p + "ProductCateList/bjqh");
        Assert.Equal("", Listed("Free"));
        Player.Click(p + "ProductCateList/wood");
        Assert.Equal("B01", Listed("Free"));
        Player.Click(p + "720");
        // After the 720 button is clicked, its NormalColor reads white.
        Assert.Equal(Color.white, EngineHost.Find(p + "720").GetComponent<ColorAnim>().NormalColor);
        Assert.Equal("", Listed("Free"));
        Player.Click(p + "FunctionList/1");
        // Back on room 1 with 720 still on, only A01 remains.
        Assert.Equal("A01", Listed("Free"));
        // The selected room toggle is no longer interactable.
        Assert.False(EngineHost.Find(p + "FunctionList/1").GetComponent<Toggle>().interactable);
    }

    [Fact]
    public void SearchFollowsTheSortAndAFilterClearsIt()
    {
        StartAt("PeiShi");
        Player.Click(Menu + "Free");
        EngineHost.Step();
        string p = "PeiShi/UICanvas/UIWindow/Free/";
        Player.TypeText(p + "SelectTextBox", "0");
        // The search for "0" returns both free scenes while room 1 is selected.
        Assert.Equal("B01,A01", Listed("Free"));
        Player.Click(p + "SortList/Area");
        // Clicking a sort clears the search box, and the list falls back to the room filter alone.
        Assert.Equal("", EngineHost.Find(p + "SelectTextBox").GetComponent<InputField>().text);
        Assert.Equal("A01", Listed("Free"));
        Player.TypeText(p + "SelectTextBox", "0");
        // Repeating the search under the Area sort gives the reverse order, so search results
        // follow the current sort.
        Assert.Equal("A01,B01", Listed("Free"));
        Player.Click(p + "SortList/Popularity");
        Player.TypeText(p + "SelectTextBox", "B");
        Assert.Equal("B01", Listed("Free"));
        Player.TypeText(p + "SelectTextBox", "A02");
        // A02 is not a Free scene, so searching for it finds nothing.
        Assert.Equal("", Listed("Free"));
        Player.TypeText(p + "SelectTextBox", "ZZ");
        Assert.Equal("", Listed("Free"));
    }

    [Fact]
    public void DownloadListSavesTheBundleAndTheDownloadedListShowsIt()
    {
        string file = GlobeClass.GetScene_Path() + "/A02.unity3d";
        // File.Delete does not throw for a missing file, so the test starts with A02 not
        // downloaded.
        File.Delete(file);
        StartAt("PeiShi");
        string p = "PeiShi/UICanvas/UIWindow/PeiShi/";
        Player.Click(p + "LoadClassList/DownLoad");
        // Switched to downloaded scenes only, the list is empty before the download.
        Assert.Equal("", Listed("PeiShi"));
        Player.Click(p + "DownListBtn");
        Assert.Equal("未下载", EngineHost.Find("DownSceneList/Window/List/A02/State").GetComponent<Text>().text);
        Player.Click("DownSceneList/Window/List/A02/DownBtn");
        // The row's state text changes once the bundle is written, within 10 seconds.
        Assert.True(EngineHost.RunUntil(() => EngineHost.Find("DownSceneList/Window/List/A02/State").GetComponent<Text>().text == "已下载", 10));
        // The saved bundle parses back through PressData.ByteToStruct with Version "1" and the A02
        // scene inside.
        MySceneFile scene = PressData.ByteToStruct(File.ReadAllBytes(file));
        Assert.Equal("1", scene.Version);
        Assert.Contains("<Scene name=\"A02\"", Encoding.UTF8.GetString(scene.AbByte));
        Player.Click("DownSceneList/Window/CloseBtn");
        // Clicking a sort reloads the list, which now shows the downloaded A02.
        Player.Click(p + "SortList/Area");
        Assert.Equal("A02", Listed("PeiShi"));
        Player.Click(p + "FunctionList/3");
        Assert.Equal("", Listed("PeiShi"));
        Player.Click(p + "LoadClassList/Collection");
        Assert.Equal("", Listed("PeiShi"));
    }

    // Plans as the in-scene save would leave them: a userplan row and the folder with its image and paving.
    static void MakePlans(params string[] nameAndScene)
    {
        // Every existing plan is deleted by name first, so only the plans passed in are listed.
        foreach (System.Data.DataRow row in UserDataHelper.GetPlan().Rows)
        {
            UserDataHelper.DeletePlan(row["plan_name"].ToString());
        }
        // Arguments come as pairs of plan name and scene number. Each pair gets a folder with a
        // 160x90 image, a paving.xml naming the scene, and a database row.
        for (int i = 0; i < nameAndScene.Length; i += 2)
        {
            string dir = GlobeClass.GetUserPlan_Path() + "/" + nameAndScene[i];
            Directory.CreateDirectory(dir);
            Texture2D image = new Texture2D(160, 90);
            File.WriteAllBytes(dir + "/SceneImage.jpg", image.EncodeToJPG());
            File.WriteAllText(dir + "/paving.xml", "<note><m productnumber=\"A6001\" scenenumber=\"" + nameAndScene[i + 1] + "\" modetype=\"DM\"/></note>");
            // The day in the time comes from the pair index (i / 2 + 1), so later plans get later
            // times.
            Assert.True(UserDataHelper.InsertPlan(nameAndScene[i], nameAndScene[i + 1], "2026-12-0" + (i / 2 + 1) + " 10:00"));
        }
    }

    static string Slot(int i, string child)
    {
        // The list keeps its slots, and an inactive slot reads as null. An index past the child
        // count throws.
        Transform slot = EngineHost.Find(Plans + "Mask/List").transform.GetChild(i);
        return slot.gameObject.activeSelf ? slot.Find(child).GetComponent<Text>().text : null;
    }

    static void ShowPlans()
    {
        Player.Click("PeiShi/UICanvas/UIWindow/Manage/PlanBtn");
        // The Collider stays active until the plans load, so the test waits up to 10 seconds for
        // it to go inactive.
        Assert.True(EngineHost.RunUntil(() => !EngineHost.Find(Plans + "Collider").activeSelf, 10));
    }

    [Fact]
    public void PlansAreListedSharedDeletedAndTheGapCloses()
    {
        StartAt("Manage");
        MakePlans("客厅方案", "A01", "卧室方案", "A02");
        ShowPlans();
        Transform list = EngineHost.Find(Plans + "Mask/List").transform;
        string first = list.GetChild(0).name, second = list.GetChild(1).name;
        // The plan created last comes first. A slot's name ends with "*" and the plan name, which
        // the tests use to build button paths.
        Assert.EndsWith("*卧室方案", first);
        Assert.Equal("A02", Slot(0, "SceneNumber"));
        Assert.Equal("2026-12-01 10:00", Slot(1, "PlanTime"));
        Assert.NotNull(list.GetChild(1).Find("PlanImage").GetComponent<Image>().sprite);
        Player.Click(Plans + "Mask/List/" + second + "/ShareBtn");
        // Sharing a plan puts the path of its SceneImage.jpg in the share message.
        Assert.EndsWith("/客厅方案/SceneImage.jpg", EngineHost.Find("ShareController/Message").GetComponent<Text>().text);
        Player.Click("ShareController/Close");
        Player.Click(Plans + "Mask/List/" + first + "/DeleteBtn");
        Assert.Equal("您确定要删除该方案吗", Message());
        Player.Click("UguiMessageBox/OK");
        EngineHost.Step();
        // Confirming the delete removes both the database row and the plan folder.
        Assert.False(UserDataHelper.SelectPlanByName("卧室方案"));
        Assert.False(Directory.Exists(GlobeClass.GetUserPlan_Path() + "/卧室方案"));
        Assert.Equal("A01", Slot(0, "SceneNumber"));
        // The remaining plan moves up to slot 0, and slot 1 becomes inactive.
        Assert.Null(Slot(1, "SceneNumber"));
    }

    [Fact]
    public void PlansPageByTheSlotsThatFit()
    {
        StartAt("Manage");
        MakePlans("p1", "A01", "p2", "A01", "p3", "A02", "p4", "B01", "p5", "C01");
        ShowPlans();
        // Five plans, newest first: p5 in slot 0 down to p2 in slot 3, so a page holds four slots
        // here.
        Assert.Equal("C01", Slot(0, "SceneNumber"));
        Assert.Equal("A01", Slot(3, "SceneNumber"));
        Player.Click(Plans + "NextBtn");
        Assert.True(EngineHost.RunUntil(() => Slot(1, "SceneNumber") == null && Slot(0, "SceneNumber") == "A01", 10));
        // The next page holds only p1, in slot 0.
        Assert.EndsWith("*p1", EngineHost.Find(Plans + "Mask/List").transform.GetChild(0).name);
        Player.Click(Plans + "ProBtn");
        Assert.True(EngineHost.RunUntil(() => Slot(0, "SceneNumber") == "C01", 10));
    }

    [Fact]
    public void RestoreNeedsTheSceneFileOfTheListedVersion()
    {
        string file = GlobeClass.GetScene_Path() + "/A01.unity3d";
        File.Delete(file);
        StartAt("Manage");
        MakePlans("还原方案", "A01");
        ShowPlans();
        string restore = Plans + "Mask/List/" + EngineHost.Find(Plans + "Mask/List").transform.GetChild(0).name + "/RestoreBtn";
        Player.Click(restore);
        // With no scene file on disk, restore only shows the message box.
        Assert.Equal("您尚未下载该方案所需的场景，请去下载", Message());
        Player.Click("UguiMessageBox/OK");
        EngineHost.Step();

        byte[] bundle = Encoding.UTF8.GetBytes("<Scene name=\"A01\"><GameObject name=\"A01Root\"/></Scene>");
        // The two hand-written files differ only in their fifth byte, '0' here and '1' below. The
        // first is refused with a message and no waiting box, and the second restores the scene.
        File.WriteAllBytes(file, new byte[] { 1, 0, 0, 0, (byte)'0' }.Concat(bundle).ToArray());
        Player.Click(restore);
        Assert.True(EngineHost.RunUntil(() => Message() != null, 10));
        Assert.Equal("该场景文件已经更新，无法还原方案！", Message());
        Assert.Null(EngineHost.Find("UguiWaitingBox"));
        Player.Click("UguiMessageBox/OK");
        EngineHost.Step();

        File.WriteAllBytes(file, new byte[] { 1, 0, 0, 0, (byte)'1' }.Concat(bundle).ToArray());
        Player.Click(restore);
        // The restore is complete once the scene's root object exists.
        Assert.True(EngineHost.RunUntil(() => EngineHost.Find("A01Root") != null, 10));
        Assert.Equal("A01", GlobeClass.OpenSceneName);
        Assert.Equal("PeiShi", GlobeClass.HideScene);
        // The opened scene's name, size, hidden page and plan name are all set by the restore.
        Assert.Equal("5200x4200", GlobeClass.OpenSceneSize);
        Assert.Equal("还原方案", PlanController.LoadPlanName);
        Assert.Null(Message());
    }

    [Fact]
    public void RestoreOfAPlanWhoseSceneIsNoLongerListedOpensItsSceneFile()
    {
        // Z01 is not among the listed scenes, yet its file on disk is enough to restore it, and
        // the size is left empty.
        string file = GlobeClass.GetScene_Path() + "/Z01.unity3d";
        byte[] bundle = Encoding.UTF8.GetBytes("<Scene name=\"Z01\"><GameObject name=\"Z01Root\"/></Scene>");
        File.WriteAllBytes(file, new byte[] { 1, 0, 0, 0, (byte)'1' }.Concat(bundle).ToArray());
        try
        {
            StartAt("Manage");
            MakePlans("旧场景方案", "Z01");
            ShowPlans();
            Player.Click(Plans + "Mask/List/" + EngineHost.Find(Plans + "Mask/List").transform.GetChild(0).name + "/RestoreBtn");
            Assert.True(EngineHost.RunUntil(() => EngineHost.Find("Z01Root") != null, 10));
            Assert.Equal("Z01", GlobeClass.OpenSceneName);
            Assert.Equal("", GlobeClass.OpenSceneSize);
            Assert.Equal("旧场景方案", PlanController.LoadPlanName);
        }
        finally
        {
            // Deleting the file in finally keeps Z01 from showing up in other tests even when an
            // assert fails.
            File.Delete(file);
        }
    }
}
