using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Jobs inside a 3D template scene (issue 12). Those scenes are downloaded bundles and not written:
// tests/SceneJobs.xml holds the objects one would hold, opened additively the way PlanPage.LoadScene does.
[Collection("app")]
public class SceneJobsTests
{
    static readonly string View = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../SceneJobs.xml");
    const string P = "Products/Viewport/List";
    static TextureController Tc { get { return TextureController.UserTexture; } }

    static void Open(string scene = "A01", Action before = null)
    {
        EngineHost.Reset();
        UserDataHelper.User_Name = "demo001";
        foreach (string d in new[] { "20", "user/demo001" }) Copy(Path.Combine(AppFixture.ServerData, "app/" + d), GlobeClass.GetApp_FilePath() + "/" + d);
        GlobeClass.App_Type = FileDownloaded.AppPlatform.Windows;
        PlanController.LoadPlanName = LoadProduct.ProductId = string.Empty;
        GlobeClass.OpenSceneName = scene;
        GlobeClass.HideScene = SceneManager.GetActiveScene().name;
        new GameObject("MenuUI");
        SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
        EngineHost.Step();
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(scene));
        EngineHost.LoadView(View);
        foreach (string s in new[] { "Floor", "Wall", "Bjq" }) Surface(s).mainTexture = new Texture2D(4, 4) { name = s == "Bjq" ? "BJ001" : s };
        if (before != null) before();
        Assert.True(EngineHost.RunUntil(() => Names(P).Length > 0 && Names("XiLie1/List").Contains("ZDYHP")));
        for (int i = 0; i < 10; i++) EngineHost.Step(); // the first list finishes
    }

    static void Copy(string from, string to)
    {
        if (Directory.Exists(to)) Directory.Delete(to, true);
        foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(to + f.Substring(from.Length)));
            File.Copy(f, to + f.Substring(from.Length));
        }
    }

    static Material Surface(string name) { return EngineHost.Find("Template/Mode/" + name).GetComponent<MeshRenderer>().material; }
    static GameObject Ui(string path) { return EngineHost.Find("Template/Product/" + path); }
    static string[] Names(string list) { Transform t = Ui(list).transform; return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).name).ToArray(); }
    static void Pick(string path) { Toggle t = Ui(path).GetComponent<Toggle>(); t.isOn = false; t.isOn = true; }
    static bool Shows(string list, params string[] names) { return EngineHost.RunUntil(() => Names(list).SequenceEqual(names), 5); }
    static void Paint(string surface) // the step after Physics.Raycast in TextureController.Update: SetNewTex(hit tag, hit object)
    {
        GameObject go = EngineHost.Find("Template/Mode/" + surface);
        typeof(TextureController).GetMethod("SetNewTex", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Tc, new object[] { go.tag, go });
    }

    static string Box(string name) // the shown text of a message/notice box, which is then closed
    {
        GameObject box = EngineHost.Find(name);
        if (box == null || !box.activeSelf) return null;
        string text = (box.transform.Find("Message") ?? box.transform.Find("Text")).GetComponent<Text>().text;
        box.SetActive(false);
        UnityEngine.Object.Destroy(box);
        return text;
    }

    static int Views(string id)
    {
        try { return int.Parse(System.Xml.Linq.XElement.Load(Path.Combine(AppFixture.ServerData, "state/views.xml")).Elements().First(e => (string)e.Attribute("id") == id).Attribute("count").Value); }
        catch (Exception) { return 0; }
    }

    [Fact]
    public void SceneStartLoadsDataHidesTheMenuAndPavesDefaults()
    {
        Open();
        Assert.Equal("A01", SceneManager.GetActiveScene().name);
        Assert.False(EngineHost.Find("MenuUI").activeSelf);
        Assert.Equal(3000f, SceneModeUVSize.Wall_width);
        Assert.Equal("QM,QX", GlobeClass.ProductInMode["A01"]["1003"]);
        Material floor = Surface("Floor");
        Assert.Equal("MyShader/Zhuan", floor.shader.name);
        Assert.True(ModeStaticClass.ModeClass.HaveZhuanFeng.Contains("Floor") && floor.GetFloat("_OpenZF") == 1);
        Assert.Null(EngineHost.Find("Template/Mode/Floor_z"));
        Assert.Equal("A6001", floor.mainTexture.name);
        Assert.Equal(1000f / 128, floor.mainTextureScale.x, 3);
        Assert.Equal("Q3001", Surface("Wall").mainTexture.name);
        Assert.Equal("BJ001", Surface("Bjq").mainTexture.name);
        Assert.NotNull(PublicModeClass.UserMode);
        Assert.False(EngineHost.Find("Canvas(Clone)/UIArea/WindowsUI/VRButton").activeSelf);
    }

    [Fact]
    public void InsidePanoramaWithVrGetsTheVrButtonAndARestoredPlanKeepsItsTextures()
    {
        Open(before: () => { GlobeClass.App_Type = FileDownloaded.AppPlatform.Android; ModeStaticClass.ModeClass.IsPanoramic = true; PlanController.LoadPlanName = "plan"; });
        Assert.True(EngineHost.Find("Canvas(Clone)/UIArea/WindowsUI/VRButton").activeSelf);
        Assert.NotNull(EngineHost.Find("VRShowController(Clone)").GetComponent<VRShowController>().UI);
        Assert.Equal("Floor", Surface("Floor").mainTexture.name);
        GlobeClass.App_Type = FileDownloaded.AppPlatform.Windows;
        PlanController.LoadPlanName = string.Empty;
    }

    [Fact]
    public void ProductClickSelectsItsTextureOnceAndReportsItOnce()
    {
        Open();
        Assert.Equal(new[] { "61", "62", "63", "99", "ZDYHP" }, Names("XiLie1/List"));
        Assert.Equal(new[] { "1001", "1002" }, Names(P));
        int seen = Views("1001");
        Pick(P + "/1001");
        Assert.True(EngineHost.RunUntil(() => Tc.SelectTexture != null && Views("1001") == seen + 1));
        Assert.Equal("A6001", Tc.SelectTextureName);
        Assert.Equal(200, PublicModeClass.UserMode.ConventionCamera.GetComponent<Camera>().targetTexture.width);
        Assert.True(UIController.UIObject.BottomMiddle.activeSelf);
        Texture2D first = Tc.SelectTexture;
        CutController.UserCut.IsCut = true;
        Pick(P + "/1001");
        EngineHost.RunUntil(() => false, 1);
        Assert.Same(first, Tc.SelectTexture);
        Assert.Equal(seen + 1, Views("1001"));
        Assert.Same(first, CutController.UserCut.CutTexture);
        Pick("XiLie1/List/62");
        Assert.True(Shows(P, "1003"));
    }

    [Fact]
    public void SecondLevelMenusBackAndSearchKeepToTheScenesProducts()
    {
        Open("C01", () => LoadProduct.LoadProductObject.XiLie1Pid = "0");
        Assert.Equal(new[] { "6", "ZDYHP" }, Names("XiLie1/List"));
        Assert.Equal(new[] { "1001" }, Names(P));
        Pick("XiLie1/List/6");
        Assert.True(Shows("XiLie2/List", "61", "62", "63"));
        Assert.False(Ui("XiLie1").activeSelf);
        Pick("XiLie2/List/63");
        Assert.True(Shows(P, "1005"));
        Ui("XiLie2/Back").GetComponent<Button>().onClick.Invoke();
        Assert.True(Ui("XiLie1").activeSelf && !Ui("XiLie2").activeSelf);
        Ui("Search").GetComponent<InputField>().text = "a";
        Ui("SearchBtn").GetComponent<Button>().onClick.Invoke();
        Assert.True(Shows(P, "1001"));
    }

    [Fact]
    public void CombinationsAndCornerLinesAreListedSelectedAndDeleted()
    {
        Open();
        Pick("XiLie1/List/ZDYHP");
        Assert.True(EngineHost.RunUntil(() => Box("UguiMessageBox") == "您还未保存组合方案"));
        foreach (string f in new[] { GlobeClass.GetZDYHP_Path() + "/c1.png", GlobeClass.GetZJBDX_Path() + "/z1.png" }) File.WriteAllBytes(f, new Texture2D(64, 32).EncodeToPNG());
        LoadProduct.LoadProductObject.RefreshZDYHP();
        Assert.True(Shows(P, "c1.png"));
        Tc.PavingType = PavingMethod.Irregular;
        Pick(P + "/c1.png");
        Assert.True(EngineHost.RunUntil(() => Tc.SelectTextureName == "组合铺贴@c1" && Tc.width == 128));
        Assert.True(CombinationClass.CmbObject.IsChangedTexture);
        Assert.Equal("该类型产品不可用于当前位置", Box("UguiNoticeBox"));
        Ui(P + "/c1.png/DeleteBtn").GetComponent<Button>().onClick.Invoke();
        Assert.True(Shows(P) && !File.Exists(GlobeClass.GetZDYHP_Path() + "/c1.png"));
        Tc.PavingType = PavingMethod.ruleMatrix;
        LoadProduct.LoadProductObject.RefreshZJBDX();
        Assert.True(Shows(P, "z1.png"));
        Pick(P + "/z1.png");
        Assert.True(Tc.SelectTextureName == string.Empty && Tc.SelectTexture.width == 64);
        Ui(P + "/z1.png/DeleteBtn").GetComponent<Button>().onClick.Invoke();
        Assert.True(Shows(P) && !File.Exists(GlobeClass.GetZJBDX_Path() + "/z1.png"));
    }

    [Fact]
    public void LongPressOnAUserProductDeletesIt()
    {
        Open();
        Pick("XiLie1/List/99");
        Assert.True(Shows(P, "9001"));
        FieldInfo press = typeof(ToggleValueChange).GetField("LongPress", BindingFlags.NonPublic | BindingFlags.Instance);
        string user = Path.Combine(AppFixture.ServerData, "app/user/demo001");
        try
        {
            ((Delegate)press.GetValue(Ui(P + "/9001").GetComponent<ToggleValueChange>())).DynamicInvoke(Ui(P + "/9001").GetComponent<Toggle>());
            Assert.Equal("您确定要删除该产品9001吗", EngineHost.Find("UguiMessageBox/Message").GetComponent<Text>().text);
            EngineHost.Find("UguiMessageBox/OK").GetComponent<Button>().onClick.Invoke();
            Assert.True(Shows(P) && !File.Exists(GlobeClass.GetUserProduct_Path() + "/u9001.jpg"));
            Assert.False(GlobeClass.Products.ContainsKey("9001"));
            Assert.DoesNotContain("9001", File.ReadAllText(user + "/products_content.xml"));
        }
        finally { Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Seed/app/user/demo001"), user); }
    }

    [Fact]
    public void PavingPaintsBySurfaceTagChecksTheSceneAndUndoes()
    {
        Open();
        Pick(P + "/1001");
        Assert.True(EngineHost.RunUntil(() => Tc.SelectTextureId == "1001" && Tc.SelectTexture != null));
        Texture before = Surface("Wall").mainTexture;
        Paint("Wall");
        Assert.Equal("该类型产品不可用于当前位置", Box("UguiNoticeBox"));
        Assert.Same(before, Surface("Wall").mainTexture);
        Paint("Floor");
        Assert.Same(ConventionController.UserConvention.ConventionTexture, Surface("Floor").mainTexture);
        Assert.Equal(3000f / 128, Surface("Floor").mainTextureScale.x, 3);
        Pick("XiLie1/List/62");
        Assert.True(Shows(P, "1003"));
        Pick(P + "/1003");
        Assert.True(EngineHost.RunUntil(() => Tc.SelectTextureId == "1003" && Tc.SelectTexture.name == "Q3001"));
        Paint("Wall");
        Assert.Same(Tc.SelectTexture, Surface("Wall").mainTexture);
        Assert.True(UIController.UIObject.ChexiaoBtn.interactable);
        Tc.UndoModePaving();
        Assert.Same(before, Surface("Wall").mainTexture);
        Tc.ReductionModePaving();
        Assert.Same(Tc.SelectTexture, Surface("Wall").mainTexture);
    }

    [Fact]
    public void BacklightSwitchLoadsTheLitImageAndUndoes()
    {
        Open();
        Pick("XiLie1/List/63");
        Assert.True(Shows(P, "1004", "1005", "1006", "1007"));
        Pick(P + "/1004");
        Assert.True(EngineHost.RunUntil(() => Tc.SelectTextureId == "1004" && Tc.SelectTexture != null));
        Paint("Bjq");
        Texture painted = Surface("Bjq").mainTexture;
        Toggle mode = Ui("BJQMode").GetComponent<Toggle>();
        Assert.True(painted == Tc.SelectTexture && mode.interactable && !mode.isOn);
        mode.isOn = true;
        Assert.True(EngineHost.RunUntil(() => Surface("Bjq").mainTexture != painted));
        Texture2D lit = ImageTool.LoadTexture2DByPath(GlobeClass.Products["1004"].TouGuangImage, false);
        Assert.Equal(lit.GetPixel(5, 5), ((Texture2D)Surface("Bjq").mainTexture).GetPixel(5, 5));
        Assert.True(Ui("BJQMode/Mark").activeSelf && !Ui("BJQMode/BackGround").activeSelf);
        Tc.UndoModePaving();
        Assert.Same(painted, Surface("Bjq").mainTexture);
        Assert.False(mode.isOn);
    }

    static string Scan(string text, Func<bool> done)
    {
        string png = Path.Combine(AppFixture.Root, Guid.NewGuid().ToString("N") + ".png");
        File.WriteAllBytes(png, QRTool.CreatQRTextureForString(text, true).EncodeToPNG());
        Environment.SetEnvironmentVariable("UNITY_WEBCAM_IMAGE", png);
        ScanQRcode.UserQR.StartScanQR();
        string shown = null;
        bool ok = EngineHost.RunUntil(() => (shown = Box("UguiMessageBox")) != null || done(), 10);
        Environment.SetEnvironmentVariable("UNITY_WEBCAM_IMAGE", null);
        Assert.True(ok && !ScanQRcode.UserQR.ScanQRState);
        return shown;
    }

    [Fact]
    public void ScanningAProductCodeSelectsItsTexture()
    {
        Open();
        Assert.Equal("产品加载完毕，您可以直接点击铺贴位置进行铺贴！", Scan(GlobeClass.NetworkUrl + "/qr?id=1002", () => false));
        Assert.True(Tc.SelectTextureId == "1002" && Tc.SelectTextureName == "A8002" && Tc.SelectTexture.width == 128);
    }

    [Fact]
    public void UnknownCodesAskTheServerOtherLinksOpenAndOtherTextIsRefused()
    {
        Open();
        File.Delete(GlobeClass.GetUserProduct_Path() + "/products_content.xml");
        Assert.Equal("产品加载完毕，您可以直接点击铺贴位置进行铺贴！", Scan(GlobeClass.NetworkUrl + "/qr?id=9001", () => false));
        Assert.True(Tc.SelectTextureId == "9001" && Tc.SelectTexture.width == 128);
        Assert.Equal("找不到对应产品 ", Scan(GlobeClass.NetworkUrl + "/qr?id=777", () => false));
        Assert.Equal("无法识别的二维码", Scan("hello", () => false));
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try { Scan("https://example.com/p?id=1", () => log.ToString().Contains("Application.OpenURL: https://example.com/p?id=1")); }
        finally { Console.SetOut(console); }
    }

    [Fact]
    public void PanoramaCameraTurnsAfterTwoIdleSecondsAndResets()
    {
        Open();
        Transform cam = EngineHost.Find("Template/Camera").transform;
        cam.GetComponent<CameraRotation>().Reset();
        for (int i = 0; i < 9; i++) EngineHost.Step(0.2f);
        Assert.Equal(0f, cam.eulerAngles.y, 3);
        for (int i = 0; i < 20; i++) EngineHost.Step(0.2f);
        Assert.InRange(cam.eulerAngles.y, 1f, 20f);
        cam.GetComponent<CameraRotation>().Reset();
        Assert.Equal(0f, cam.eulerAngles.y, 3);
        Assert.Equal(60f, cam.GetComponent<Camera>().fieldOfView);
        Assert.Equal(0f, cam.GetComponent<CameraRotation>().SelfRotaTime);
    }

    [Fact]
    public void CalculatorDropDownSendsTheTileSizeToTheFloorOrWallCalculator()
    {
        Open();
        GameObject box = EngineHost.Find("Template/JSQ/Box");
        box.GetComponent<Button>().onClick.Invoke();
        Assert.True(box.transform.Find("List").gameObject.activeSelf);
        box.transform.Find("List/600x600").GetComponent<Button>().onClick.Invoke();
        Assert.Equal("25", EngineHost.Find("Template/JSQ/Result").GetComponent<Text>().text);
        Assert.Equal("600x600", box.transform.Find("Text").GetComponent<Text>().text);
        Assert.True(EngineHost.RunUntil(() => !box.transform.Find("List").gameObject.activeSelf, 2));
        JSQController.UserJSQ.type = 2;
        box.GetComponent<Button>().onClick.Invoke();
        box.transform.Find("List/300x600").GetComponent<Button>().onClick.Invoke();
        Assert.Equal("50", EngineHost.Find("Template/JSQ/Result").GetComponent<Text>().text);
    }
}
