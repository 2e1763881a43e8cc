/*
 * Runs an order-management screen. GetOrder, UpdateDate and Select post an orderlist request to
 * GlobeClass.NetworkApi, parse the XML reply into OrderData records and pass them to OPage.
 * Clicking a list item calls ShowInformation, which swaps to the detail window and runs an
 * orderinfo request. That request fills the header from the item's ManageOrderBase and builds
 * product rows and fee texts from the reply. CloseInformation stops that load, blanks every detail
 * field, empties ProductList and returns to the list. Start must run before any detail is shown,
 * because it resolves the private Text and Image fields under OrderInformation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The public fields are assigned from outside this class, while Start fills the private Text and
/// Image fields from child paths.
/// </summary>
public class ManageOrderAdmin : MonoBehaviour {
    public InputField SelectInput;
    public OrderPage OPage;
    public Text TypeText;
    public RectTransform ProductList;
    public GameObject OrderWindows, OrderInformation;
    private string BigImage;
    public ManageOrderPaving PavingInit;
    private string PavingFilePath;
    /// <summary>
    /// This value is sent as the state field of every orderlist request. GetOrder overwrites it,
    /// and UpdateDate and Select reuse the last value.
    /// </summary>
    public string State = "all";               //当前加载类型，必须和数据库同步
    private Image SceneImage;                  //场景图片
    private Text NumberText, TimeText, WayText;//编号、时间、方式
    private Text OtherExpensesText, LogisticsText, InstallationText, TotalText, PayText;
    private Text StateText;                    //状态
    private Text NameAndPhoneText, AddressText;//客户姓名、联系方式、订单地址
    private Text NoteText;                     //备注
    private Text JSSizeText, JSTotalText;      //实际尺寸
    private Text LightPriceText;               //灯板价格
    /// <summary>
    /// It starts empty, so submitting an empty search box does not trigger a reload.
    /// </summary>
    private string SelectText = string.Empty;  //查询文本，如果查询文本不相同则更新数据
    /// <summary>
    /// Set from the url attribute of the reply's xml node, and null until a detail has been loaded.
    /// </summary>
    private string PointerOrderUrl;            //订单指定的路径
    // Use this for initialization
    private void Start () {
        // Each path is fixed. If a child is missing, FindChild returns null and GetComponent
        // throws, which stops the remaining lookups.
        SceneImage = OrderInformation.transform.FindChild("OrderPanel/Product/SceneImage").GetComponent<Image>();
        NumberText = OrderInformation.transform.FindChild("OrderPanel/Other/NumberText").GetComponent<Text>();
        TimeText = OrderInformation.transform.FindChild("OrderPanel/Other/TimeText").GetComponent<Text>();
        WayText = OrderInformation.transform.FindChild("OrderPanel/Other/WayText").GetComponent<Text>();
        OtherExpensesText = OrderInformation.transform.FindChild("OrderPanel/Other/OtherExpensesText").GetComponent<Text>();
        LogisticsText = OrderInformation.transform.FindChild("OrderPanel/Other/LogisticsText").GetComponent<Text>();
        InstallationText = OrderInformation.transform.FindChild("OrderPanel/Other/InstallationText").GetComponent<Text>();
        // TotalText sits directly under OrderInformation, not under OrderPanel/Other like the
        // others.
        TotalText = OrderInformation.transform.FindChild("TotalText").GetComponent<Text>();
        PayText = OrderInformation.transform.FindChild("OrderPanel/Other/PayText").GetComponent<Text>();
        StateText = OrderInformation.transform.FindChild("OrderPanel/Other/StateText").GetComponent<Text>();
        NameAndPhoneText = OrderInformation.transform.FindChild("OrderPanel/Other/NameAndPhoneText").GetComponent<Text>();
        AddressText = OrderInformation.transform.FindChild("OrderPanel/Other/AddressText").GetComponent<Text>();
        NoteText = OrderInformation.transform.FindChild("OrderPanel/Other/NoteText").GetComponent<Text>();
        JSSizeText = OrderInformation.transform.FindChild("OrderPanel/Other/SizeText").GetComponent<Text>();
        JSTotalText = OrderInformation.transform.FindChild("OrderPanel/Other/JSTotalText").GetComponent<Text>();
        LightPriceText= OrderInformation.transform.FindChild("OrderPanel/Other/LightPriceText").GetComponent<Text>();
    }
    //转换订单状态
    private string ConversionState(string _orderState) {
        // This local State hides the State field, so the field is left unchanged. Any code outside
        // the cases, such as "11", falls to default and yields an empty label.
        string State = string.Empty;
        switch(_orderState) {
            case "all":
                State = "全部订单";
            break;
            case "0":
                State = "订单确认中";
                break;
            case "1":
                State = "未付款";
                break;
            case "2":
                State = "已付款";
                break;
            case "3":
                State = "处理中";
                break;
            case "4":
                State = "已发货";
                break;
            case "5":
                State = "已收货";
                break;
            case "6":
                State = "退货";
                break;
            case "7":
                State = "已完成";
                break;
            case "8":
                State = "异常订单";
                break;
            case "9":
                State = "未指派";
                break;
            case "10":
                State = "未上门";
                break;
            default:
                break;
        }
        return State;
    }
    //加载订单
    public void GetOrder(string _state) {
        // Set before the coroutine starts, because GetNetOrder reads State when it builds the
        // form.
        State = _state;
        TypeText.text = "当前分类：" + ConversionState(_state);
        StartCoroutine("GetNetOrder");
    }
    //网络获取
    private IEnumerator GetNetOrder() {
        UguiWaitingBox.Show("获取数据中...");
        // Waiting one frame lets the waiting box draw before the request is sent.
        yield return null;
        WWWForm message = new WWWForm();
        message.AddField("a", "orderlist");
        message.AddField("username", UserDataHelper.User_Name);
        message.AddField("state", State);
        // The current search text is sent with every list request, including those started by
        // GetOrder.
        message.AddField("select", SelectInput.text);
        WWW NetworkObject = new WWW(GlobeClass.NetworkApi, message);
        yield return NetworkObject;
        // The box closes before the reply is checked, so it closes on both the error path and the
        // success path.
        UguiWaitingBox.Close();
        if(string.IsNullOrEmpty(NetworkObject.error)) {
            try {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.LoadXml(NetworkObject.text);
                // Each child of the root note element is read as one order. A missing note root or
                // a missing attribute on any child throws, the catch below shows the server
                // message, and OPage is left unchanged.
                XmlNodeList OrderNodes = xmldoc.SelectSingleNode("note").ChildNodes;
                ArrayList Temp = new ArrayList();
                foreach(XmlNode node in OrderNodes) {
                    string OrderId = node.Attributes["id"].Value;
                    string OrderNumber = node.Attributes["orderid"].Value;
                    string OrderTime = node.Attributes["time"].Value;
                    string OrderTotal = node.Attributes["total"].Value;
                    string OrderPay = node.Attributes["paid"].Value;
                    string OrderState = node.Attributes["state"].Value;
                    string OrderWay = node.Attributes["shipping"].Value;
                    string OrderNote = node.Attributes["remaks"].Value;
                    string OrderMinImage = node.Attributes["minthumb"].Value;
                    string OrderBigImage = node.Attributes["thumb"].Value;
                    string CustomerName = node.Attributes["username"].Value;
                    string CustomerPhone = node.Attributes["phone"].Value;
                    string CustomerAddress = node.Attributes["address"].Value;
                    string JSWidth = node.Attributes["jswidth"].Value;
                    string JSHeight = node.Attributes["jsheight"].Value;
                    string JSTotal = node.Attributes["jstotal"].Value;
                    // Arguments are positional, so swapping two of them silently swaps the
                    // matching OrderData values.
                    Temp.Add(new OrderData(OrderId, OrderNumber, OrderTime, OrderTotal, OrderPay, OrderState, OrderWay, OrderNote, OrderMinImage, OrderBigImage, CustomerName, CustomerPhone, CustomerAddress, JSWidth, JSHeight, JSTotal));
                }
                // Reached only when every node parsed. An empty note element passes an empty list.
                OPage.SetItems(Temp);
            } catch {
                UguiMessageBox.Show("提示", "服务器故障，请重试");
            }
        } else {
            UguiMessageBox.Show("提示", "网络连接失败");
        }
    }
    //更新数据
    public void UpdateDate() {
        // Reloads using the current State and search box.
        StartCoroutine("GetNetOrder");
    }
    public void Select(InputField InputText) {
        // For example, with SelectText "A", submitting "A" does nothing, while submitting "AB"
        // stores "AB" and reloads.
        if(InputText.text != SelectText) {
            SelectText = InputText.text;
            UpdateDate();
        }
    }
    //显示订单详细信息
    public void ShowInformation(GameObject Item) {
        OrderWindows.SetActive(false);
        OrderInformation.SetActive(true);
        // Started by name, so CloseInformation can stop it with StopCoroutine("GetOrderInformation").
        StartCoroutine("GetOrderInformation", Item);
    }
    //获取订单详细信息
    private IEnumerator GetOrderInformation(GameObject Item) {
        UguiWaitingBox.Show("获取数据中...");
        yield return null;
        WWWForm message = new WWWForm();
        message.AddField("a", "orderinfo");
        // The clicked item's GameObject name is sent as the order id.
        message.AddField("id", Item.name);
        WWW NetworkObject = new WWW(GlobeClass.NetworkApi, message);
        yield return NetworkObject;
        // A malformed reply still throws out of the coroutine, but the finally below closes the
        // waiting box first.
        try {
        if(string.IsNullOrEmpty(NetworkObject.error)) {
            Debug.Log(NetworkObject.text);
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(NetworkObject.text);
            XmlNodeList nodes = xmldoc.SelectSingleNode("note").ChildNodes;
            WWW LoadTexture = null;
            // OrderWay is already converted to 物流 or 自提 by ManageOrderBase, and OrderState is
            // still a raw code, so it is converted below.
            ManageOrderBase MOB = Item.GetComponent<ManageOrderBase>();
            SceneImage.sprite = MOB.MinImage;
            NumberText.text = "订单编号：" + MOB.OrderNumber;
            TimeText.text = "下单时间：" + MOB.OrderTime;
            WayText.text = "提货方式：" + MOB.OrderWay;
            JSSizeText.text = "实际尺寸：" + MOB.JSSize;
            JSTotalText.text = "实际预估价格（包含其他费用）：" + MOB.JSTotal;
            TotalText.text = "合计：" + MOB.OrderTotal;
            PayText.text = "实际付款：" + MOB.OrderPay;
            StateText.text = "订单状态：" + ConversionState(MOB.OrderState);
            NameAndPhoneText.text = "姓名：" + MOB.CustomerName + "       联系电话：" + MOB.CustomerPhone ;
            AddressText.text = "地址：" + MOB.CustomerAddress;
            BigImage = MOB.BigImage;
            // If otype is missing it defaults to "0". Prices are added to the product rows only
            // when it is "1".
            string proType = xmldoc.SelectSingleNode("note").Attributes["otype"] != null ? xmldoc.SelectSingleNode("note").Attributes["otype"].Value : "0";
            foreach (XmlNode node in nodes) {
                if(node.Name == "pro") {
                    string ProductNumber = node.Attributes["proid"].Value;
                    string SceneNumber = node.Attributes["scene_number"].Value;
                    string ModeType = node.Attributes["position"].Value;
                    // This is a linear scan matching Title against proid. The first match adds one
                    // row and breaks, and a proid with no match adds no row.
                    foreach(var key in GlobeClass.Products.Keys) {
                        ProductData data = GlobeClass.Products[key];
                        if(data.Title == ProductNumber) {
                            GameObject go = UnityEngine.Object.Instantiate(Resources.Load("Manage/OrderProductBase")) as GameObject;
                            // The row is named after the product number, which ShowProduct reads
                            // back through the button's parent.
                            go.name = ProductNumber;
                            // Passing false for worldPositionStays keeps the prefab's layout
                            // values under the list.
                            go.transform.SetParent(ProductList,false);
                            go.transform.FindChild("ModeType").GetComponent<Text>().text = SceneNumber + "\n" + ModeType;
                            go.transform.FindChild("ProductText").GetComponent<Text>().text = "编号：" + data.Title;
                            if (proType == "1") {
                                Text p = go.transform.FindChild("ProductText").GetComponent<Text>();
                                p.text = p.text + "\n" + "价格：" + node.Attributes["price"].Value;
                            }
                            go.transform.FindChild("NoteText").GetComponent<Text>().text = node.Attributes["remaks"].Value;
                            // The yield makes each row wait for its local thumbnail before the
                            // next node is handled. When loading fails, the row keeps its default
                            // image.
                            LoadTexture = new WWW("file://" + GlobeClass.EscapeURL(data.MinImage));
                            yield return LoadTexture;
                            if(string.IsNullOrEmpty(LoadTexture.error)) {
                                go.transform.Find("ProductImage").GetComponent<Image>().sprite = GlobeClass.CreatSprite(LoadTexture.texture,60,60);
                            }
                            // Handlers are attached per row. Rows are destroyed on close, so the
                            // handlers do not pile up across orders.
                            go.transform.FindChild("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += ShowProduct;
                            break;
                        }
                    }
                } else if(node.Name == "xml") {
                    // The price line is set only when panel is "1", and shows 0 if dbprice is
                    // absent. Otherwise the text stays as CloseInformation left it.
                    if(node.Attributes["panel"] != null && node.Attributes["panel"].Value == "1") {
                        LightPriceText.text = node.Attributes["dbprice"] != null ? "灯板价格：" + node.Attributes["dbprice"].Value : "灯板价格：0";
                    }
                    // The url, other, logistics, anzhuang and remaks attributes are required, and
                    // a missing one throws out of the coroutine.
                    PointerOrderUrl = node.Attributes["url"].Value;
                    OtherExpensesText.text = "其他费用：" + node.Attributes["other"].Value;
                    LogisticsText.text = "物流费：" + node.Attributes["logistics"].Value;
                    InstallationText.text = "安装费：" + node.Attributes["anzhuang"].Value;
                    // Optional. The path becomes empty when absent and is handed to ShowPaving.
                    PavingFilePath = node.Attributes["paving"] != null ? node.Attributes["paving"].Value : string.Empty;
                    NoteText.text = "备注：" + node.Attributes["remaks"].Value;
                }
            }
        } else {
            UguiMessageBox.Show("提示","网络连接错误");
        }
        } finally {
        // Reached on the success and the error path and when parsing throws, so the waiting box
        // always closes.
        UguiWaitingBox.Close();
        }
    }
    /// <summary>
    /// The uid is joined with "&amp;", so the opened link is well formed only when the stored url
    /// already has a query.
    /// </summary>
    public void PointerOrderClick() {
        Debug.Log(PointerOrderUrl + "&uid=" + UserDataHelper.UID);
        Application.OpenURL(PointerOrderUrl + "&uid=" + UserDataHelper.UID);
    }
    //显示产品大图
    private void ShowProduct(Button Btn) {
        foreach(var key in GlobeClass.Products.Keys) {
            ProductData data = GlobeClass.Products[key];
            if(data.Title == Btn.transform.parent.name) {
                string Title = data.Title;
                string Size = data.Size;
                string Caption = string.Empty;
                if(!string.IsNullOrEmpty(Title)) {
                    Caption = "产品编号：" + Title + "        ";
                }
                if(!string.IsNullOrEmpty(Size)) {
                    Caption = Caption + "产品尺寸：" + Size;
                }
                bool ModeActive = false;
                if(data.ProductType.Contains("bjq")) {
                    ModeActive = true;
                }
                string URL = "file://" + GlobeClass.EscapeURL(data.BigImage);
                uguiShowProduct.Show(URL,Caption,ModeActive);
                break;
            }
        }
    }
    //显示场景大图
    public void ShowBigImage() {
        uguiShowProduct.Show(BigImage, string.Empty, false);
    }
    //隐藏订单详细信息显示，回到列表
    public void CloseInformation() {
        // A detail still loading stops here, so its rows do not land in the next order's list.
        StopCoroutine("GetOrderInformation");
        // Closed here too, because a load that was stopped mid-request does not close its own box.
        UguiWaitingBox.Close();
        SceneImage.sprite = null;
        NumberText.text = string.Empty;
        TimeText.text = string.Empty;
        WayText.text = string.Empty;
        TotalText.text = string.Empty;
        PayText.text = string.Empty;
        NameAndPhoneText.text = string.Empty;
        StateText.text = string.Empty;
        AddressText.text = string.Empty;
        OtherExpensesText.text = string.Empty;
        LogisticsText.text = string.Empty;
        InstallationText.text = string.Empty;
        NoteText.text = string.Empty;
        BigImage = string.Empty;
        JSSizeText.text = string.Empty;
        JSTotalText.text = string.Empty;
        ClearList(ProductList);
        LightPriceText.text = string.Empty;
        // Frees the thumbnail textures and sprites that were made for the rows just removed.
        Resources.UnloadUnusedAssets();
        OrderWindows.SetActive(true);
        OrderInformation.SetActive(false);
    }
    //清理列表内同的容
    private void ClearList(RectTransform List) {
        // Destroy is deferred to the end of the frame, so childCount stays fixed during the loop
        // and every child is reached.
        for(int i = 0;i < List.childCount;i++) {
            Destroy(List.GetChild(i).gameObject);
        }
        // Detaching empties ProductList at once, before the deferred destroys take effect.
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }
    //显示铺装
    public void ShowPaving() {
        // The path is null before any detail has loaded, and empty when the reply had no paving
        // attribute.
        PavingInit.LoadPaving(PavingFilePath);
    }
}
