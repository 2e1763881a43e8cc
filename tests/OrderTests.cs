using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs of issue 9: orders from a plan, from the 3D design and of one product; customer and product pickers; QR address.
[Collection("app")]
public class OrderTests
{
    const string M = "PeiShi/UICanvas/UIWindow/Manage/", O = M + "MakeOrder/OrderWindows/", L = O + "Product/ProductPanel/Viewport/List/";
    const string PV = "ProductViewerCanvas(Clone)/";

    static void Boot()
    {
        UserDataHelper.ExpirationTime = DateTime.Now.AddDays(1);
        Player.Start("1");
        Assert.True(EngineHost.RunUntil(() => EngineHost.Find("Main") != null, 60));
        GlobeClass.SetProductMenuAndContent();
    }

    static string Plan(string name)
    {
        string dir = GlobeClass.GetUserPlan_Path() + "/" + name;
        Directory.CreateDirectory(dir);
        File.Copy(GlobeClass.GetScene_Path() + "/A01.jpg", dir + "/SceneImage.jpg", true);
        File.WriteAllText(dir + "/paving.xml", "<note><p productnumber=\"A6001\" scenenumber=\"A01\" modetype=\"DM\"/><p productnumber=\"Q3001\" scenenumber=\"A01\" modetype=\"QM\"/></note>");
        UserDataHelper.InsertPlan(name, "A01", "2026-01-01 10:00");
        return dir;
    }

    // The manage page and the plan list; returns the plan's order button.
    static string PlanButton(string name)
    {
        Plan(name);
        Player.Click("Main/MainUI/Manage");
        Wait(() => Shown(M + "PlanBtn"), 5);
        Player.Click(M + "PlanBtn");
        string list = M + "Plans/PlanPanel/Mask/List";
        Func<string> row = () => { foreach (Transform t in EngineHost.Find(list).transform) if (t.name.EndsWith("*" + name)) return t.name; return null; };
        Assert.True(Wait(() => row() != null, 5));
        return list + "/" + row() + "/OrderBtn";
    }

    static void OpenPlanOrder(string name)
    {
        Player.Click(PlanButton(name));
        Assert.True(Wait(() => Shown(O + "Total") && EngineHost.Find("UguiWaitingBox") == null));
    }

    static void Pick(string id)
    {
        Assert.True(Wait(() => Shown(PV + "ProductList/List/" + id)));
        Player.Click(PV + "ProductList/List/" + id);
        Player.Click(PV + "AddBtn");
        Assert.True(Wait(() => Shown(L + id) && EngineHost.Find("UguiWaitingBox") == null));
    }

    static string QR(string path)
    {
        var t = (Texture2D)EngineHost.Find(path + "/QRImage").GetComponent<RawImage>().texture;
        return ZXing.BarcodeReaderColor32Extensions.Decode(new ZXing.BarcodeReader(), t.GetPixels32(), t.width, t.height).Text;
    }

    static bool Shown(string path) { var g = EngineHost.Find(path); return g != null && g.activeInHierarchy; }
    static string T(string path) { var g = EngineHost.Find(path); return g.GetComponent<Text>() != null ? g.GetComponent<Text>().text : g.GetComponent<InputField>().text; }
    static string Msg() { var g = EngineHost.Find("UguiMessageBox/Message"); return g != null && g.activeInHierarchy ? g.GetComponent<Text>().text : null; }
    static void Ok() { Player.Click("UguiMessageBox/OK"); EngineHost.Step(); }
    static bool Wait(Func<bool> c, float s = 10) { return EngineHost.RunUntil(c, s); }

    static string Api(params string[] kv)
    {
        var f = new NameValueCollection();
        for (int i = 0; i < kv.Length; i += 2) f[kv[i]] = kv[i + 1];
        using (var w = new WebClient()) return Encoding.UTF8.GetString(w.UploadValues(GlobeClass.NetworkApi, f));
    }

    // The order number from the success box, then the order in orderlist and its products in orderinfo.
    static string Submitted()
    {
        Assert.True(Wait(() => Msg() != null && Msg().StartsWith("订单提交成功")));
        string number = Msg().Split('：')[1];
        Ok();
        string list = Api("a", "orderlist", "username", UserDataHelper.User_Name, "state", "all", "select", number);
        Assert.Contains(number, list);
        string id = list.Split(new[] { " id=\"" }, 2, StringSplitOptions.None)[1].Split('"')[0];
        return Api("a", "orderinfo", "id", id);
    }

    [Fact]
    public void PlanOrderFormPricesFeesLockDeleteAndAdd()
    {
        EngineHost.Reset();
        Boot();
        OpenPlanOrder("p9form");
        Assert.Equal("120.00", T(L + "A6001/PriceInputField"));
        Assert.Equal("80.00", T(L + "Q3001/PriceInputField"));
        Assert.Equal("灯板价格：300.00", T(O + "Other/Light/Toggle/Label"));
        Assert.Equal("500.00", T(O + "Total/TotalText"));
        Player.TypeText(O + "Other/Installation/InstallationInputField", "100");
        Player.TypeText(O + "Other/Expenses/ExpensesInputField", "012.345");
        Assert.Equal("12.34", T(O + "Other/Expenses/ExpensesInputField"));
        Player.Click(O + "Other/Light/Toggle");
        Assert.Equal("312.34", T(O + "Total/TotalText"));
        Player.Click(O + "Other/Light/Toggle");
        Player.TypeText(O + "JSQ/WidthInputField", "2600");
        Player.TypeText(O + "JSQ/HeightInputField", "4200");
        Assert.Equal((GlobeClass.JSTotal("5200x4200", 200, 2600, 4200) + 412.34f).ToString("0.00"), T(O + "JSQ/Total"));
        Player.Click(O + "Other/Lock");
        Player.TypeText(L + "A6001/PriceInputField", "1");
        Assert.Equal("120.00", T(L + "A6001/PriceInputField"));
        Player.Click(O + "Product/DeleteSwitch");
        Player.Click(L + "Q3001/DeletePanel/DeleteBtn");
        Ok();
        Assert.Equal("532.34", T(O + "Total/TotalText"));
        Player.Click(O + "Product/AddProductBtn");
        Pick("1002");
        Assert.False(EngineHost.Find(O + "Product/DeleteSwitch").GetComponent<Toggle>().isOn);
        Player.TypeText(L + "1002/PriceInputField", "150");
        Assert.Equal("682.34", T(O + "Total/TotalText"));
        Player.Click(O + "BindingBtn");
        Assert.Equal(ManageOrderController.Init.BindingUrl, QR("QRCodeValidationCanvas"));
        Player.Click(O + "CloseBtn");
        Assert.True(Shown(M + "Plans") && !Shown(O));
    }

    [Fact]
    public void PlanOrderNeedsAddressThenIsSubmittedWithItsProducts()
    {
        EngineHost.Reset();
        Boot();
        OpenPlanOrder("p9sub");
        Player.TypeText(O + "Other/Address/AddressEditor/NameInputField", "张三");
        Player.TypeText(O + "Other/Address/AddressEditor/PhoneInputField", "13800000000");
        Player.Click(O + "Other/Address/AddressEditor/SaveBtn");
        Assert.Equal("请输入地址", Msg());
        Ok();
        Player.Click(O + "SumbitBtn");
        Assert.Equal("请确定收货信息", Msg());
        Ok();
        Player.Click(O + "Other/Address/AddressEditor/QRBtn");
        string url = ManageOrderController.Init.AddUrl;
        Assert.Equal(url, QR("QRCodeAddressCanvas"));
        using (var w = new WebClient()) w.UploadValues(url, new NameValueCollection { { "name", "王五" }, { "tel", "139" }, { "address", "上海二号" }, { "rem", "下午送" } });
        Assert.True(Wait(() => Shown(O + "Other/Address/AddressInformation"), 12));
        Assert.Equal("下午送", T(O + "Other/NoteInputField"));
        Player.Click(O + "Product/AddProductBtn");
        Pick("1002");
        Player.Click(O + "SumbitBtn");
        string info = Submitted();
        Assert.Contains("proid=\"A6001\"", info);
        Assert.Contains("proid=\"A8002\"", info);
        Assert.Contains("下午送", info);
    }

    [Fact]
    public void PlanOrderCodeRefusedOrUnreachableClosesTheWaitingBox()
    {
        EngineHost.Reset();
        Boot();
        string api = GlobeClass.NetworkApi, button = PlanButton("p9no");
        try
        {
            UserDataHelper.User_Name = "";
            Player.Click(button);
            Assert.True(Wait(() => Msg() == "用户未登录"));
            Assert.Null(EngineHost.Find("UguiWaitingBox"));
            Ok();
            UserDataHelper.User_Name = "demo001";
            GlobeClass.NetworkApi = "http://127.0.0.1:1/api";
            Player.Click(button);
            Assert.True(Wait(() => Msg() == "服务器连接失败，请重试"));
            Assert.Null(EngineHost.Find("UguiWaitingBox"));
            Assert.False(Shown(O));
        }
        finally { UserDataHelper.User_Name = "demo001"; GlobeClass.NetworkApi = api; }
    }

    [Fact]
    public void DesignOrderIsBuiltFromItsPlanAndSubmitted()
    {
        EngineHost.Reset();
        Boot();
        Player.Click("Main/MainUI/Manage");
        Assert.True(Wait(() => EngineHost.Find(O + "Total") != null));
        var oc = new GameObject("Design").AddComponent<OrderController>();
        oc.OrderWindows = EngineHost.Find(O.TrimEnd('/')).GetComponent<RectTransform>();
        oc.UIWindows = oc.OrderUI = EngineHost.Find(M + "Plans").GetComponent<RectTransform>();
        EngineHost.Step();
        GlobeClass.OpenSceneName = "A01";
        oc.SetOrderInformation("p9d", Plan("p9d"));
        Assert.True(Wait(() => Shown(L + "Q3001") && EngineHost.Find("UguiWaitingBox") == null));
        Assert.Equal("500.00", T(O + "Total/TotalText"));
        oc.ShowAddProduct();
        Pick("1002");
        oc.SetAddress("李四", "137", "广州");
        oc.Sumbit();
        Assert.Contains("proid=\"A8002\"", Submitted());
    }

    [Fact]
    public void OneProductOrderTotalsSizeCheckSubmitAndRefusal()
    {
        EngineHost.Reset();
        Boot();
        GlobeClass.OpenSceneName = "A01";
        const string I = "ItemOrderCanvas(Clone)/OrderWindows/";
        ItemOrderController.Show("1001");
        Assert.True(Wait(() => Shown(I + "Total") && T(I + "Total/TotalText") == "420.00"));
        Player.TypeText(I + "Other/Installation/InstallationInputField", "100");
        Player.TypeText(I + "Other/Expenses/ExpensesInputField", "10");
        Assert.Equal("430.00", T(I + "Total/TotalText"));
        Player.TypeText(I + "JSQ/WidthInputField", "1200");
        Player.TypeText(I + "JSQ/HeightInputField", "600");
        Assert.Equal((GlobeClass.JSTotal("600x600", 120, 1200, 600) + 110).ToString("0.00"), T(I + "JSQ/Total"));
        Assert.True(ItemOrderController.VerifySize("600x600mm") && !ItemOrderController.VerifySize("600"));
        Player.TypeText(I + "Other/Address/AddressEditor/NameInputField", "周七");
        Player.TypeText(I + "Other/Address/AddressEditor/PhoneInputField", "136");
        Player.TypeText(I + "Other/Address/AddressEditor/AddressInputField", "杭州");
        Player.Click(I + "Other/Address/AddressEditor/SaveBtn");
        Player.Click("UguiMessageBox/Cancel");
        Player.Click(I + "SumbitBtn");
        Assert.Contains("proid=\"A6001\"", Submitted());
        Assert.Null(EngineHost.Find(I));
        ItemOrderController.Show("1004");
        Assert.True(Wait(() => Shown(I + "Product/ProductPanel/Viewport/List/BJ001") && EngineHost.Find("UguiWaitingBox") == null));
        Player.TypeText(I + "JSQ/WidthInputField", "2000");
        Player.TypeText(I + "JSQ/HeightInputField", "100");
        Assert.Equal("实际宽度不能大于产品宽度", Msg());
        Ok();
        Player.Click(I + "CloseBtn");
        EngineHost.Step();
        try
        {
            UserDataHelper.User_Name = "";
            ItemOrderController.Show("1001");
            Assert.True(Wait(() => Msg() == "用户未登录"));
            EngineHost.Step();
            Assert.Null(EngineHost.Find(I));
        }
        finally { UserDataHelper.User_Name = "demo001"; }
    }

    [Fact]
    public void CustomerPickerFiltersAndReturnsTheChosenCustomer()
    {
        EngineHost.Reset();
        Boot();
        Api("a", "addcustomer", "username", "demo001", "customername", "赵六", "customerphone", "135", "customeraddress", "深圳");
        string[] got = null;
        CustomerViewer.Show(r => got = r);
        const string C = "CustomerCanvas(Clone)/Windows/";
        Assert.True(Wait(() => EngineHost.Find(C + "CustomerList").GetComponent<CustomerPage>().Items.Count > 0));
        var page = EngineHost.Find(C + "CustomerList").GetComponent<CustomerPage>();
        Player.TypeText(C + "SelectInputField", "赵六");
        Assert.Single(page.Items);
        Player.Click(C + "SumbitBtn");
        Assert.Equal("请选择一个客户", Msg());
        Ok();
        Player.Click(C + "CustomerList/List/" + page.GameObjectItems[0].name);
        Player.Click(C + "SumbitBtn");
        Assert.Equal(new[] { "赵六", "135", "深圳" }, got);
        Assert.True(Wait(() => EngineHost.Find(C) == null, 3));
    }

    [Fact]
    public void ProductPickerMenusPagesSelectionSearchAndCap()
    {
        EngineHost.Reset();
        Boot();
        Player.Click("Main/MainUI/Manage");
        Assert.True(Wait(() => EngineHost.Find("PeiShi") != null));
        var p = GlobeClass.Products["1003"];
        for (int i = 0; i < 8; i++) GlobeClass.Products["t" + i] = new ProductData("t" + i, "T" + i, "public", "", "62", p.MinImage, p.BigImage, "", "", "P1", "1", "1x1", null, null);
        try
        {
            ArrayList got = null;
            ProductViewer.Show(new Hashtable { { "1001", null } }, r => got = r);
            Assert.True(Wait(() => Shown(PV + "ProductList/List/1002")));
            Assert.Null(EngineHost.Find(PV + "ProductList/List/1001"));
            Player.Click(PV + "AddBtn");
            Assert.Equal("请选择要添加的产品", Msg());
            Ok();
            Player.Click(PV + "Menu/62");
            Assert.True(Wait(() => Shown(PV + "ProductList/List/t6")));
            Player.Click(PV + "ProductList/NextBtn");
            Assert.True(Wait(() => Shown(PV + "ProductList/List/t7") && !Shown(PV + "ProductList/List/t6")));
            Player.Click(PV + "ProductList/AllSelectBtn");
            Assert.Equal("已选1款产品", T(PV + "ProductList/SelectCountText"));
            Player.Click(PV + "ProductList/AllCancelBtn");
            Player.TypeText(PV + "SelectInputField", "zzz");
            Assert.True(Wait(() => Msg() == "没有搜索到符合条件的产品！"));
            Ok();
            Player.TypeText(PV + "SelectInputField", "a8");
            Assert.True(Wait(() => Shown(PV + "ProductList/List/1002")));
            Player.Click(PV + "ProductList/List/1002");
            Player.Click(PV + "AddBtn");
            Assert.Equal(new ArrayList { "1002" }, got);
            EngineHost.Step();
            ProductViewer.Show(1, r => got = r);
            Assert.True(Wait(() => Shown(PV + "ProductList/List/1002")));
            Player.Click(PV + "ProductList/List/1001");
            Player.Click(PV + "ProductList/List/1002");
            Assert.Equal("最多可选择1款产品", T("UguiNoticeBox/Text"));
            Assert.Equal("已选1款产品", T(PV + "ProductList/SelectCountText"));
            Player.Click(PV + "CloseBtn");
            EngineHost.Step();
            Assert.Null(EngineHost.Find(PV));
        }
        finally { for (int i = 0; i < 8; i++) GlobeClass.Products.Remove("t" + i); }
    }

    [Fact]
    public void QrAddressResetRetryAndDisplayOnly()
    {
        EngineHost.Reset();
        Boot();
        string url = Api("a", "ordergetcode", "username", "demo001", "uuid", "u").Split('*')[2], got = null;
        using (var w = new WebClient()) w.UploadValues(url, new NameValueCollection { { "name", "吴八" }, { "address", "南京" } });
        QRCodeValidationView.Show(url, r => got = r);
        Assert.True(Wait(() => got != null, 12));
        QRCodeValidationView.Show(url, r => got = r);
        Assert.True(Wait(() => Shown("QRCodeAddressCanvas/ResetBtn")));
        Player.Click("QRCodeAddressCanvas/ResetBtn");
        Assert.True(Wait(() => !Shown("QRCodeAddressCanvas/ResetBtn")));
        using (var w = new WebClient()) Assert.Equal("", w.UploadString(url, "username=demo001"));
        Player.Click("QRCodeAddressCanvas/CloseBtn");
        QRCodeValidationView.Show("http://127.0.0.1:1/addr?id=x", r => got = r);
        Assert.True(Wait(() => Msg() == "服务器失联了，是否重试？", 12));
        QRCodeValidationView.Show(url);
        Assert.Equal(url, QR("QRCodeValidationCanvas"));
    }
}
