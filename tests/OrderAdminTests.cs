/*
 * Checks the Manage window's order admin page against orders created directly on the server. It
 * covers list paging, state filters, search, the errors for a bad reply or no server, order detail
 * with products and images, delete with confirmation, and the layout viewer. OpenManage signs in
 * as demo001 to reach Main, then switches User_Name to a fresh name, so the orders AddOrder posts
 * belong to a user no other test uses. SetState edits the server's orders.xml to move an order to
 * another state. Dispose puts back the user name and API address that the tests change.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs: order admin list and filter, order detail, delete, layout viewer. Orders are
// made with a=orderadd for a user of each test's own, so other tests' orders stay out of the list.
[Collection("app")]
public class OrderAdminTests : IDisposable
{
    /// <summary>
    /// All paths share the Orders page root; Win is the list view and Info is the detail panel.
    /// </summary>
    const string Page = "PeiShi/UICanvas/UIWindow/Manage/Orders";
    const string Win = Page + "/OrderWindows";
    const string Info = Page + "/OrderInformation";
    /// <summary>
    /// A layout with three entries; the second lists two product numbers joined by $. The viewer
    /// test expects the third to show a message instead of an image.
    /// </summary>
    const string Paving = "<note><p objectname=\"F\" pavingname=\"常规铺贴\" pavingnum=\"cg001\" productnames=\"1001\"/>"
        + "<p objectname=\"W\" pavingname=\"组合铺贴\" pavingnum=\"zh001\" productnames=\"1003$1005\"/>"
        + "<p objectname=\"X\" pavingname=\"拼花\" pavingnum=\"ph001\" productnames=\"9999\"/></note>";
    /// <summary>
    /// Static, so it keeps counting across the tests of this class and each OpenManage gets a new
    /// name: i10user1, i10user2 and so on.
    /// </summary>
    static int users;

    public void Dispose()
    {
        // The static values changed by OpenManage and the error tests would otherwise carry over
        // into the next test.
        UserDataHelper.User_Name = "demo001";
        GlobeClass.NetworkApi = GlobeClass.NetworkUrl + "/api";
    }

    // The Player's start, the Manage page, then this test's own user.
    static void OpenManage()
    {
        UserDataHelper.User_Name = "demo001";
        AppFixture.StartToMain();
        Click("Main/MainUI/Manage");
        Wait(() => Find(Page) != null);
        // The switch happens after the start, so sign-in uses demo001 while the orders this test
        // adds and lists belong to the new name.
        UserDataHelper.User_Name = "i10user" + (++users);
    }

    /// <summary>
    /// pro holds products separated by $, with each product's fields separated by *. The default
    /// holds two products, A6001 and Q3001.
    /// </summary>
    static string AddOrder(string name, string shipping, string pro = "A6001*A01*地面*120.00*客厅$Q3001*A01*墙面*80.00*厨房", bool paving = true)
    {
        var f = new WWWForm();
        // Each entry splits at its first '=': the part before it is the key and everything after
        // it is the value.
        foreach (var kv in new[] { "a=orderadd", "username=" + UserDataHelper.User_Name, "pro=" + pro, "sname=" + name, "shipping=" + shipping,
            "stel=13800000000", "saddress=地址", "scene_number=A01", "panel=1", "other=10", "logistics=20", "anzhuang=30", "remaks=备注", "jswidth=3000", "jsheight=2000", "jstotal=500", "total=310.00" })
            f.AddField(kv.Split('=')[0], kv.Substring(kv.IndexOf('=') + 1));
        // A brand product image is sent as the order's picture; the list row later shows it as a
        // sprite.
        f.AddBinaryData("post", File.ReadAllBytes(GlobeClass.GetBrand_FilePath() + "/product/1001_min.jpg"));
        // When paving is false the order has no layout file, which the viewer test uses for its
        // empty case.
        if (paving) f.AddBinaryData("paving", Encoding.UTF8.GetBytes(Paving), "paving.xml");
        var www = new WWW(GlobeClass.NetworkApi, f);
        Wait(() => www.isDone);
        // A successful reply is fields separated by *, with 1 first and the order number second.
        // For a reply such as 1*57, the method returns 57.
        Assert.StartsWith("1*", www.text);
        return www.text.Split('*')[1];
    }

    // The server's admin sets an order's state.
    static void SetState(string number, string state)
    {
        string file = Path.Combine(AppFixture.ServerData, "state/orders.xml");
        var doc = new XmlDocument();
        doc.Load(file);
        ((XmlElement)doc.SelectSingleNode("note/order[@orderid='" + number + "']")).SetAttribute("state", state);
        // The test relies on the next list request reflecting the saved file.
        doc.Save(file);
    }

    static GameObject Find(string path) { return EngineHost.Find(path); }

    static void Wait(Func<bool> condition) { Assert.True(EngineHost.RunUntil(condition, 10)); }

    static void Click(string path)
    {
        Assert.NotNull(Player.Find(path));
        Player.Click(path);
        EngineHost.Step();
    }

    /// <summary>
    /// The component is looked up again on every use, so it always sees the current list.
    /// </summary>
    static OrderPage OPage { get { return Find(Win + "/OrderList").GetComponent<OrderPage>(); } }

    // Order numbers of the shown rows, in slot order.
    static string[] Rows()
    {
        // Slots left over from a fuller page stay inactive, so only active slots count as rows.
        return OPage.GameObjectItems.Where(g => g.activeSelf).Select(g => g.GetComponent<ManageOrderBase>().OrderNumber).ToArray();
    }

    static void Loaded(params string[] numbers)
    {
        // The wait ends only when the loading message is hidden and the rows equal the numbers in
        // that order. With no numbers, it waits for an empty list.
        Wait(() => !OPage.MessageText.activeSelf && Rows().SequenceEqual(numbers));
    }

    // Rows a page holds (the page's own figure from the screen size), once the first rows show.
    static int PageSize()
    {
        Wait(() => Rows().Length > 0);
        // pageItems is read only once rows have appeared, by which time the page has worked out
        // how many it holds.
        return OPage.pageItems;
    }

    static string Row(string number)
    {
        // A row's path uses its slot's object name, not the order number, so the slot is found by
        // its number. First throws if no shown row has that number.
        return Win + "/OrderList/List/" + OPage.GameObjectItems.First(g => g.activeSelf && g.GetComponent<ManageOrderBase>().OrderNumber == number).name;
    }

    static string Text(string path)
    {
        return Find(path).GetComponent<Text>().text;
    }

    static string Message()
    {
        // The box is dismissed after reading, so the next step starts with no box up.
        Wait(() => Find("UguiMessageBox") != null);
        string text = Text("UguiMessageBox/Message");
        Click("UguiMessageBox/OK");
        return text;
    }

    [Fact]
    public void ListPagesFiltersByStateAndSearches()
    {
        OpenManage();
        // Orders 1, 3 and 5 get shipping 1 and orders 2 and 4 get shipping 0. Orders 2 and 4
        // (n[1], n[3]) are then moved to state 2.
        var n = Enumerable.Range(1, 5).Select(i => AddOrder("客户" + i, i % 2 == 0 ? "0" : "1")).ToArray();
        SetState(n[1], "2");
        SetState(n[3], "2");
        Click("PeiShi/UICanvas/UIWindow/Manage/OrderBtn");
        int per = PageSize();
        // The list shows newest first, so the reversed numbers are the expected order, and page
        // one holds the first per of them.
        var newest = n.Reverse().ToArray();
        Loaded(newest.Take(per).ToArray());
        Assert.Equal("当前分类：全部订单", Text(Win + "/TypeText"));
        string r = Row(n[4]);
        Assert.Equal("提货方式：自提", Text(r + "/Information/WayText"));
        Assert.Equal("订单状态：订单确认中", Text(r + "/Information/StateText"));
        Assert.Equal("姓名：客户5", Text(r + "/Information/CustomerNameText"));
        Assert.True(Find(r + "/Edit/DeleteBtn").activeSelf);
        Assert.NotNull(Find(r + "/OrderImage").GetComponent<Image>().sprite);
        // Order 5, still in its first state, shows delete, while n[3], moved to state 2, hides it.
        // n[3]'s shipping 0 shows the other pickup way.
        Assert.False(Find(Row(n[3]) + "/Edit/DeleteBtn").activeSelf);
        Assert.Equal("提货方式：物流", Text(Row(n[3]) + "/Information/WayText"));

        Click(Win + "/OrderList/NextBtn");
        Loaded(newest.Skip(per).Take(per).ToArray());
        // The state 2 filter lists n[3] then n[1], newest first.
        Click(Win + "/States/2");
        Assert.Equal("当前分类：已付款", Text(Win + "/TypeText"));
        Loaded(n[3], n[1]);
        Assert.Equal("订单状态：已付款", Text(Row(n[1]) + "/Information/StateText"));
        // No order here is in state 7, so the list empties.
        Click(Win + "/States/7");
        Assert.Equal("当前分类：已完成", Text(Win + "/TypeText"));
        Loaded();
        Click(Win + "/States/all");
        Loaded(newest.Take(per).ToArray());
        // Typing in the search box alone narrows the list to the order whose customer name
        // matches.
        Player.TypeText(Win + "/SelectInput", "客户3");
        Loaded(n[2]);
    }

    [Fact]
    public void ListReportsABadReplyAndNoServer()
    {
        OpenManage();
        // An API address that serves a plain file gives an unreadable reply and the server-fault
        // message. The unreachable local port below gives the connection-failed message.
        GlobeClass.NetworkApi = GlobeClass.NetworkUrl + "/f/20/menu.xml";
        Click(Win + "/RefreshBtn");
        Assert.Equal("服务器故障，请重试", Message());
        GlobeClass.NetworkApi = "http://127.0.0.1:1/api";
        Click(Win + "/RefreshBtn");
        Assert.Equal("网络连接失败", Message());
    }

    [Fact]
    public void DetailShowsTheOrderItsProductsAndImagesAndCloses()
    {
        OpenManage();
        // The middle product number belongs to no product, so the list must show only A6001 and
        // Q3001.
        string number = AddOrder("张三", "0", "A6001*A01*地面*120.00*客厅$NOPE*A01*墙面*5.00*x$Q3001*A01*墙面*80.00*厨房");
        Click(Win + "/RefreshBtn");
        Loaded(number);
        Click(Row(number) + "/InfoBtn");
        string products = Info + "/OrderPanel/Product/ProductList";
        // Q3001 is the last real product, and the waiting box must be gone before the panel is
        // read.
        Wait(() => Find(products + "/Q3001") != null && Find("UguiWaitingBox") == null);
        Assert.False(Find(Win).activeSelf);
        // Each entry is a field's object name and its expected text, split at the first '='. The
        // fees come from AddOrder's form, for example other=10 shown as other expenses 10.
        foreach (string t in new[] { "NumberText=订单编号：" + number, "WayText=提货方式：物流", "OtherExpensesText=其他费用：10", "LogisticsText=物流费：20",
            "InstallationText=安装费：30", "PayText=实际付款：0.00", "StateText=订单状态：订单确认中", "NameAndPhoneText=姓名：张三       联系电话：13800000000",
            "NoteText=备注：备注", "SizeText=实际尺寸：3000X2000mm", "JSTotalText=实际预估价格（包含其他费用）：500", "LightPriceText=灯板价格：45.00" })
            Assert.Equal(t.Substring(t.IndexOf('=') + 1), Text(Info + "/OrderPanel/Other/" + t.Split('=')[0]));
        Assert.Equal("合计：310.00", Text(Info + "/TotalText"));
        Assert.Equal(2, Find(products).transform.childCount);
        Assert.Equal("A01\n地面", Text(products + "/A6001/ModeType"));
        Assert.Equal("编号：A6001\n价格：120.00", Text(products + "/A6001/ProductText"));
        Assert.Equal("厨房", Text(products + "/Q3001/NoteText"));

        Click(products + "/A6001/ProductImage");
        Assert.Equal("产品编号：A6001        产品尺寸：600x600", Text("uguiShowProduct/Caption"));
        Click("uguiShowProduct/Close");
        // The scene picture loads after the click, so the test waits for the texture.
        Click(Info + "/OrderPanel/Product/SceneImage");
        Wait(() => Find("uguiShowProduct/Image").GetComponent<RawImage>().texture != null);
        Click("uguiShowProduct/Close");

        // Console output is redirected only around the click and put back in finally, so later
        // tests keep their normal output.
        var log = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(log); // Application.OpenURL logs the address it opens
        try { Click(Info + "/PointerOrderBtn"); } finally { Console.SetOut(stdout); }
        // The logged address must carry an order id and the current user's UID.
        Assert.Matches("OpenURL: http://127.0.0.1:\\d+/order\\?id=\\d+&uid=" + UserDataHelper.UID, log.ToString());

        // Closing resets the detail: the total text empties and the product rows are destroyed, so
        // the next order starts blank.
        Click(Info + "/CloseBtn");
        Assert.True(Find(Win).activeSelf);
        Assert.False(Find(Info).activeSelf);
        Assert.Equal(string.Empty, Text(Info + "/TotalText"));
        Assert.Equal(0, Find(products).transform.childCount);
    }

    [Fact]
    public void DeleteOnPageTwoRefillsFromTheFollowingOrders()
    {
        OpenManage();
        // Seven orders are reversed so that n is newest first, matching the list.
        var n = Enumerable.Range(1, 7).Select(i => AddOrder("客户" + i, "0")).Reverse().ToArray();
        Click(Win + "/RefreshBtn");
        int per = PageSize();
        Loaded(n.Take(per).ToArray());
        Click(Win + "/OrderList/NextBtn");
        Loaded(n.Skip(per).Take(per).ToArray());
        // n[per] is the first row on page two.
        Click(Row(n[per]) + "/Edit/DeleteBtn");
        Assert.Equal("您确定要删除该订单吗？", Text("UguiMessageBox/Message"));
        Click("UguiMessageBox/Cancel");
        Click(Row(n[per]) + "/Edit/DeleteBtn");
        Click("UguiMessageBox/OK");
        Assert.Equal("删除成功", Message());
        // After the delete, page two shows the following orders moved up, filling the gap from
        // beyond the page.
        Loaded(n.Skip(per + 1).Take(per).ToArray());
        Click(Win + "/RefreshBtn");
        // A refresh returns to page one; the expected list is all orders except index per.
        Loaded(n.Where((x, i) => i != per).Take(per).ToArray());
    }

    [Fact]
    public void DeleteReportsTheServersRefusalAndNoServer()
    {
        OpenManage();
        string a = AddOrder("甲", "0"), b = AddOrder("乙", "0");
        Click(Win + "/RefreshBtn");
        Loaded(b, a);
        // Moving b to state 3 makes the server refuse to delete it.
        SetState(b, "3");
        Click(Row(b) + "/Edit/DeleteBtn");
        Click("UguiMessageBox/OK");
        Assert.Equal("该订单不能删除", Message());
        GlobeClass.NetworkApi = "http://127.0.0.1:1/api";
        Click(Row(a) + "/Edit/DeleteBtn");
        Click("UguiMessageBox/OK");
        Assert.Equal("网络连接错误", Message());
        // Neither failure removes a row from the list.
        Assert.Equal(new[] { b, a }, Rows());
    }

    [Fact]
    public void LayoutViewerShowsLayoutsProductsAndGoneNoticeAndGoesBack()
    {
        OpenManage();
        // Only cg001 gets an image file named after its layout number, so its texture loads while
        // ph001's stays null.
        File.Copy(GlobeClass.GetBrand_FilePath() + "/product/1001_min.jpg", GlobeClass.GetConventionImage_Path() + "/cg001.jpg", true);
        // One order has no layout file and one has one. Listed newest first, the second comes
        // first.
        string none = AddOrder("无铺贴", "0", paving: false), number = AddOrder("铺贴", "0");
        Click(Win + "/RefreshBtn");
        Loaded(number, none);
        Click(Row(number) + "/InfoBtn");
        Wait(() => Find("UguiWaitingBox") == null && Find(Info + "/OrderPanel/Product/ProductList/Q3001") != null);
        Click(Info + "/PavingBtn");
        string list = Page + "/PackageWindows/PavingList";
        Wait(() => Find(Page + "/PackageWindows").activeSelf);
        Assert.False(Find(Info).activeSelf);
        Assert.Equal("该产品已经下架", Text(list + "/ph001/Message"));
        Assert.Equal("常规铺贴\nCG001", Text(list + "/cg001/PavingText"));
        Assert.Equal(80, Find(list + "/cg001/PavingImage").GetComponent<RawImage>().texture.width);
        Assert.Null(Find(list + "/ph001/PavingImage").GetComponent<RawImage>().texture);
        // The count is filled in after the row appears, so the test waits up to 2 for it.
        Assert.True(EngineHost.RunUntil(() => Text(list + "/zh001/ProductList/Y1001/Num/Text") == "2", 2));
        Assert.Equal("腰线", Text(list + "/zh001/ProductList/Y1001/ProductType"));
        Assert.Equal("300x600", Text(list + "/zh001/ProductList/Q3001/ProductSize"));
        Click(list + "/cg001/ProductList/A6001/ProductImage");
        Assert.Equal("产品编号：A6001        产品尺寸：600x600", Text("uguiShowProduct/Caption"));
        Click("uguiShowProduct/Close");

        Click(Page + "/PackageWindows/BackBtn");
        // Back empties the layout list and shows the detail again.
        Assert.Equal(0, Find(list).transform.childCount);
        Assert.True(Find(Info).activeSelf);
        // An order without a layout file: the viewer opens empty.
        Click(Info + "/CloseBtn");
        Click(Row(none) + "/InfoBtn");
        Wait(() => Find("UguiWaitingBox") == null && Find(Info + "/OrderPanel/Product/ProductList/Q3001") != null);
        Click(Info + "/PavingBtn");
        Wait(() => Find(Page + "/PackageWindows").activeSelf && Find("UguiWaitingBox") == null);
        Assert.Equal(0, Find(list).transform.childCount);
    }

    [Fact]
    public void DetailWithABadReplyClosesTheWaitingBox()
    {
        OpenManage();
        string number = AddOrder("丙", "0");
        Click(Win + "/RefreshBtn");
        Loaded(number);
        // An HTML page as the reply cannot be read as order data, but the waiting box must still
        // close.
        GlobeClass.NetworkApi = GlobeClass.NetworkUrl + "/f/20/index.html";
        Click(Row(number) + "/InfoBtn");
        Wait(() => Find("UguiWaitingBox") == null);
    }

    [Fact]
    public void DetailClosedWhileLoadingLeavesTheNextOrderItsOwnProducts()
    {
        OpenManage();
        // b holds only Y1001, while a holds the default two products.
        string a = AddOrder("甲", "0"), b = AddOrder("乙", "0", "Y1001*A01*墙面*30.00*x");
        Click(Win + "/RefreshBtn");
        Loaded(b, a);
        string products = Info + "/OrderPanel/Product/ProductList";
        Click(Row(a) + "/InfoBtn");
        Wait(() => Find(products + "/A6001") != null);
        // Closing right after a's first product shows leaves the rest of a's load still running.
        Click(Info + "/CloseBtn");
        Wait(() => Find("UguiWaitingBox") == null);
        Click(Row(b) + "/InfoBtn");
        Wait(() => Find(products + "/Y1001") != null && Find("UguiWaitingBox") == null);
        // Gives any late product of a up to 2 to arrive; the result is ignored on purpose.
        EngineHost.RunUntil(() => Find(products + "/Q3001") != null, 2);
        // b's list must hold only Y1001, proving that nothing from a's closed load landed in it.
        Assert.Equal(new[] { "Y1001" }, Enumerable.Range(0, Find(products).transform.childCount).Select(i => Find(products).transform.GetChild(i).name));
    }
}
