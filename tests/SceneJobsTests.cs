/*
 * Tests drive jobs inside a loaded template scene through its UI. Open resets the engine host,
 * copies the server's data into the app folder, sets the static app state that scene start reads,
 * loads the scene additively and makes it active, loads the view, then waits for the product
 * lists. The short helpers resolve objects under the template root, the canvas UIArea or the
 * product panel, flip toggles, press buttons and poll with RunUntil. Every test starts with Open,
 * because the statics it resets (GlobeClass, TextureController.UserTexture, PlanController, the
 * webcam environment variable) are shared across tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Jobs inside a 3D template scene. Those scenes are downloaded bundles and not written:
// tests/SceneJobs.xml holds the objects one would hold, opened additively as PlanPage.LoadScene does;
// its ModeStaticClass creates the UI layer (Resources/Canvas.xml) that the jobs are driven through.
[Collection("app")]
public class SceneJobsTests
{
    /// <summary>
    /// P is the product item list under the product panel; Loaded is the message Scan returns after
    /// a product code is read, and NotHere is the notice text expected when a product is refused
    /// for a surface.
    /// </summary>
    const string P = "Products/Viewport/List", Loaded = "产品加载完毕，您可以直接点击铺贴位置进行铺贴！", NotHere = "该类型产品不可用于当前位置";
    /// <summary>
    /// Reads TextureController.UserTexture on every access rather than caching it, so each test
    /// sees the controller created by its own Open.
    /// </summary>
    static TextureController Tc { get { return TextureController.UserTexture; } }

    /// <summary>
    /// The order matters: the host is reset before data is copied, and the static flags are set
    /// before the scene loads. before runs after the view and surface textures are set but before
    /// the wait, so flags it changes are seen by the startup work done during that wait.
    /// </summary>
    static void Open(string scene = "A01", Action before = null)
    {
        EngineHost.Reset();
        UserDataHelper.User_Name = "demo001";
        // Both the shared folder and the user's folder are copied fresh from the server data,
        // replacing what an earlier test left.
        foreach (string d in new[] { "20", "user/demo001" }) Copy(Path.Combine(AppFixture.ServerData, "app/" + d), GlobeClass.GetApp_FilePath() + "/" + d);
        GlobeClass.App_Type = FileDownloaded.AppPlatform.Windows;
        // Clearing these keeps an earlier test's plan or product from being restored at startup.
        PlanController.LoadPlanName = LoadProduct.ProductId = string.Empty;
        GlobeClass.OpenSceneName = scene;
        // The scene that is active before the template loads is recorded here, before
        // SetActiveScene changes it.
        GlobeClass.HideScene = SceneManager.GetActiveScene().name;
        // Gives the test a MenuUI object whose hiding at scene start can be checked.
        new GameObject("MenuUI");
        SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
        // One step is taken so the additive load has run a frame before GetSceneByName and
        // SetActiveScene are called.
        EngineHost.Step();
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(scene));
        // The view file is found three folders above the build output, in the tests folder.
        EngineHost.LoadView(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../SceneJobs.xml"));
        // Each surface gets a blank 4x4 texture named after it, or BJ001 for Bjq. Tests then check
        // which of these names startup replaced, for example A6001 on Floor, or which it kept, for
        // example Floor under a restored plan.
        foreach (string s in new[] { "Floor", "Wall", "Bjq" }) Surface(s).mainTexture = new Texture2D(4, 4) { name = s == "Bjq" ? "BJ001" : s };
        if (before != null) before();
        // Waits until the product list has items and the first menu includes ZDYHP, so later Names
        // calls find filled lists.
        Wait(() => U(P) != null && Names(P).Length > 0 && Names("XiLie1/List").Contains("ZDYHP"));
        for (int i = 0; i < 10; i++) EngineHost.Step(); // the first list finishes
    }

    /// <summary>
    /// Recursive copy. The target is deleted first, so files from earlier runs never remain beside
    /// the copied ones.
    /// </summary>
    static void Copy(string from, string to)
    {
        if (Directory.Exists(to)) Directory.Delete(to, true);
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(from)) File.Copy(f, to + "/" + Path.GetFileName(f));
        foreach (string d in Directory.GetDirectories(from)) Copy(d, to + "/" + Path.GetFileName(d));
    }

    static GameObject F(string path) => EngineHost.Find("Template/" + path);
    static GameObject C(string path) => EngineHost.Find("Canvas(Clone)/UIArea/" + path);
    static GameObject U(string path) => C("Product/" + path);
    static Material Surface(string name) => F("Mode/" + name).GetComponent<MeshRenderer>().material;
    static string Text(string path) => C(path).GetComponent<Text>().text;
    static void Press(GameObject go) => go.GetComponent<Button>().onClick.Invoke();
    static void Wait(Func<bool> done) => Assert.True(EngineHost.RunUntil(done));
    /// <summary>
    /// Returns the child names in sibling order. U(list) must exist, or this throws.
    /// </summary>
    static string[] Names(string list) { Transform t = U(list).transform; return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).name).ToArray(); }
    /// <summary>
    /// Waits for an exact ordered match. With no names given, it waits until the list is empty.
    /// </summary>
    static void Shows(string list, params string[] names) => Wait(() => Names(list).SequenceEqual(names));
    /// <summary>
    /// Setting false then true makes the toggle change value even if it is already on, so picking
    /// the same item twice still fires its handler.
    /// </summary>
    static void Pick(string path) { Toggle t = U(path).GetComponent<Toggle>(); t.isOn = false; t.isOn = true; }
    /// <summary>
    /// Opens the menu, waits for the product item to appear, picks it, then waits until the
    /// controller holds both its id and a loaded texture.
    /// </summary>
    static void PickProduct(string menu, string id) { Pick("XiLie1/List/" + menu); Wait(() => U(P + "/" + id) != null); Pick(P + "/" + id); Wait(() => Tc.SelectTextureId == id && Tc.SelectTexture != null); }

    // The step after Physics.Raycast in TextureController.Update (the stand-in's raycast finds nothing): SetNewTex(hit tag, hit object).
    static void Paint(string surface)
    {
        GameObject go = F("Mode/" + surface);
        // SetNewTex is a private instance method on the current controller. Its outcome depends on
        // the surface's tag, which is why Paint passes go.tag with the object.
        typeof(TextureController).GetMethod("SetNewTex", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Tc, new object[] { go.tag, go });
    }

    static string Box(string name) // the text of a shown message or notice box, which is then closed
    {
        GameObject box = EngineHost.Find(name);
        // Returns null when the box is absent or hidden, so callers can poll Box until it yields
        // text. A successful read also closes the box.
        if (box == null || !box.activeSelf) return null;
        box.SetActive(false);
        UnityEngine.Object.Destroy(box);
        // The text is read after Destroy, which Unity only carries out at the end of the frame, so
        // the children are still reachable. A Message child is preferred, then Text.
        return (box.transform.Find("Message") ?? box.transform.Find("Text")).GetComponent<Text>().text;
    }

    static int Views(string id)
    {
        // Gives the count attribute of the element whose id matches. A missing file, a missing
        // element or an unparsable value all give 0.
        try { return int.Parse(System.Xml.Linq.XElement.Load(Path.Combine(AppFixture.ServerData, "state/views.xml")).Elements().First(e => (string)e.Attribute("id") == id).Attribute("count").Value); }
        catch { return 0; }
    }

    [Fact]
    public void SceneStartLoadsDataHidesTheMenuAndPavesDefaults()
    {
        Open();
        Assert.True(SceneManager.GetActiveScene().name == "A01" && !EngineHost.Find("MenuUI").activeSelf && SceneModeUVSize.Wall_width == 3000);
        Material floor = Surface("Floor");
        Assert.True(floor.shader.name == "MyShader/Zhuan" && floor.GetFloat("_OpenZF") == 1 && ModeStaticClass.ModeClass.HaveZhuanFeng.Contains("Floor"));
        Assert.Null(F("Mode/Floor_z"));
        Assert.Equal("A6001", floor.mainTexture.name);
        // The floor's texture scale is 1000/128, that is 7.8125, checked to three decimals.
        Assert.Equal(1000f / 128, floor.mainTextureScale.x, 3);
        Assert.True(Surface("Wall").mainTexture.name == "Q3001" && Surface("Bjq").mainTexture.name == "BJ001");
        Assert.False(EngineHost.Find("Canvas(Clone)/UIArea/WindowsUI/VRButton").activeSelf);
    }

    [Fact]
    public void InsidePanoramaWithVrGetsTheVrButtonAndARestoredPlanKeepsItsTextures()
    {
        Open(before: () => { GlobeClass.App_Type = FileDownloaded.AppPlatform.Android; ModeStaticClass.ModeClass.IsPanoramic = true; PlanController.LoadPlanName = "plan"; });
        GlobeClass.App_Type = FileDownloaded.AppPlatform.Windows;
        PlanController.LoadPlanName = string.Empty;
        Assert.True(EngineHost.Find("Canvas(Clone)/UIArea/WindowsUI/VRButton").activeSelf);
        Assert.NotNull(EngineHost.Find("VRShowController(Clone)").GetComponent<VRShowController>().UI);
        // The restored plan keeps the blank Floor texture Open set, instead of the default A6001.
        Assert.Equal("Floor", Surface("Floor").mainTexture.name);
    }

    [Fact]
    public void ProductClickSelectsItsTextureOnceAndReportsItOnce()
    {
        Open();
        Assert.Equal(new[] { "61", "62", "63", "99", "ZDYHP" }, Names("XiLie1/List"));
        Assert.Equal(new[] { "1001", "1002" }, Names(P));
        int seen = Views("1001");
        Pick(P + "/1001");
        // The view count for 1001 must rise by exactly one, compared with the count read before
        // the pick.
        Wait(() => Tc.SelectTexture != null && Views("1001") == seen + 1);
        Assert.True(Tc.SelectTextureName == "A6001" && UIController.UIObject.BottomMiddle.activeSelf);
        Assert.Equal(200, PublicModeClass.UserMode.ConventionCamera.GetComponent<Camera>().targetTexture.width);
        Texture2D first = Tc.SelectTexture;
        // With IsCut set, re-picking the same product must neither load a new texture nor add a
        // view.
        CutController.UserCut.IsCut = true;
        Pick(P + "/1001");
        // The condition never holds, so this runs for the whole limit of 1 and the result is
        // ignored, giving any late reload or report time to show up.
        EngineHost.RunUntil(() => false, 1);
        Assert.True(first == Tc.SelectTexture && Views("1001") == seen + 1);
        Pick("XiLie1/List/62");
        Shows(P, "1003");
    }

    [Fact]
    public void SecondLevelMenusBackAndSearchKeepToTheScenesProducts()
    {
        // Changes XiLie1Pid on the LoadProduct component inside the Canvas resource to "0". With
        // scene C01, the first menu then lists only 6 and ZDYHP.
        Open("C01", () => ((GameObject)Resources.Load("Canvas")).transform.Find("UIArea/Product").GetComponent<LoadProduct>().XiLie1Pid = "0");
        Assert.True(Names("XiLie1/List").SequenceEqual(new[] { "6", "ZDYHP" }) && Names(P).SequenceEqual(new[] { "1001" }));
        Pick("XiLie1/List/6");
        Shows("XiLie2/List", "61", "62", "63");
        // Choosing the first-level item 6 hides the first menu and fills the second with 61, 62
        // and 63.
        Assert.False(U("XiLie1").activeSelf);
        Pick("XiLie2/List/63");
        Shows(P, "1005");
        Press(U("XiLie2/Back"));
        Assert.True(U("XiLie1").activeSelf && !U("XiLie2").activeSelf);
        // Searching "a" finds only 1001, the one product listed for this scene.
        U("Search").GetComponent<InputField>().text = "a";
        Press(U("SearchBtn"));
        Shows(P, "1001");
    }

    [Fact]
    public void ASearchReplacesTheListStillBeingAdded()
    {
        Open();
        InputField search = U("Search").GetComponent<InputField>();
        search.text = "0";
        // The second search is pressed while the first one's items may still be added. After a
        // second only its result, 1003, remains.
        Press(U("SearchBtn"));
        search.text = "Q3";
        Press(U("SearchBtn"));
        EngineHost.RunUntil(() => false, 1);
        Assert.Equal(new[] { "1003" }, Names(P));
        Pick("XiLie1/List/61");
        // The Q3 text is still in the box, so searching after choosing menu 61 again gives only
        // 1003.
        Press(U("SearchBtn"));
        EngineHost.RunUntil(() => false, 1);
        Assert.Equal(new[] { "1003" }, Names(P));
    }

    [Fact]
    public void CombinationsAndCornerLinesAreListedSelectedAndDeleted()
    {
        Open();
        Pick("XiLie1/List/ZDYHP");
        // Polling Box also closes the message shown when no combination is saved.
        Wait(() => Box("UguiMessageBox") == "您还未保存组合方案");
        string c1 = GlobeClass.GetZDYHP_Path() + "/c1.png", z1 = GlobeClass.GetZJBDX_Path() + "/z1.png";
        // One 64x32 PNG is written into both the combination folder and the corner-line folder.
        foreach (string f in new[] { c1, z1 }) File.WriteAllBytes(f, new Texture2D(64, 32).EncodeToPNG());
        LoadProduct.LoadProductObject.RefreshZDYHP();
        Shows(P, "c1.png");
        Tc.PavingType = PavingMethod.Irregular;
        Pick(P + "/c1.png");
        // The combination is picked under Irregular paving. Its selection name carries the file's
        // stem c1, and its width is 128, not the file's 64.
        Wait(() => Tc.SelectTextureName == "组合铺贴@c1" && Tc.width == 128);
        // Picking it also marks the combination texture as changed and shows the NotHere notice,
        // which Box closes.
        Assert.True(CombinationClass.CmbObject.IsChangedTexture && Box("UguiNoticeBox") == NotHere);
        Press(U(P + "/c1.png/DeleteBtn"));
        Shows(P);
        Assert.False(File.Exists(c1));
        Tc.PavingType = PavingMethod.ruleMatrix;
        LoadProduct.LoadProductObject.RefreshZJBDX();
        Shows(P, "z1.png");
        Pick(P + "/z1.png");
        // A corner line selected under ruleMatrix has an empty name and keeps the file's 64-pixel
        // width.
        Assert.True(Tc.SelectTextureName == string.Empty && Tc.SelectTexture.width == 64);
        Press(U(P + "/z1.png/DeleteBtn"));
        Shows(P);
        Assert.False(File.Exists(z1));
    }

    [Fact]
    public void LongPressOnAUserProductDeletesIt()
    {
        Open();
        Pick("XiLie1/List/99");
        Shows(P, "9001");
        // The server's user folder is changed by the delete, so finally copies it back from Seed
        // for later tests.
        string server = Path.Combine(AppFixture.ServerData, "app/user/demo001");
        try
        {
            EngineHost.PointerDown(U(P + "/9001"));
            // After half a second of holding, no box is shown yet. The following Wait shows it
            // comes only with a longer hold.
            EngineHost.RunUntil(() => false, 0.5f);
            Assert.Null(EngineHost.Find("UguiMessageBox"));
            Wait(() => EngineHost.Find("UguiMessageBox") != null);
            EngineHost.PointerUp();
            Assert.Equal("您确定要删除该产品9001吗", EngineHost.Find("UguiMessageBox/Message").GetComponent<Text>().text);
            Press(EngineHost.Find("UguiMessageBox/OK"));
            Shows(P);
            // The delete must remove the local image, the entry in GlobeClass.Products and the id
            // from the server's products_content.xml.
            Assert.False(File.Exists(GlobeClass.GetUserProduct_Path() + "/u9001.jpg") || GlobeClass.Products.ContainsKey("9001") || File.ReadAllText(server + "/products_content.xml").Contains("9001"));
        }
        finally { Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Seed/app/user/demo001"), server); }
    }

    [Fact]
    public void DraggingAProductOutPaintsTheSurfaceAndDraggingAlongTheListScrollsIt()
    {
        Open();
        PickProduct("61", "1001");
        GameObject item = U(P + "/1001");
        Texture before = Surface("Floor").mainTexture;
        EngineHost.PointerDown(item);
        // A vertical drag of 40 scrolls the list by 40 and does not start a product drag.
        EngineHost.Drag(new Vector2(0, 40));
        Assert.True(!ProductDrag.IsDrag && U("Products/Viewport/List").GetComponent<RectTransform>().anchoredPosition.y == 40);
        EngineHost.PointerUp();
        EngineHost.PointerDown(item);
        EngineHost.Step();
        Assert.True(IPointerOverUI.Instance.IsPointerOverUIObject());
        // A mostly horizontal drag of -200 from the same item does start a product drag.
        EngineHost.Drag(new Vector2(-200, 10));
        EngineHost.Step();
        Assert.True(ProductDrag.IsDrag);
        // The surface TextureController.Update highlights under the finger (the stand-in's raycast finds nothing).
        typeof(TextureController).GetField("MoveGO", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Tc, F("Mode/Floor"));
        EngineHost.PointerUp();
        Assert.True(!ProductDrag.IsDrag && !IPointerOverUI.Instance.IsPointerOverUIObject());
        Assert.True(before != Surface("Floor").mainTexture && ConventionController.UserConvention.ConventionTexture == Surface("Floor").mainTexture);
    }

    [Fact]
    public void PavingPaintsBySurfaceTagChecksTheSceneAndUndoes()
    {
        Open();
        PickProduct("61", "1001");
        Texture before = Surface("Wall").mainTexture;
        Paint("Wall");
        // Product 1001 is refused on the Wall tag: the notice appears and the wall texture is
        // unchanged.
        Assert.True(Box("UguiNoticeBox") == NotHere && before == Surface("Wall").mainTexture);
        Paint("Floor");
        Assert.Same(ConventionController.UserConvention.ConventionTexture, Surface("Floor").mainTexture);
        // Floor scale becomes 3000/128, that is 23.4375, with 3000 being the Wall_width checked in
        // the first test.
        Assert.Equal(3000f / 128, Surface("Floor").mainTextureScale.x, 3);
        PickProduct("62", "1003");
        Paint("Wall");
        Assert.Same(Tc.SelectTexture, Surface("Wall").mainTexture);
        Assert.True(UIController.UIObject.ChexiaoBtn.interactable);
        // Undo restores the earlier wall texture, and the next button reapplies the one just
        // undone.
        Press(C("WindowsUI/ChexiaoBtn"));
        Assert.Same(before, Surface("Wall").mainTexture);
        Press(C("WindowsUI/HuanyuanBtn"));
        Assert.Same(Tc.SelectTexture, Surface("Wall").mainTexture);
    }

    [Fact]
    public void BacklightSwitchLoadsTheLitImageAndUndoes()
    {
        Open();
        PickProduct("63", "1004");
        Paint("Bjq");
        Texture painted = Surface("Bjq").mainTexture;
        Toggle mode = U("BJQMode").GetComponent<Toggle>();
        Assert.True(painted == Tc.SelectTexture && mode.interactable);
        // Turning the toggle on swaps in the product's TouGuangImage. The pixel at (5, 5) is
        // compared against that image loaded from its path.
        mode.isOn = true;
        Wait(() => Surface("Bjq").mainTexture != painted);
        Assert.Equal(ImageTool.LoadTexture2DByPath(GlobeClass.Products["1004"].TouGuangImage, false).GetPixel(5, 5), ((Texture2D)Surface("Bjq").mainTexture).GetPixel(5, 5));
        Assert.True(U("BJQMode/Mark").activeSelf);
        // A single undo returns the painted texture and also turns the toggle off.
        Press(C("WindowsUI/ChexiaoBtn"));
        Assert.True(painted == Surface("Bjq").mainTexture && !mode.isOn);
    }

    // The camera stand-in delivers the PNG named by UNITY_WEBCAM_IMAGE; the scan starts from its button. Returns the message box shown at the end.
    static string Scan(string text, Func<bool> done = null)
    {
        // The QR code is written to a PNG that the camera delivers. The variable is cleared after
        // each scan so later tests start with no frame.
        Camera(QRTool.CreatQRTextureForString(text, true));
        Press(C("WindowsUI/QRBtn"));
        string shown = null;
        // shown holds the last Box result, and Box closes the message when it reads it. When done
        // finishes the wait instead, Scan returns null.
        bool ok = EngineHost.RunUntil(() => (shown = Box("UguiMessageBox")) != null || (done != null && done()), 30);
        Environment.SetEnvironmentVariable("UNITY_WEBCAM_IMAGE", null);
        // The failure message carries the scanned text and any box text, and the scan state and
        // panel must both be off.
        Assert.True(ok && !ScanQRcode.UserQR.ScanQRState && !C("QRPanel").activeSelf, text + ": " + shown);
        return shown;
    }

    static void Camera(Texture2D frame)
    {
        // A fresh GUID name keeps each frame file distinct from earlier ones.
        string png = Path.Combine(AppFixture.Root, Guid.NewGuid().ToString("N") + ".png");
        File.WriteAllBytes(png, frame.EncodeToPNG());
        Environment.SetEnvironmentVariable("UNITY_WEBCAM_IMAGE", png);
    }

    [Fact]
    public void ScanningAProductCodeSelectsItsTexture()
    {
        Open();
        Assert.Equal(Loaded, Scan(GlobeClass.NetworkUrl + "/qr?id=1002"));
        Assert.True(Tc.SelectTextureId == "1002" && Tc.SelectTextureName == "A8002" && Tc.SelectTexture.width == 128);
    }

    [Fact]
    public void UnknownCodesAskTheServerOtherLinksOpenAndOtherTextIsRefused()
    {
        Open();
        // Deleting the local user product list means 9001 is not known locally, yet scanning its
        // code still selects it.
        File.Delete(GlobeClass.GetUserProduct_Path() + "/products_content.xml");
        Assert.Equal(Loaded, Scan(GlobeClass.NetworkUrl + "/qr?id=9001"));
        Assert.True(Tc.SelectTextureId == "9001" && Tc.SelectTexture.width == 128);
        // The expected text ends with a space.
        Assert.Equal("找不到对应产品 ", Scan(GlobeClass.NetworkUrl + "/qr?id=777"));
        Assert.Equal("无法识别的二维码", Scan("hello"));
        Camera(new Texture2D(64, 64)); // no code: the scan goes on until the panel is closed
        Press(C("WindowsUI/QRBtn"));
        Wait(() => ScanQRcode.UserQR.ScanQRState);
        Press(C("QRPanel/CloseBtn"));
        Environment.SetEnvironmentVariable("UNITY_WEBCAM_IMAGE", null);
        Assert.True(!ScanQRcode.UserQR.ScanQRState && !C("QRPanel").activeSelf);
        // Console output is captured so that the OpenURL log line can end the wait. Scan returns
        // null because no message box is shown.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { Assert.Null(Scan("https://example.com/p?id=1", () => log.ToString().Contains("Application.OpenURL: https://example.com/p?id=1"))); }
        finally { Console.SetOut(console); }
    }

    [Fact]
    public void ClosingTheScanBeforeTheCameraDeliversAFrameStopsTheCamera()
    {
        Open();
        string none = Path.Combine(AppFixture.Root, Guid.NewGuid().ToString("N") + ".png");
        // An empty file stands for a camera that is present but has not yet given a picture.
        File.WriteAllBytes(none, new byte[0]); // the camera is there but has no picture yet
        Environment.SetEnvironmentVariable("UNITY_WEBCAM_IMAGE", none);
        Press(C("WindowsUI/QRBtn"));
        EngineHost.Step();
        // CameraTexture is a private field, read so the test can check the camera stops on close.
        var camera = (WebCamTexture)typeof(ScanQRcode).GetField("CameraTexture", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ScanQRcode.UserQR);
        // The camera plays, but scanning has not begun without a frame.
        Assert.True(camera.isPlaying && !ScanQRcode.UserQR.ScanQRState);
        Press(C("QRPanel/CloseBtn"));
        Environment.SetEnvironmentVariable("UNITY_WEBCAM_IMAGE", null);
        Assert.True(!camera.isPlaying && !C("QRPanel").activeSelf);
    }

    [Fact]
    public void PanoramaCameraTurnsAfterTwoIdleSecondsAndResets()
    {
        Open();
        Transform cam = F("Camera").transform;
        CameraRotation turn = cam.GetComponent<CameraRotation>();
        turn.Reset();
        // Twenty-nine steps of 0.2 make 5.8. After nine steps, 1.8 idle, the angle is still 0; by
        // the end it must lie between 1 and 20 degrees.
        for (int i = 0; i < 29; i++)
        {
            EngineHost.Step(0.2f);
            if (i == 8) Assert.Equal(0f, cam.eulerAngles.y, 3); // 1.8 s idle
        }
        Assert.InRange(cam.eulerAngles.y, 1f, 20f);
        turn.Reset();
        // Reset sets yaw 0, field of view 60 and the idle timer back to 0.
        Assert.True(cam.eulerAngles.y == 0 && cam.GetComponent<Camera>().fieldOfView == 60 && turn.SelfRotaTime == 0);
    }

    [Fact]
    public void CalculatorDropDownSendsTheTileSizeToTheFloorOrWallCalculator()
    {
        Open();
        C("JSQ/W").GetComponent<InputField>().text = "3";
        C("JSQ/H").GetComponent<InputField>().text = "2.5";
        GameObject box = C("JSQ/Box");
        Press(box);
        Assert.True(C("JSQ/Box/List").activeSelf);
        Press(C("JSQ/Box/List/600x600"));
        // With W 3 and H 2.5, picking 600x600 gives 25 and shows the choice on the box label.
        Assert.True(Text("JSQ/Result") == "25" && Text("JSQ/Box/Text") == "600x600");
        Wait(() => !C("JSQ/Box/List").activeSelf);
        // With type set to 2, the same inputs and 300x600 give 50.
        JSQController.UserJSQ.type = 2;
        Press(box);
        Press(C("JSQ/Box/List/300x600"));
        Assert.Equal("50", Text("JSQ/Result"));
    }
}
