/*
 * End-to-end tests for the user profile, the phone-number change and the VR records, driven
 * through Player clicks and typing with EngineHost frames in between. xUnit builds a new instance
 * for each test and disposes it afterwards. Since the constructor also calls Dispose, the
 * UserDataHelper statics and GlobeClass.App_Type hold the same values at the start and end of
 * every test. Codes issued by the server are read back from XML under the server's state folder,
 * so a test can type exactly what was sent. VR records are written to disk by MakeRecords before
 * the VR page opens, and the tests check both the page and the files it changes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs: the user profile and phone, the VR records and the VR goggles mode.
[Collection("app")]
public class ProfileVRTests : IDisposable
{
    /// <summary>
    /// Prefixes for the object paths of the profile page, its phone form and the VR list.
    /// </summary>
    const string Info = "PeiShi/UICanvas/UIWindow/User/Information/";
    const string Phone = Info + "ModifyPhoneNumber/";
    const string VR = "PeiShi/UICanvas/UIWindow/VR/List/";

    // Start as a user does: sign in, Main, the management menu, then the given menu page.
    static void OpenPage(string page)
    {
        AppFixture.StartToMain();
        Player.Click("Main/MainUI/Manage");
        // The menu entry must be active in the hierarchy before it can be clicked.
        Assert.True(EngineHost.RunUntil(() => Shown("PeiShi/UICanvas/MenuList/" + page)));
        Player.Click("PeiShi/UICanvas/MenuList/" + page);
        // The predicate never holds, so this just runs frames for the full 0.1 seconds while the
        // page opens.
        EngineHost.RunUntil(() => false, 0.1f);
    }

    public ProfileVRTests() { Dispose(); }

    // The statics a test changes start and end as the signed-in default account.
    public void Dispose()
    {
        UserDataHelper.User_Name = "demo001";
        // Distribution is cleared here, so only a test that sets it sees a QR texture.
        UserDataHelper.Sex = UserDataHelper.PeopleName = UserDataHelper.PhoneNumber = UserDataHelper.Distribution = string.Empty;
        // The platform defaults to Windows. The VR goggles test switches it to Android for its own
        // run.
        GlobeClass.App_Type = FileDownloaded.AppPlatform.Windows;
    }

    /// <summary>
    /// Uses activeInHierarchy, so an object under an inactive parent counts as hidden, and a
    /// missing one is hidden too.
    /// </summary>
    static bool Shown(string path) { GameObject go = EngineHost.Find(path); return go != null && go.activeInHierarchy; }

    static string Text(string path) { return EngineHost.Find(path).GetComponent<Text>().text; }

    // Waits for the message box, checks its message and answers it.
    static void Answer(string message, string button = "OK")
    {
        Assert.True(EngineHost.RunUntil(() => Shown("UguiMessageBox")));
        Assert.Equal(message, Text("UguiMessageBox/Message"));
        Player.Click("UguiMessageBox/" + button);
        // The frame after the click lets the box close before the test goes on.
        EngineHost.Step();
    }

    // The codes the server keeps (what the user reads off the picture and the phone).
    static XmlNodeList Codes(string file)
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(Path.Combine(AppFixture.ServerData, "state", file));
        // The XPath "//code" selects every code element at any depth.
        return doc.SelectNodes("//code");
    }

    /// <summary>
    /// Takes the last code element in document order, which the tests treat as the most recently
    /// issued one.
    /// </summary>
    static string State(string file, string attribute) { XmlNodeList c = Codes(file); return c[c.Count - 1].Attributes[attribute].Value; }

    [Fact]
    public void Profile_ShowsTheAccountAndChangesNicknameAndSex()
    {
        // With Distribution set before the page opens, the QR image gets a texture. The next test
        // leaves it empty and expects the QR object to be inactive.
        UserDataHelper.Distribution = "http://127.0.0.1/d?u=demo001";
        OpenPage("User");
        Assert.Equal("demo001", Text(Info + "ShowInformation/UsreName/UserNmaeText"));
        Assert.NotNull(EngineHost.Find("PeiShi/UICanvas/UIWindow/User/QRImage").GetComponent<RawImage>().texture);
        Player.Click(Info + "ShowInformation/ModifyInformationBtn");
        Player.TypeText(Info + "ModifyInformation/PeopleName/InputField", "小王");
        Player.Click(Info + "ModifyInformation/Sex/0");
        Player.Click(Info + "ModifyInformation/SumbitBtn");
        Answer("信息修改成功");
        Assert.Equal("女", Text(Info + "ShowInformation/Sex/SexText"));
        Assert.Equal("小王", Text(Info + "ShowInformation/PeopleName/PeopleNameText"));
        // After choosing toggle 0, the header icon switches to IconList[1]. The refused change in
        // the next test leaves IconList[0].
        Assert.Same(MainMenuController.Init.IconList[1], MainMenuController.Init.IconImage.sprite);
        // The new nickname must also reach the server's users.xml.
        Assert.Contains("nickname=\"小王\"", File.ReadAllText(Path.Combine(AppFixture.ServerData, "state", "users.xml")));
    }

    [Fact]
    public void Profile_FormStartsFromTheSexAndARefusedChangeKeepsTheData()
    {
        UserDataHelper.Sex = "男";
        OpenPage("User");
        Assert.False(EngineHost.Find("PeiShi/UICanvas/UIWindow/User/QRImage").activeSelf);
        Player.Click(Info + "ShowInformation/ModifyInformationBtn");
        // The form opens with toggle 1 on, matching the Sex preset before the page opened.
        Assert.True(EngineHost.Find(Info + "ModifyInformation/Sex/1").GetComponent<Toggle>().isOn);
        Player.Click(Info + "ModifyInformation/CloseBtn");
        Assert.True(Shown(Info + "ShowInformation"));
        Player.Click(Info + "ShowInformation/ModifyInformationBtn");
        UserDataHelper.User_Name = string.Empty; // the server refuses a change without an account
        Player.Click(Info + "ModifyInformation/Sex/2");
        Player.Click(Info + "ModifyInformation/SumbitBtn");
        Answer("信息修改失败，请重试");
        UserDataHelper.User_Name = "demo001";
        // The refused change leaves the stored sex untouched.
        Assert.Equal("男", UserDataHelper.Sex);
        Assert.Same(MainMenuController.Init.IconList[0], MainMenuController.Init.IconImage.sprite);
    }

    [Fact]
    public void PhoneChange_WithThePictureCodeAndTheSmsCode()
    {
        OpenPage("User");
        Player.Click(Info + "ShowInformation/ModifyPhoneNumberBtn");
        Player.Click(Phone + "CoutryCode/Button");
        Player.Click("CoutryCodeCanvas/Mask/GridList/HK");
        EngineHost.Step();
        // Picking the HK entry writes a name and dialling code into the button label and closes
        // the picker.
        Assert.Equal("中国香港 852", Text(Phone + "CoutryCode/Button/Text"));
        Assert.False(Shown("CoutryCodeCanvas"));
        Player.TypeText(Phone + "PhoneNumber/InputField", "13800001111");
        Player.Click(Phone + "GetCodeBtn");
        // Waits for the picture-code view and for its image texture to load before typing.
        Assert.True(EngineHost.RunUntil(() => Shown("ImageCodeView") && EngineHost.Find("ImageCodeView/Image").GetComponent<RawImage>().texture != null));
        Player.TypeText("ImageCodeView/Code", State("imagecodes.xml", "code"));
        Player.Click("ImageCodeView/OK");
        Assert.True(EngineHost.RunUntil(() => !Shown("ImageCodeView")));
        // After a successful send, the get-code button is disabled and shows a countdown.
        Assert.False(EngineHost.Find(Phone + "GetCodeBtn").GetComponent<Button>().interactable);
        Assert.EndsWith("秒后可以重新获取", Text(Phone + "GetCodeBtn/Text"));
        // The server recorded the dialling code picked earlier, under the attribute name
        // coutrycode.
        Assert.Equal("852", State("codes.xml", "coutrycode"));
        Player.TypeText(Phone + "Verification/InputField", State("codes.xml", "code"));
        Player.Click(Phone + "SumbitBtn");
        Answer("手机号码修改成功");
        Assert.Equal("13800001111", Text(Info + "ShowInformation/PhoneNumber/PhoneNumberText"));
        // The phone input is cleared after success.
        Assert.Equal(string.Empty, EngineHost.Find(Phone + "PhoneNumber/InputField").GetComponent<InputField>().text);
    }

    [Fact]
    public void PhoneChange_ChecksBeforeSendingAndWrongCodes()
    {
        OpenPage("User");
        Player.Click(Info + "ShowInformation/ModifyPhoneNumberBtn");
        Player.Click(Phone + "GetCodeBtn");
        // Checks are triggered in turn: a send with no number, then a submit with no number, with
        // no code, and with a code but no send yet. Each gives its own message.
        Answer("请填写手机号码");
        Player.Click(Phone + "SumbitBtn");
        Answer("请输入手机号");
        Player.TypeText(Phone + "PhoneNumber/InputField", "13900002222");
        Player.Click(Phone + "SumbitBtn");
        Answer("请输入验证码");
        Player.TypeText(Phone + "Verification/InputField", "123456");
        Player.Click(Phone + "SumbitBtn");
        Answer("请先获取验证码");
        Player.Click(Phone + "GetCodeBtn");
        Assert.True(EngineHost.RunUntil(() => EngineHost.Find("ImageCodeView/Image").GetComponent<RawImage>().texture != null));
        Player.TypeText("ImageCodeView/Code", "x");
        // The count is taken before the wrong answer, so the wait below can spot the new picture
        // the server issues.
        int pictures = Codes("imagecodes.xml").Count;
        Player.Click("ImageCodeView/OK");
        Answer("图形验证码错误");
        // A wrong picture code keeps the picture view open for another try.
        Assert.True(Shown("ImageCodeView"));
        Assert.True(EngineHost.RunUntil(() => Codes("imagecodes.xml").Count > pictures));
        Player.TypeText("ImageCodeView/Code", State("imagecodes.xml", "code"));
        Player.Click("ImageCodeView/OK");
        Assert.True(EngineHost.RunUntil(() => !Shown("ImageCodeView")));
        Player.TypeText(Phone + "Verification/InputField", "x");
        Player.Click(Phone + "SumbitBtn");
        Answer("手机号修改失败");
        // A wrong SMS code leaves the stored phone number empty.
        Assert.Equal(string.Empty, UserDataHelper.PhoneNumber);
        // Writes the label text directly instead of going through the country picker, so only the
        // country check fails.
        EngineHost.Find(Phone + "CoutryCode/Button/Text").GetComponent<Text>().text = "请选择 ";
        Player.Click(Phone + "SumbitBtn");
        Answer("请选择国家码");
    }

    // VR records as the app would have saved them (the code never writes them): ids 1..count, scene A01.
    static string MakeRecords(int count)
    {
        string dir = GlobeClass.GetUser_VRPath();
        // Every existing record folder is deleted recursively, while VRList.xml at the root is
        // simply overwritten below.
        foreach (string d in Directory.GetDirectories(dir)) Directory.Delete(d, true);
        string list = "<note>";
        for (int i = 1; i <= count; i++)
        {
            Directory.CreateDirectory(dir + "/" + i);
            foreach (string f in new[] { "Image", "ShareLogo", "Up", "Down", "Left", "Right", "Front", "Back" })
                using (Bitmap b = new Bitmap(8 + i, 8)) b.Save(dir + "/" + i + "/" + f + ".jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
            File.WriteAllText(dir + "/" + i + "/paving.xml", "<note/>");
            list += "<VR id=\"" + i + "\" title=\"A01\" time=\"2026-01-0" + i + "\" url=\"\"/>";
        }
        File.WriteAllText(dir + "/VRList.xml", list + "</note>");
        return dir;
    }

    [Fact]
    public void VRRecords_NewestFirstInPagesAndSharedOnceUploaded()
    {
        string dir = MakeRecords(5);
        OpenPage("VR");
        // Record 5, the newest, heads the first page, with its title in four lines.
        Assert.Equal("编号：A01\n风格：现代\n空间：客厅\n创建时间：2026-01-05", Text(VR + "5/Title"));
        Assert.Equal(13, EngineHost.Find(VR + "5/VRImage").GetComponent<UnityEngine.UI.Image>().sprite.texture.width);
        // The first page stops before record 1, which shows only after the next-page button.
        Assert.True(Shown(VR + "2") && !Shown(VR + "1"));
        Player.Click("PeiShi/UICanvas/UIWindow/VR/NextBtn");
        Assert.True(EngineHost.RunUntil(() => Shown(VR + "1")));
        Player.Click(VR + "1/ShareBtn");
        Assert.True(EngineHost.RunUntil(() => Shown("ShareController")));
        string url = Text("ShareController/Message");
        Assert.Contains("/vr?id=", url);
        // Sharing stores the returned URL in the record's url attribute in VRList.xml.
        Assert.Contains("url=\"" + url + "\"", File.ReadAllText(dir + "/VRList.xml"));
        Player.Click("ShareController/Close");
        string uploaded = Path.Combine(AppFixture.ServerData, "state", "vr");
        int uploads = Directory.GetDirectories(uploaded).Length;
        Player.Click(VR + "1/ShareBtn");
        Assert.True(EngineHost.RunUntil(() => Shown("ShareController")));
        Assert.Equal(url, Text("ShareController/Message"));
        // A second share reuses the stored URL and adds no new upload folder on the server.
        Assert.Equal(uploads, Directory.GetDirectories(uploaded).Length);
    }

    [Fact]
    public void VRRecords_ViewAndCloseThenDeleteAfterAsking()
    {
        string dir = MakeRecords(2);
        OpenPage("VR");
        Player.Click(VR + "1/ShowBtn");
        EngineHost.Step();
        // A width of 9 identifies record 1's Front image on the skybox.
        Assert.Equal(9, ((Texture2D)EngineHost.Find("SkyBox/Front").GetComponent<MeshRenderer>().material.mainTexture).width);
        // While viewing, the main UI is hidden, and under the Windows platform the goggles button
        // is hidden too.
        Assert.False(Shown("PeiShi/UICanvas") || Shown("PeiShi/UICamera") || Shown("FloatingController") || Shown("Panoramic/Canvas/VRButton"));
        Player.Click("Panoramic/Canvas/CloseBtn");
        EngineHost.Step();
        Assert.True(Shown("PeiShi/UICanvas") && Shown("PeiShi/UICamera") && Shown("FloatingController"));
        // Closing destroys both SkyBox and Panoramic rather than hiding them.
        Assert.True(EngineHost.Find("SkyBox") == null && EngineHost.Find("Panoramic") == null);
        Player.Click(VR + "2/DeleteBtn");
        Answer("您确定要删除该VR记录吗", "Cancel");
        // Cancel leaves the folder in place. OK below removes the folder, its list entry and its
        // row on the page.
        Assert.True(Directory.Exists(dir + "/2"));
        Player.Click(VR + "2/DeleteBtn");
        Answer("您确定要删除该VR记录吗");
        Assert.False(Directory.Exists(dir + "/2"));
        Assert.DoesNotContain("id=\"2\"", File.ReadAllText(dir + "/VRList.xml"));
        Assert.True(Shown(VR + "1") && !Shown(VR + "2"));
    }

    [Fact]
    public void VRGoggles_ShowOnAPhoneCloseButtonAfterATap()
    {
        MakeRecords(1);
        OpenPage("VR");
        // The platform is switched after the page opens but before ShowBtn, so the goggles button
        // is shown.
        GlobeClass.App_Type = FileDownloaded.AppPlatform.Android;
        Player.Click(VR + "1/ShowBtn");
        EngineHost.Step();
        Player.Click("Panoramic/Canvas/VRButton");
        EngineHost.Step();
        Assert.True(Shown("VRCanvas(Clone)") && Shown("VRCamera(Clone)"));
        Assert.False(Shown("Panoramic/Camera") || Shown("Panoramic/Canvas"));
        // The close button stays hidden until a tap, then hides itself again within five seconds.
        Assert.False(Shown("VRCanvas(Clone)/UIWindow/CloseVRBtn"));
        EngineHost.Tap();
        EngineHost.Step();
        Assert.True(Shown("VRCanvas(Clone)/UIWindow/CloseVRBtn"));
        Assert.True(EngineHost.RunUntil(() => !Shown("VRCanvas(Clone)/UIWindow/CloseVRBtn"), 5));
        // A second tap brings the button back so it can be clicked.
        EngineHost.Tap();
        EngineHost.Step();
        Player.Click("VRCanvas(Clone)/UIWindow/CloseVRBtn");
        EngineHost.Step();
        Assert.True(Shown("Panoramic/Camera") && Shown("Panoramic/Canvas"));
        // Leaving goggles mode destroys both clones and reactivates the panorama camera and
        // canvas.
        Assert.True(EngineHost.Find("VRCanvas(Clone)") == null && EngineHost.Find("VRCamera(Clone)") == null);
    }
}
