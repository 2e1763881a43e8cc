/*
 * Exercises the order forms through Player clicks and direct component calls. It covers the plan
 * order opened from the Manage plan list, the order built from a design by DesignOrder, the
 * one-product order of ItemOrderController, the customer and product pickers, and the QR address
 * view. Each test resets the engine and runs Boot, which starts the app at Main and loads the
 * product menu and content. Plan writes a saved plan with a scene image and a two-product layout,
 * PlanButton finds that plan's order button, and Pick adds a product through the product viewer.
 * Submitted waits for the success message and fetches the stored order from the server API with
 * WebClient.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Player;

// Jobs: orders from a plan, from the 3D design and of one product; customer and product pickers; QR address.
[Collection("app")]
public class OrderTests
{
    const string M = "PeiShi/UICanvas/UIWindow/Manage/", W = M + "MakeOrder/OrderWindows", O = W + "/", L = O + "Product/ProductPanel/Viewport/List/";
    const string X = O + "Other/", A = X + "Address/AddressEditor/", PV = "ProductViewerCanvas(Clone)/", P = PV + "ProductList/List/";
    const string I = "ItemOrderCanvas(Clone)/OrderWindows/";

    static void Boot()
    {
        AppFixture.StartToMain();
        GlobeClass.SetProductMenuAndContent();
    }

    static string Plan(string name)
    {
        string dir = GlobeClass.GetUserPlan_Path() + "/" + name;
        // The plan folder gets A01's scene image and a layout naming A6001 and Q3001, which the
        // forms show at 120.00 and 80.00.
        Directory.CreateDirectory(dir);
        File.Copy(GlobeClass.GetScene_Path() + "/A01.jpg", dir + "/SceneImage.jpg", true);
        File.WriteAllText(dir + "/paving.xml", "<note><p productnumber='A6001' scenenumber='A01' modetype='DM'/><p productnumber='Q3001' scenenumber='A01' modetype='QM'/></note>");
        // Registering the plan puts it into the Manage plan list.
        UserDataHelper.InsertPlan(name, "A01", "2026-01-01 10:00");
        return dir;
    }

    static string PlanButton(string name)
    {
        Plan(name);
        Click("Main/MainUI/Manage");
        Until(() => Shown(M + "PlanBtn"));
        Click(M + "PlanBtn");
        string list = M + "Plans/PlanPanel/Mask/List";
        // Row names end with '*' and the plan name, so rows are matched on that suffix. The list
        // fills after the click, hence the wait.
        Func<string> row = () => { foreach (Transform t in Get(list).transform) if (t.name.EndsWith("*" + name)) return t.name; return null; };
        Until(() => row() != null);
        return list + "/" + row() + "/OrderBtn";
    }

    static void OpenPlanOrder(string name)
    {
        Click(PlanButton(name));
        Until(() => Shown(W) && Idle());
    }

    static void Pick(string id)
    {
        Until(() => Shown(P + id));
        Click(P + id);
        Click(PV + "AddBtn");
        // A pick is complete once its row shows in the order and the waiting box is gone.
        Until(() => Shown(L + id) && Idle());
    }

    static string QR(string view)
    {
        var t = (Texture2D)Get(view + "/QRImage").GetComponent<RawImage>().texture;
        // ZXing reads the code back from the shown texture, so tests can compare the encoded text
        // with the controller's URL. PureBarcode tells the reader the image holds only the code.
        return ZXing.BarcodeReaderColor32Extensions.Decode(new ZXing.BarcodeReader { Options = { PureBarcode = true } }, t.GetPixels32(), t.width, t.height).Text;
    }

    static GameObject Get(string path) { return EngineHost.Find(path); }
    static bool Idle() { return Get("UguiWaitingBox") == null; }
    static bool Shown(string path) { var g = Get(path); return g != null && g.activeInHierarchy; }
    /// <summary>
    /// This reads a Text if the object has one, otherwise an InputField, so price and fee inputs
    /// read the same way as labels.
    /// </summary>
    static string T(string path) { var g = Get(path); return g.GetComponent<Text>() != null ? g.GetComponent<Text>().text : g.GetComponent<InputField>().text; }
    /// <summary>
    /// Returns null when no box is up, so waits can poll it.
    /// </summary>
    static string Msg() { return Shown("UguiMessageBox") ? T("UguiMessageBox/Message") : null; }
    /// <summary>
    /// The extra step makes sure the box is gone before the next check.
    /// </summary>
    static void Ok() { Click("UguiMessageBox/OK"); EngineHost.Step(); }
    static void Until(Func<bool> c, float s = 10) { Assert.True(EngineHost.RunUntil(c, s)); }

    static string Post(string url, params string[] kv)
    {
        var f = new NameValueCollection();
        for (int i = 0; i < kv.Length; i += 2) f[kv[i]] = kv[i + 1];
        // A null url posts to the app's own API. The reply bytes are decoded as UTF-8.
        using (var w = new WebClient()) return Encoding.UTF8.GetString(w.UploadValues(url ?? GlobeClass.NetworkApi, f));
    }

    static string Submitted()
    {
        Until(() => Msg() != null && Msg().StartsWith("订单提交成功"));
        // The order number follows the full-width colon in the success message.
        string number = Msg().Split('：')[1];
        Ok();
        // The list reply is searched for the number, then the first id attribute in it selects the
        // order whose full info is returned.
        string list = Post(null, "a", "orderlist", "username", "demo001", "state", "all", "select", number);
        Assert.Contains(number, list);
        return Post(null, "a", "orderinfo", "id", list.Split(new[] { " id=\"" }, 2, 0)[1].Split('"')[0]);
    }

    [Fact]
    public void PlanOrderFormPricesFeesEstimateLockDelete()
    {
        EngineHost.Reset();
        Boot();
        OpenPlanOrder("p9form");
        // The two products at 120.00 and 80.00 plus the light panel at 300.00 give the total of
        // 500.00.
        Assert.Equal("120.00", T(L + "A6001/PriceInputField"));
        Assert.Equal("80.00", T(L + "Q3001/PriceInputField"));
        Assert.Equal("灯板价格：300.00", T(X + "Light/Toggle/Label"));
        Assert.Equal("500.00", T(O + "Total/TotalText"));
        TypeText(X + "Installation/InstallationInputField", "100");
        TypeText(X + "Expenses/ExpensesInputField", "012.345");
        // The input is cut to two decimals, so 012.345 becomes 12.34.
        Assert.Equal("12.34", T(X + "Expenses/ExpensesInputField"));
        Click(X + "Light/Toggle");
        // With the light off, the total is 500 + 100 + 12.34 - 300 = 312.34.
        Assert.Equal("312.34", T(O + "Total/TotalText"));
        Click(X + "Light/Toggle");
        TypeText(O + "JSQ/WidthInputField", "2600");
        TypeText(O + "JSQ/HeightInputField", "4200");
        // With the light back on, the estimate is JSTotal for the entered size plus 412.34, which
        // is 100 + 12.34 + 300.
        Assert.Equal((GlobeClass.JSTotal("5200x4200", 200, 2600, 4200) + 412.34f).ToString("0.00"), T(O + "JSQ/Total"));
        Click(X + "Lock");
        // Lock blocks price edits, so the typed 1 is ignored.
        TypeText(L + "A6001/PriceInputField", "1");
        Assert.Equal("120.00", T(L + "A6001/PriceInputField"));
        Click(O + "Product/DeleteSwitch");
        Click(L + "Q3001/DeletePanel/DeleteBtn");
        Ok();
        // Deleting Q3001 removes its 80.00 from 612.34, leaving 532.34.
        Assert.Equal("532.34", T(O + "Total/TotalText"));
        Click(O + "BindingBtn");
        Assert.Equal(ManageOrderController.Init.BindingUrl, QR("QRCodeValidationCanvas"));
        Click(O + "CloseBtn");
        // Closing the form returns to the plan list.
        Assert.True(Shown(M + "Plans") && !Shown(W));
    }

    [Fact]
    public void PlanOrderNeedsAddressTakesPickedProductAndIsSubmitted()
    {
        EngineHost.Reset();
        Boot();
        OpenPlanOrder("p9sub");
        TypeText(A + "NameInputField", "张三");
        TypeText(A + "PhoneInputField", "138");
        Click(A + "SaveBtn");
        // Saving without an address is refused, and submitting without saved delivery details is
        // refused too.
        Assert.Equal("请输入地址", Msg());
        Ok();
        Click(O + "SumbitBtn");
        Assert.Equal("请确定收货信息", Msg());
        Ok();
        Click(A + "QRBtn");
        string url = ManageOrderController.Init.AddUrl;
        Assert.Equal(url, QR("QRCodeAddressCanvas"));
        // Posting to the address URL fills the form, and the form picks it up within 12. The rem
        // field becomes the order note.
        Post(url, "name", "王五", "tel", "139", "address", "上海", "rem", "下午送");
        Until(() => Shown(X + "Address/AddressInformation"), 12);
        Assert.Equal("下午送", T(X + "NoteInputField"));
        Click(O + "Product/AddProductBtn");
        Pick("1002");
        Assert.False(Get(O + "Product/DeleteSwitch").GetComponent<Toggle>().isOn);
        TypeText(L + "1002/PriceInputField", "150");
        // The picked product at 150 on top of 500 gives 650.00.
        Assert.Equal("650.00", T(O + "Total/TotalText"));
        Click(O + "SumbitBtn");
        string info = Submitted();
        Assert.Contains("proid=\"A6001\"", info);
        // Product 1002 is stored under its number A8002.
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
            // An empty user name makes the code request fail with a message and a closed waiting
            // box. An unreachable API does the same and the form stays closed. finally restores
            // both values.
            UserDataHelper.User_Name = "";
            Click(button);
            Until(() => Msg() == "用户未登录" && Idle());
            Ok();
            UserDataHelper.User_Name = "demo001";
            GlobeClass.NetworkApi = "http://127.0.0.1:1/api";
            Click(button);
            Until(() => Msg() == "服务器连接失败，请重试" && Idle() && !Shown(W));
        }
        finally { UserDataHelper.User_Name = "demo001"; GlobeClass.NetworkApi = api; }
    }

    [Fact]
    public void DesignOrderIsBuiltFromItsPlanAndSubmitted()
    {
        EngineHost.Reset();
        Boot();
        Click("Main/MainUI/Manage");
        Until(() => Get(W) != null);
        var oc = DesignOrder("p9d", null);
        Until(() => Shown(L + "Q3001"));
        oc.ShowAddProduct();
        Pick("1002");
        // SetAddress and Sumbit are called directly, which skips the address editor and the submit
        // button.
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
        ItemOrderController.Show("1001");
        Until(() => Shown(I + "Total") && T(I + "Total/TotalText") == "420.00");
        TypeText(I + "Other/Installation/InstallationInputField", "100");
        TypeText(I + "Other/Expenses/ExpensesInputField", "10");
        Assert.Equal("430.00", T(I + "Total/TotalText"));
        TypeText(I + "JSQ/WidthInputField", "1200");
        TypeText(I + "JSQ/HeightInputField", "600");
        // The estimate is JSTotal for the entered size plus the 110 of fees typed above.
        Assert.Equal((GlobeClass.JSTotal("600x600", 120, 1200, 600) + 110).ToString("0.00"), T(I + "JSQ/Total"));
        // VerifySize accepts a WxH size with a unit and rejects a bare number.
        Assert.True(ItemOrderController.VerifySize("600x600mm") && !ItemOrderController.VerifySize("600"));
        foreach (var f in new[] { "Name", "Phone", "Address" }) TypeText(I + "Other/Address/AddressEditor/" + f + "InputField", "周七");
        Click(I + "Other/Address/AddressEditor/SaveBtn");
        Click("UguiMessageBox/Cancel");
        Click(I + "SumbitBtn");
        Assert.Contains("proid=\"A6001\"", Submitted());
        // A successful submit destroys the one-product canvas.
        Assert.Null(Get(I));
        ItemOrderController.Show("1004");
        Until(() => Shown(I + "Product/ProductPanel/Viewport/List/BJ001") && Idle());
        TypeText(I + "JSQ/WidthInputField", "2000");
        TypeText(I + "JSQ/HeightInputField", "100");
        // A width larger than the product's width is refused as soon as it is typed.
        Assert.Equal("实际宽度不能大于产品宽度", Msg());
        Ok();
        Click(I + "CloseBtn");
        EngineHost.Step();
        try
        {
            UserDataHelper.User_Name = "";
            ItemOrderController.Show("1001");
            // With no user signed in, the window is not even created.
            Until(() => Msg() == "用户未登录" && Get(I) == null);
        }
        finally { UserDataHelper.User_Name = "demo001"; }
    }

    [Fact]
    public void CustomerPickerFiltersAndReturnsTheChosenCustomer()
    {
        EngineHost.Reset();
        Boot();
        // A customer is added on the server first, so the list cannot be empty.
        Post(null, "a", "addcustomer", "username", "demo001", "customername", "赵六", "customerphone", "135", "customeraddress", "深圳");
        string[] got = null;
        CustomerViewer.Show(r => got = r);
        const string C = "CustomerCanvas(Clone)/Windows/";
        Until(() => Get(C + "CustomerList").GetComponent<CustomerPage>().Items.Count > 0);
        var page = Get(C + "CustomerList").GetComponent<CustomerPage>();
        TypeText(C + "SelectInputField", "赵六");
        Assert.Single(page.Items);
        Click(C + "SumbitBtn");
        // Submit refuses until a customer row is selected.
        Assert.Equal("请选择一个客户", Msg());
        Ok();
        Click(C + "CustomerList/List/" + page.GameObjectItems[0].name);
        Click(C + "SumbitBtn");
        // The callback receives the chosen customer's name, phone and address, in that order.
        Assert.Equal(new[] { "赵六", "135", "深圳" }, got);
        Until(() => Get(C) == null, 3);
    }

    [Fact]
    public void ProductPickerMenusPagesSelectionSearchAndCap()
    {
        EngineHost.Reset();
        Boot();
        Click("Main/MainUI/Manage");
        Until(() => Get("PeiShi") != null);
        var p = GlobeClass.Products["1003"];
        // Eight added products in menu 62 overflow one page, so t7 lands on the next page. finally
        // removes them again.
        for (int i = 0; i < 8; i++) GlobeClass.Products["t" + i] = new ProductData("t" + i, "T" + i, "public", "", "62", p.MinImage, "", "", "", "P1", "1", "1x1", null, null);
        try
        {
            ArrayList got = null;
            // Products already in the passed table are left out, so 1001 gets no row.
            ProductViewer.Show(new Hashtable { { "1001", null } }, r => got = r);
            Until(() => Shown(P + "1002"));
            Assert.Null(Get(P + "1001"));
            Click(PV + "AddBtn");
            Assert.Equal("请选择要添加的产品", Msg());
            Ok();
            Click(PV + "Menu/62");
            Until(() => Shown(P + "t6"));
            Click(PV + "ProductList/NextBtn");
            Until(() => Shown(P + "t7") && !Shown(P + "t6"));
            Click(PV + "ProductList/AllSelectBtn");
            // Select-all covers only the shown page, which here holds t7 alone.
            Assert.Equal("已选1款产品", T(PV + "ProductList/SelectCountText"));
            Click(PV + "ProductList/AllCancelBtn");
            TypeText(PV + "SelectInputField", "zzz");
            Until(() => Msg() == "没有搜索到符合条件的产品！");
            Ok();
            TypeText(PV + "SelectInputField", "a8");
            Until(() => Shown(P + "1002"));
            Click(P + "1002");
            Click(PV + "AddBtn");
            Assert.Equal(new ArrayList { "1002" }, got);
            EngineHost.Step();
            // Show with a number caps the selection: 1 allows one pick, so the second pick shows a
            // notice and the count stays at one.
            ProductViewer.Show(1, r => got = r);
            Until(() => Shown(P + "1002"));
            Click(P + "1001");
            Click(P + "1002");
            Assert.Equal("最多可选择1款产品", T("UguiNoticeBox/Text"));
            Assert.Equal("已选1款产品", T(PV + "ProductList/SelectCountText"));
            Click(PV + "CloseBtn");
            EngineHost.Step();
            Assert.Null(Get(PV));
        }
        finally { for (int i = 0; i < 8; i++) GlobeClass.Products.Remove("t" + i); }
    }

    [Fact]
    public void QrAddressResetRetryAndDisplayOnly()
    {
        EngineHost.Reset();
        Boot();
        // ordergetcode replies with fields separated by *, and the third field is the address URL.
        string url = Post(null, "a", "ordergetcode", "username", "demo001", "uuid", "u").Split('*')[2], got = null;
        // The address is filled in before Show, so the view's poll hands it to the callback.
        Post(url, "name", "吴八", "address", "南京");
        QRCodeValidationView.Show(url, r => got = r);
        Until(() => got != null, 12);
        // Shown again for a URL that already has an address, the view offers Reset, after which
        // the server returns an empty reply for it.
        QRCodeValidationView.Show(url, r => got = r);
        Until(() => Shown("QRCodeAddressCanvas/ResetBtn"));
        Click("QRCodeAddressCanvas/ResetBtn");
        Until(() => !Shown("QRCodeAddressCanvas/ResetBtn"));
        Assert.Equal("", Post(url, "username", "demo001"));
        Click("QRCodeAddressCanvas/CloseBtn");
        // An unreachable address ends in a retry question.
        QRCodeValidationView.Show("http://127.0.0.1:1/addr?id=x", r => got = r);
        Until(() => Msg() == "服务器失联了，是否重试？", 12);
        // Show without a callback only displays the code.
        QRCodeValidationView.Show(url);
        Assert.Equal(url, QR("QRCodeValidationCanvas"));
    }

    /// <summary>
    /// Builds an OrderController on a new object, points it at the Manage order window and the plan
    /// list, and steps once so it starts. It then writes a plan and opens its order. A non-null
    /// paving replaces the layout, and the wait for 500.00 means products and light have loaded.
    /// </summary>
    static OrderController DesignOrder(string name, string paving)
    {
        var oc = new GameObject("Design").AddComponent<OrderController>();
        oc.OrderWindows = Get(W).GetComponent<RectTransform>();
        oc.UIWindows = oc.OrderUI = Get(M + "Plans").GetComponent<RectTransform>();
        EngineHost.Step();
        GlobeClass.OpenSceneName = "A01";
        string dir = Plan(name);
        if (paving != null) File.WriteAllText(dir + "/paving.xml", paving);
        oc.SetOrderInformation(name, dir);
        Until(() => Shown(W) && Idle() && T(O + "Total/TotalText") == "500.00");
        return oc;
    }

    [Fact]
    public void OneProductEstimateLeavesOutTheLightPanelSwitchedOff()
    {
        EngineHost.Reset();
        Boot();
        GlobeClass.OpenSceneName = "A01";
        ItemOrderController.Show("1004");
        // 1004 loads at 1280.00 with the light on. Switching the light off leaves 980.00, and the
        // estimate also shows 980.00, without the light.
        Until(() => Shown(I + "Total") && Idle() && T(I + "Total/TotalText") == "1280.00");
        Click(I + "Other/Light/Toggle");
        Assert.Equal("980.00", T(I + "Total/TotalText"));
        TypeText(I + "JSQ/WidthInputField", "1000");
        TypeText(I + "JSQ/HeightInputField", "2000");
        Assert.Equal("980.00", T(I + "JSQ/Total"));
    }

    [Fact]
    public void PlanOrderProductAddedFromTheViewerShowsItsDetails()
    {
        EngineHost.Reset();
        Boot();
        OpenPlanOrder("p22show");
        Click(O + "Product/AddProductBtn");
        Pick("1002");
        Click(L + "1002/ProductImage");
        // The caption shows the product's number A8002 and its size.
        Assert.Equal("产品编号：A8002        产品尺寸：800x800", T("uguiShowProduct/Caption"));
    }

    [Fact]
    public void OrdersOfAnOfflineSignInAreNotSubmitted()
    {
        EngineHost.Reset();
        Boot();
        Click("Main/MainUI/Manage");
        Until(() => Get(W) != null);
        var oc = DesignOrder("p22off", null);
        oc.SetAddress("李四", "137", "广州");
        try
        {
            // Loginway 0 marks an offline sign-in, and both order kinds then refuse to submit.
            // finally sets it back to 1.
            UserDataHelper.Loginway = "0";
            oc.Sumbit();
            Assert.Equal("离线登录状态不可以提交订单，请重新联网登录\n（离线登录后再联网仍视为离线登录）", Msg());
            Ok();
            ItemOrderController.Show("1001");
            Until(() => Shown(I + "Total") && Idle() && T(I + "Total/TotalText") == "420.00");
            Get("ItemOrderCanvas(Clone)").GetComponent<ItemOrderController>().SetAddress("周七", "136", "杭州");
            Click(I + "SumbitBtn");
            Assert.Equal("离线登录状态不可以提交订单，请重新联网登录\n（离线登录后再联网仍视为离线登录）", Msg());
        }
        finally { UserDataHelper.Loginway = "1"; }
    }

    [Fact]
    public void PlanWithAProductTwiceOpensTheProductViewer()
    {
        EngineHost.Reset();
        Boot();
        const string twice = "<note><p productnumber='A6001' scenenumber='A01' modetype='DM'/><p productnumber='A6001' scenenumber='A01' modetype='QM'/></note>";
        string button = PlanButton("p22twice");
        // The layout is rewritten after the button is found but before the click, so the order
        // opens with the same product twice.
        File.WriteAllText(GlobeClass.GetUserPlan_Path() + "/p22twice/paving.xml", twice);
        Click(button);
        Until(() => Shown(W) && Idle() && T(O + "Total/TotalText") == "500.00");
        Click(O + "Product/AddProductBtn");
        Until(() => Shown(P + "1002"));
        Click(PV + "CloseBtn");
        Click(O + "CloseBtn");
        EngineHost.Step();
        // The design path with the duplicated layout must also open the viewer.
        DesignOrder("p22twice2", twice).ShowAddProduct();
        Until(() => Shown(P + "1002"));
    }
}
