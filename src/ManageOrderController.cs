/*
 * Drives an order screen that turns a saved plan into a priced product list and posts it as an
 * order. SetOrderInformation records the plan folder and scene number, then a coroutine loads the
 * scene image and paving.xml and builds one row per listed product, with prices looked up in
 * GlobeClass.SceneModePrice and scaled by PriceRatio. Each row's PriceChange event, the extra-fee
 * fields and the light-panel toggle all feed CalculateTotal and ForecastTotal, which keep
 * OrderTotal and the estimate text current. Customer details come from manual entry, the customer
 * viewer or a QR result, and Sumbit posts everything to GlobeClass.NetworkApi. Start must run
 * first, because every other method uses the UI references it finds under OrderWindows.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using ElicitIce;
using DG.Tweening;

/// <summary>
/// 下单控制器3.0，该控制器用于提交产品和方案生成订单。
/// 可以进行产品清单生成，计算产品总价，提交订单
/// </summary>
public class ManageOrderController : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake and never replaced afterwards, so a second controller
    /// in the scene does not take over this reference.
    /// </summary>
    public static ManageOrderController Init;

    /// <summary>
    /// 创建方案视图
    /// </summary>
    public RectTransform PlanWindows;

    /// <summary>
    /// 下单视图
    /// </summary>
    public RectTransform OrderWindows;

    //价格锁
    public Toggle IsLock;

    //订单场景图
    private Image SceneImage;

    //订单产品列表
    private RectTransform ProductList;

    //产品列表滚动组件
    private ScrollRect ProductScrollRect;

    //删除产品开关
    private Toggle DeleteProductSwitch;

    //安装费
    private InputField InstallationInput;

    //物流费
    private InputField LogisticsInput;

    //其他费用
    private InputField OtherExpenses;

    //总价
    private Text Total;

    //姓名
    private InputField NameInput;

    //联系电话
    private InputField PhoneInput;

    //联系地址
    private InputField AddressInput;

    //订单备注
    private InputField NoteInput;

    //联系方式显示文本
    private Text AddressText;

    //联系方式编辑板。
    private GameObject AddressEdit;

    //联系方式信息框
    private GameObject AddressInformation;

    //面积（m）
    private Text Size;

    //宽（inputfiled）
    private InputField JSQWidth;

    //高（inpuitfiled）
    private InputField JSQHeight;

    //计算 板结构件总价（text）
    private Text JSQTotal;

    //灯板勾选
    private Toggle LightToggle;

    //灯板价格
    private Text LightPriceText;

    //客户姓名
    public string CustomerName;

    //客户电话
    public string CustomerPhone;

    //客户地址
    public string CustomerAddress;

    //订单合计
    public float OrderTotal;

    //订单灯板价格
    private float LightPrice;

    private static Dictionary<string, int> ls;
    private static Dictionary<string, int> lt;

    /// <summary>
    /// Passed to the QR validation view by Add_Address; the view's result must be XML with a
    /// note/xml node carrying name, tel, address and rem attributes.
    /// </summary>
    public string AddUrl = string.Empty;

    /// <summary>
    /// Passed to the QR validation view by Binding_User, which gives no callback.
    /// </summary>
    public string BindingUrl = string.Empty;

    /// <summary>
    /// 方案价格系数
    /// </summary>
    public float PriceRatio = 1.0f;

    /// <summary>
    /// 二维码ID
    /// </summary>
    public string QRId = string.Empty;

    //方案保存路径和编号。
    string PlanPath = string.Empty;
    /// <summary>
    /// Both are set by SetOrderInformation and later read by the light-price lookup, image preview,
    /// album save and order upload, so those features assume a plan has been loaded.
    /// </summary>
    string SceneNumber = string.Empty;

    //配送方式
    public string Way = "0";

    /// <summary>
    /// Raw size string of the loaded plan, kept for the GlobeClass.JSTotal call in ForecastTotal;
    /// the Size text holds the same value with a display prefix.
    /// </summary>
    string sceneSize = string.Empty;



    /// <summary>
    /// With no Init yet, this instance claims it; later instances leave the existing one in place.
    /// </summary>
    void Awake()
    {
        if (Init == null)
        {
            Init = this;
        }
    }

    void Start()
    {
        // Each lookup uses a fixed path inside OrderWindows; if the prefab layout changes, the
        // matching FindChild returns null and the GetComponent call throws here.
        SceneImage = OrderWindows.FindChild("Product/SceneImage").GetComponent<Image>();
        ProductList = OrderWindows.FindChild("Product/ProductPanel/Viewport/List").GetComponent<RectTransform>();
        ProductScrollRect = OrderWindows.FindChild("Product/ProductPanel").GetComponent<ScrollRect>();
        InstallationInput = OrderWindows.FindChild("Other/Installation/InstallationInputField").GetComponent<InputField>();
        LogisticsInput = OrderWindows.FindChild("Other/Logistics/LogisticsInputField").GetComponent<InputField>();
        OtherExpenses = OrderWindows.FindChild("Other/Expenses/ExpensesInputField").GetComponent<InputField>();
        Total = OrderWindows.FindChild("Total/TotalText").GetComponent<Text>();
        NameInput = OrderWindows.FindChild("Other/Address/AddressEditor/NameInputField").GetComponent<InputField>();
        PhoneInput = OrderWindows.FindChild("Other/Address/AddressEditor/PhoneInputField").GetComponent<InputField>();
        AddressInput = OrderWindows.FindChild("Other/Address/AddressEditor/AddressInputField").GetComponent<InputField>();
        NoteInput = OrderWindows.FindChild("Other/NoteInputField").GetComponent<InputField>();
        AddressText = OrderWindows.FindChild("Other/Address/AddressInformation/AddressText").GetComponent<Text>();
        AddressEdit = OrderWindows.FindChild("Other/Address/AddressEditor").gameObject;
        AddressInformation = OrderWindows.FindChild("Other/Address/AddressInformation").gameObject;
        Size = OrderWindows.FindChild("Product/SizeText").GetComponent<Text>();
        JSQWidth = OrderWindows.FindChild("JSQ/WidthInputField").GetComponent<InputField>();
        JSQHeight = OrderWindows.FindChild("JSQ/HeightInputField").GetComponent<InputField>();
        JSQTotal = OrderWindows.FindChild("JSQ/Total").GetComponent<Text>();
        LightToggle = OrderWindows.Find("Other/Light/Toggle").GetComponent<Toggle>();
        LightPriceText = OrderWindows.Find("Other/Light/Toggle/Label").GetComponent<Text>();
        DeleteProductSwitch = OrderWindows.Find("Product/DeleteSwitch").GetComponent<Toggle>();
        // The three fee fields must hold numbers, because CalculateTotal and ForecastTotal parse
        // them with float.Parse without checking.
        OtherExpenses.text = "0";//加载新客户时金额重置
        InstallationInput.text = "0";
        LogisticsInput.text = "0";
    }
    #region 关闭下单界面
    /// <summary>
    /// Resets every field, the customer state and the totals so the next plan starts clean, then
    /// swaps back to the plan window.
    /// </summary>
    public void CloseOrderWindows()
    {
        SceneImage.sprite = null;
        ClearList(ProductList);
        OtherExpenses.text = "0";
        InstallationInput.text = "0";
        LogisticsInput.text = "0";
        Total.text = string.Empty;
        NameInput.text = string.Empty;
        PhoneInput.text = string.Empty;
        AddressInput.text = string.Empty;
        NoteInput.text = string.Empty;
        CustomerName = CustomerPhone = CustomerAddress = string.Empty;
        OrderTotal = 0;
        Size.text = string.Empty;
        JSQWidth.text = "0";
        JSQHeight.text = "0";
        JSQTotal.text = string.Empty;
        LightToggle.isOn = false;
        LightPriceText.text = string.Empty;
        LightPrice = 0;
        // EditAddress clears the customer fields again and shows the editor, so Sumbit will refuse
        // until details are confirmed again.
        EditAddress();
        OrderWindows.gameObject.SetActive(false);
        PlanWindows.gameObject.SetActive(true);
    }

    /// <summary>
    /// Destroys every row of the given list. Destroy is deferred to the end of the frame, so
    /// DetachChildren is what empties childCount at once; without it, totals computed in the same
    /// frame would still count the old rows.
    /// </summary>
    void ClearList(RectTransform List)
    {
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }

    #endregion

    #region 下单界面常用事件
    //辅助费用是否为空。
    public void OtherEndEdit(InputField inputField)
    {
        // An emptied fee field goes back to "0" so the float.Parse calls in the totals do not
        // throw.
        if (inputField.text == string.Empty)
        {
            inputField.text = "0";
        }
        CalculateTotal();
        ForecastTotal();
    }

    //辅助费用输入时格式判断。
    public void OtherEdit(InputField inputField)
    {

        // Keeps at most two decimal places. Example: "12.345" has the dot at index 2, which is
        // below length 6 minus 2, so Substring(0, 5) leaves "12.34"; "1.2" is left as it is.
        if (inputField.text.Contains(".") && inputField.text.IndexOf(".") < inputField.text.Length - 2)
        {
            inputField.text = inputField.text.Substring(0, inputField.text.IndexOf(".") + 3);
        }
        // Drops one leading zero unless a dot follows it: "05" becomes "5", "0.5" stays. A single
        // call removes only one zero, so "005" becomes "05".
        if (inputField.text.Length > 1 && inputField.text.Substring(0, 1) == "0" && inputField.text.Substring(1, 1) != ".")
        {
            inputField.text = inputField.text.Remove(0, 1);
        }
    }

    //显示产品详细信息方法
    void ShowProduct(Button Btn)
    {
        // Linear search for the first product whose Title equals the clicked row's ProductNumber;
        // the button's parent must carry the OrderProduct component.
        foreach (string Id in GlobeClass.Products.Keys)
        {
            ProductData data = GlobeClass.Products[Id];
            if (data.Title == Btn.transform.parent.GetComponent<OrderProduct>().ProductNumber)
            {
                string Title = data.Title;
                string _Size = data.Size;
                string Caption = string.Empty;
                if (!string.IsNullOrEmpty(Title))
                {
                    Caption = "产品编号：" + Title + "        ";
                }
                if (!string.IsNullOrEmpty(_Size))
                {
                    Caption = Caption + "产品尺寸：" + _Size;
                }
                bool isBJQ = false;
                // Products whose type contains "bjq" are flagged so the preview can display them
                // differently.
                if (data.ProductType.Contains("bjq"))
                {
                    isBJQ = true;
                }
                string Link = "file://" + GlobeClass.EscapeURL(data.BigImage);
                uguiShowProduct.Show(Link, Caption, isBJQ);
                break;

            }
        }
    }

    //显示场景效果图
    public void ShowSceneImage()
    {
        // Uses the image file inside the folder recorded by SetOrderInformation.
        uguiShowProduct.Show("file://" + GlobeClass.EscapeURL(PlanPath + "/SceneImage.jpg"), "场景编号：" + SceneNumber, false);
    }

    #endregion

    #region 下单核心方法
    /// <summary>
    /// Records the plan path, scene number and size before the coroutine starts; GetLightPrice
    /// inside CreatOrder reads SceneNumber, so this order of steps is required.
    /// </summary>
    public void SetOrderInformation(string _PlanName, string _Size, string _SceneNumber, string _PlanPath)
    {
        PlanPath = _PlanPath;
        SceneNumber = _SceneNumber;
        Size.text = "尺寸：" + _Size;
        sceneSize = _Size;
        StartCoroutine(CreatOrder(_PlanName, _PlanPath));
    }

    /// <summary>
    /// Builds the order list: shows a waiting box, loads the scene image, clears old rows, resolves
    /// the light-panel price, then creates one row per paving.xml entry and finally totals and
    /// opens the order window.
    /// </summary>
    IEnumerator CreatOrder(string planName, string planPath)
    {
        UguiWaitingBox.Show("信息采集中...");
        // Yields one frame so the waiting box can appear before the file loads start.
        yield return null;

        WWW LoadTexture = new WWW("file://" + GlobeClass.EscapeURL(planPath + "/SceneImage.jpg"));
        yield return LoadTexture;
        if (string.IsNullOrEmpty(LoadTexture.error))
        {
            int width = 200;
            // Scales to a fixed width of 200 and keeps the aspect ratio; a 1024x768 image gives a
            // height of 768 * 200 / 1024 = 150.
            int height = Mathf.FloorToInt(LoadTexture.texture.height * 200f / LoadTexture.texture.width);
            SceneImage.sprite = GlobeClass.CreatSprite(LoadTexture.texture,width, height);
        }

        ClearList(ProductList);


        // The price table is loaded once and reused; GetPrice and GetLightPrice both depend on it
        // being non-null.
        if (GlobeClass.SceneModePrice == null)
        {
            GlobeClass.GetSceneModePrice();
        }
        LightPrice = GetLightPrice();
        // A zero light price hides the toggle and switches it off, so CalculateTotal and
        // ForecastTotal leave the light price out.
        if (LightPrice != 0)
        {
            LightToggle.gameObject.SetActive(true);
            LightToggle.isOn = true;
            LightPriceText.text = "灯板价格：" + LightPrice.ToString("0.00");
        }
        else
        {
            LightToggle.isOn = false;
            LightToggle.gameObject.SetActive(false);
        }
        string xmlpath = planPath + "/paving.xml";
        XmlDocument XDT = new XmlDocument();
        XDT.Load(xmlpath);
        // Each child of the note root must carry productnumber, scenenumber and modetype
        // attributes; a missing one throws on its Value access.
        XmlNodeList nodes = XDT.SelectSingleNode("note").ChildNodes;
        foreach (XmlNode node in nodes)
        {
            string ProductNumber = node.Attributes["productnumber"].Value;
            foreach (string key in GlobeClass.Products.Keys)
            {
                ProductData data = GlobeClass.Products[key];
                // Only the first product with a matching Title makes a row, because of the break
                // below; entries with no matching product add nothing.
                if (data.Title == ProductNumber)
                {
                    GameObject go = Instantiate(Resources.Load("Order/OrderProductBase")) as GameObject;
                    // ShowProduct finds the data again by matching the row's ProductNumber against
                    // Title.
                    go.name = ProductNumber;

                    go.GetComponent<OrderProduct>().ProductNumber = ProductNumber;
                    go.GetComponent<OrderProduct>().SceneNumber = node.Attributes["scenenumber"].Value;
                    go.GetComponent<OrderProduct>().ModeType = BJQType.GetTypeString((BJQType.StringToBMType(node.Attributes["modetype"].Value)));

                    go.transform.SetParent(ProductList, false);



                    // The price key is scene number plus raw mode type, upper-cased, and the
                    // product's Price string is passed as the attribute name to read from that
                    // node.
                    go.transform.FindChild("PriceInputField").GetComponent<InputField>().text = GetPrice((go.GetComponent<OrderProduct>().SceneNumber + node.Attributes["modetype"].Value).ToUpper(), data.Price);

                    go.transform.FindChild("ModeType").GetComponent<Text>().text = go.GetComponent<OrderProduct>().SceneNumber + "\n" + go.GetComponent<OrderProduct>().ModeType;
                    go.transform.FindChild("ProductText").GetComponent<Text>().text = "编号：" + data.Title;
                    // Thumbnails load one at a time; a failed load leaves the prefab's default
                    // image.
                    LoadTexture = new WWW("file://" + GlobeClass.EscapeURL(data.MinImage));
                    yield return LoadTexture;
                    if (string.IsNullOrEmpty(LoadTexture.error))
                    {
                        go.transform.Find("ProductImage").GetComponent<Image>().sprite = GlobeClass.CreatSprite(LoadTexture.texture,60, 60);
                    }
                    // Any later price edit on the row recomputes both the order total and the
                    // estimate.
                    go.GetComponent<OrderProduct>().PriceChange += CalculateTotal;
                    go.GetComponent<OrderProduct>().PriceChange += ForecastTotal;

                    go.transform.FindChild("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += ShowProduct;

                    go.transform.FindChild("DeletePanel/DeleteBtn").GetComponent<ButtonClick>().ButtonOnClick += DeleteProduct;
                    break;

                }
            }
        }

        // Waits one more frame before totalling, so the new rows and their values are in place
        // when CalculateTotal reads them.
        yield return null;
        CalculateTotal();
        UguiWaitingBox.Close();
        OrderWindows.gameObject.SetActive(true);
    }
    /// <summary>
    /// The toggle only decides whether LightPrice is counted, so both totals are recomputed from
    /// the current state.
    /// </summary>
    public void LightChangeValue(Toggle Tog)
    {
        CalculateTotal();
        ForecastTotal();
    }
    /// <summary>
    /// Returns the attribute named ProductType on the node keyed by Type, times PriceRatio, with
    /// two decimals. Example: attribute "120" with PriceRatio 1.5 gives "180.00". An unknown key
    /// gives "0" and a missing attribute "0.00"; a non-numeric attribute throws in float.Parse.
    /// </summary>
    public string GetPrice(string Type, string ProductType)
    {
        if (GlobeClass.SceneModePrice.Contains(Type))
        {
            XmlNode xn = (XmlNode)GlobeClass.SceneModePrice[Type];
            float Price = xn.Attributes[ProductType] != null ? float.Parse(xn.Attributes[ProductType].Value) : 0;
            return (Price * PriceRatio).ToString("0.00");
        }
        else
        {
            return "0";
        }
    }


    /// <summary>
    /// Same lookup as GetPrice, but keyed by the upper-cased scene number alone and reading the
    /// "price" attribute; the value is returned unrounded.
    /// </summary>
    public float GetLightPrice()
    {
        if (GlobeClass.SceneModePrice.Contains(SceneNumber.ToUpper()))
        {
            XmlNode xn = (XmlNode)GlobeClass.SceneModePrice[SceneNumber.ToUpper()];
            float Price = xn.Attributes["price"] != null ? float.Parse(xn.Attributes["price"].Value) : 0;
            return Price * PriceRatio;
        }
        else
        {
            return 0;
        }
    }


    /// <summary>
    /// 计算总合合计方法
    /// </summary>
    public void CalculateTotal()
    {
        // Adds every row price, the light price when its toggle is on, and the three fees.
        // Example: rows 300, light 50 on, fees 10, 20 and 0 give "380.00", and OrderTotal becomes
        // 380.
        float Sum = GetProductTotal();
        if (LightToggle.isOn)
        {
            Sum += LightPrice;
        }
        Sum += float.Parse(OtherExpenses.text) + float.Parse(InstallationInput.text) + float.Parse(LogisticsInput.text);
        Total.text = Sum.ToString("0.00");
        OrderTotal = Sum;
    }


    /// <summary>
    /// Sums the Price field of every current row; each child of the list must have an OrderProduct
    /// component.
    /// </summary>
    public float GetProductTotal()
    {
        float T = 0;
        for (int i = 0; i < ProductList.childCount; i++)
        {
            T += ProductList.GetChild(i).GetComponent<OrderProduct>().Price;
        }
        return T;
    }

    void ForecastTotal()
    {
        // The estimate is shown only when both dimension fields differ from the text "0" and
        // OrderTotal is non-zero; otherwise it is blanked.
        if (JSQWidth.text != "0" && JSQHeight.text != "0" && OrderTotal != 0)
        {
            if (LightToggle.isOn)
            {
                // GlobeClass.JSTotal turns the scene size, product total, width and height into a
                // base figure, to which the three fees and the light price are added.
                JSQTotal.text = (GlobeClass.JSTotal(sceneSize, GetProductTotal(), float.Parse(JSQWidth.text), float.Parse(JSQHeight.text)) + float.Parse(OtherExpenses.text) + float.Parse(InstallationInput.text) + float.Parse(LogisticsInput.text) + LightPrice).ToString("0.00");
            }
            else
            {
                JSQTotal.text = (GlobeClass.JSTotal(sceneSize, GetProductTotal(), float.Parse(JSQWidth.text), float.Parse(JSQHeight.text)) + float.Parse(OtherExpenses.text) + float.Parse(InstallationInput.text) + float.Parse(LogisticsInput.text)).ToString("0.00");
            }
        }
        else
        {
            JSQTotal.text = string.Empty;
        }
    }





    /// <summary>
    /// 设置价格锁选项
    /// </summary>
    /// <param name="Tog"></param>
    public void ChangeLock(Toggle Tog)
    {
        // Copies the toggle state to the rows present at the time of the call.
        for (int i = 0; i < ProductList.childCount; i++)
        {
            ProductList.GetChild(i).GetComponent<OrderProduct>().PriceLock = Tog.isOn;
        }
    }

    //计算结构件输入失去焦点时判断。
    public void JSQEnd(InputField IField)
    {
        // Same empty-to-"0" rule as the fee fields, so ForecastTotal can parse the dimensions.
        if (IField.text == string.Empty)
        {
            IField.text = "0";
        }
        // Removes one leading zero, including before a dot: "0.5" becomes ".5".
        if (IField.text.Length > 1 && IField.text.Substring(0, 1) == "0")
        {
            IField.text = IField.text.Remove(0, 1);
        }
        ForecastTotal();
    }
    #endregion

    #region 地址相关功能
    /// <summary>
    /// The selected toggle is made non-interactable so a click cannot switch it off again; its
    /// GameObject name becomes the shipping code that Sumbit sends.
    /// </summary>
    public void ChangeWay(Toggle Tog)
    {
        Tog.interactable = !Tog.isOn;
        if (Tog.isOn)
        {
            Way = Tog.name;
        }
    }
    #endregion

    #region 产品管理常用事件
    /// <summary>
    /// 操作删除产品Toggle方法。
    /// </summary>
    /// <param name="Tog"></param>
    public void SwitchDeleteProduct(Toggle Tog)
    {
        // Shows or hides the DeletePanel on each row and changes the switch's resting colour to
        // match.
        if (Tog.isOn)
        {
            Tog.GetComponent<ColorAnim>().NormalColor = Color.white;
            for (int i = 0; i < ProductList.childCount; i++)
            {
                ProductList.GetChild(i).FindChild("DeletePanel").gameObject.SetActive(true);
            }
        }
        else
        {
            Tog.GetComponent<ColorAnim>().NormalColor = Color.black;
            for (int i = 0; i < ProductList.childCount; i++)
            {
                ProductList.GetChild(i).FindChild("DeletePanel").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Needs the button to sit two levels below the row root, because the row is found as the
    /// button's parent.parent.
    /// </summary>
    void DeleteProduct(Button Btn)//删除单个产品方法。
    {
        UguiMessageBox.Show("提示", "您确定要从列表中删除该产品吗？", UguiMessageButtonStyle.OkAndCanel, (Ubtn) =>
        {
            if (Ubtn == UguiMessageButton.Ok)
            {
                // The row is detached before Destroy so the following CalculateTotal no longer
                // counts it, even though Destroy runs later in the frame.
                Btn.transform.parent.parent.parent = null;
                Destroy(Btn.transform.parent.parent.gameObject);
                CalculateTotal();
            }
        });

    }

    #endregion

    #region 收货相关方法

    //保存收货地址方法。
    public void AddCustomer()
    {
        // Name, phone and address must all be non-empty; the first empty one produces its own
        // prompt and stops the save.
        if (NameInput.text != string.Empty)
        {
            if (PhoneInput.text != string.Empty)
            {
                if (AddressInput.text != string.Empty)
                {
                    UguiMessageBox.Show("提示", "是否将信息添加到客户列表？", UguiMessageButtonStyle.OkAndCanel, (Ubtn) =>
                    {
                        // Either button applies the details locally and switches to the read-only
                        // view; only Ok also posts them to the server as a new customer.
                        CustomerName = NameInput.text;
                        CustomerPhone = PhoneInput.text;
                        CustomerAddress = AddressInput.text;
                        AddressText.text = "姓名：" + NameInput.text + "    联系电话：" + PhoneInput.text + "\n地址：" + AddressInput.text;
                        AddressEdit.SetActive(false);
                        AddressInformation.SetActive(true);
                        if (Ubtn == UguiMessageButton.Ok)
                        {
                            StartCoroutine(AddCustomer(CustomerName, CustomerPhone, CustomerAddress));
                        }

                    });
                }
                else
                {
                    UguiMessageBox.Show("提示", "请输入地址");
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "请输入联系电话");
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "请输入姓名");
        }

    }

    /// <summary>
    /// Posts an addcustomer form for the signed-in user. The reply is split on '*': "1" is success,
    /// "-1" shows the server text in the second part, anything else gives a generic failure.
    /// </summary>
    IEnumerator AddCustomer(string cName, string cPhone, string cAddress)
    {
        UguiWaitingBox.Show("添加客户中...");
        yield return null;
        WWWForm message = new WWWForm();
        message.AddField("a", "addcustomer");
        message.AddField("username", UserDataHelper.User_Name);
        message.AddField("customername", cName);
        message.AddField("customerphone", cPhone);
        message.AddField("customeraddress", cAddress);

        WWW NetworkObject = new WWW(GlobeClass.NetworkApi, message);
        yield return NetworkObject;
        UguiWaitingBox.Close();
        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            string[] Relust = NetworkObject.text.Split(new char[] { '*' });
            switch (Relust[0])
            {
                case "1":
                    UguiMessageBox.Show("提示", "客户添加成功");
                    break;
                case "-1":
                    UguiMessageBox.Show("提示", Relust[1]);
                    break;
                default:
                    UguiMessageBox.Show("提示", "系统故障，请重试");
                    break;
            }
        }
        else
        {
            // A network error offers a retry that restarts this coroutine with the same arguments.
            UguiMessageBox.Show("提示", "添加失败，是否重试？", UguiMessageButtonStyle.OkAndCanel, (Ubtn) =>
            {
                if (Ubtn == UguiMessageButton.Ok)
                {
                    StartCoroutine(AddCustomer(cName, cPhone, cAddress));
                }
            });
        }
    }


    /// <summary>
    /// Clears the stored customer and shows the editor; hiding AddressInformation is what makes
    /// Sumbit refuse until details are confirmed again.
    /// </summary>
    public void EditAddress()
    {
        CustomerName = string.Empty;
        CustomerPhone = string.Empty;
        CustomerAddress = string.Empty;
        AddressInformation.SetActive(false);
        AddressEdit.SetActive(true);
    }

    public void SelectCustomer()
    {
        // The viewer's result array is read as name, phone and address at indexes 0, 1 and 2.
        CustomerViewer.Show((Results) =>
        {
            SetAddress(Results[0], Results[1], Results[2]);

        });
    }

    /// <summary>
    /// Stores the customer and shows the read-only view; an active AddressInformation is what
    /// Sumbit checks as confirmed details.
    /// </summary>
    public void SetAddress(string cName, string cPhone, string cAddress)
    {
        CustomerName = cName;
        CustomerPhone = cPhone;
        CustomerAddress = cAddress;
        AddressText.text = "姓名：" + cName + "    联系电话：" + cPhone + "\n地址：" + cAddress;
        AddressEdit.SetActive(false);
        AddressInformation.SetActive(true);
    }
    #endregion

    #region 订单相关功能
    public void Sumbit()
    {
        // Checks run in order: confirmed customer, at least one row, then a confirmation prompt
        // only when the total is exactly zero.
        if (AddressInformation.activeSelf)
        {
            if (ProductList.childCount != 0)
            {
                if (OrderTotal == 0)
                {
                    UguiMessageBox.Show("提示", "该订单合计为‘0’，确定要提交吗？", UguiMessageButtonStyle.OkAndCanel, (Ubtn) =>
                    {
                        if (Ubtn == UguiMessageButton.Ok)
                        {
                            StartCoroutine("SumbitNetWork");
                        }
                    });
                }
                else
                {
                    StartCoroutine("SumbitNetWork");
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "请至少选择一个产品");
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "请确定收货信息");
        }
    }

    /// <summary>
    /// Serialises the rows, reads the plan's image and paving file, and posts the whole order as
    /// one form.
    /// </summary>
    IEnumerator SumbitNetWork()
    {
        UguiWaitingBox.Show("提交订单中...");
        yield return null;
        string ProductText = string.Empty;
        // Each row becomes product*scene*mode*price*note, with rows joined by '$'; two rows give
        // "A*S1*M1*10.00*x$B*S1*M2*5.00*y".
        for (int i = 0; i < ProductList.childCount; i++)
        {
            OrderProduct OP = ProductList.GetChild(i).GetComponent<OrderProduct>();
            ProductText = ProductText + OP.ProductNumber + "*" + OP.SceneNumber + "*" + OP.ModeType + "*" + OP.Price.ToString("0.00") + "*" + OP.Note;
            if (i != ProductList.childCount - 1)
            {
                ProductText += "$";
            }
        }
        // Both files are read from the folder set by SetOrderInformation; a missing file throws
        // here and the coroutine stops.
        byte[] ImageByte = File.ReadAllBytes(PlanPath + "/SceneImage.jpg");
        byte[] pavingByte = File.ReadAllBytes(PlanPath + "/paving.xml");
        WWWForm message = new WWWForm();

        message.AddField("a", "orderadd");
        message.AddField("scene_number", SceneNumber);
        message.AddField("panel", LightToggle.isOn ? "1" : "0");
        message.AddBinaryData("post", ImageByte);
        message.AddBinaryData("paving", pavingByte, "paving.xml");
        message.AddField("pro", ProductText);

        message.AddField("shipping", Way);


        message.AddField("other", OtherExpenses.text);
        message.AddField("logistics", LogisticsInput.text);
        message.AddField("anzhuang", InstallationInput.text);
        message.AddField("remaks", NoteInput.text);
        message.AddField("sname", CustomerName);
        message.AddField("saddress", CustomerAddress);
        message.AddField("stel", CustomerPhone);
        message.AddField("jswidth", JSQWidth.text);
        message.AddField("jsheight", JSQHeight.text);
        message.AddField("jstotal", JSQTotal.text);
        message.AddField("total", OrderTotal.ToString("0.00"));
        message.AddField("username", UserDataHelper.User_Name);
        message.AddField("ewm", QRId);

        WWW NetworkObject = new WWW(GlobeClass.NetworkApi, message);
        yield return NetworkObject;
        UguiWaitingBox.Close();
        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            // Same reply format as the customer call; on "1" the second part is the order number,
            // and the window is closed and reset.
            string[] Relust = NetworkObject.text.Split(new char[] { '*' });
            switch (Relust[0])
            {
                case "1":
                    UguiMessageBox.Show("提示", "订单提交成功。\n订单编号是：" + Relust[1]);
                    CloseOrderWindows();
                    break;
                case "-1":
                    UguiMessageBox.Show("提示", Relust[1]);
                    break;
                default:
                    UguiMessageBox.Show("提示", "系统故障，请重试");
                    break;
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "网络连接错误，请重试");
        }
    }


    #endregion

    #region 添加产品功能
    public void ShowAddProduct()
    {
        // Turns the delete switch off before the product picker opens.
        DeleteProductSwitch.isOn = false;
        // The names of the rows already in the list are passed to the viewer, which keys them in a
        // Hashtable. Two rows of one product share a name and give one entry.
        Hashtable SelectList = new Hashtable();
        for (int i = 0; i < ProductList.childCount; i++)
        {
            SelectList[ProductList.GetChild(i).name] = null;
        }
        ProductViewer.Show(SelectList, AddProductInList);
    }

    void AddProductInList(ArrayList SelectProducts)
    {
        StartCoroutine(CreatProduct(SelectProducts));

    }

    /// <summary>
    /// Adds one row per selected id that exists in GlobeClass.Products; unknown ids are ignored.
    /// </summary>
    IEnumerator CreatProduct(ArrayList SelectProducts)
    {
        UguiWaitingBox.Show("添加中...");
        yield return null;

        for (int i = 0; i < SelectProducts.Count; i++)
        {
            string ProductId = SelectProducts[i].ToString();

            if (GlobeClass.Products.ContainsKey(ProductId))
            {
                ProductData data = GlobeClass.Products[ProductId];
                // Products under UserProductPid are skipped. Rows added here get only the product
                // number, no scene, mode or price from the table.
                if (data.ParentId != GlobeClass.UserProductPid)
                {
                    GameObject go = Instantiate(Resources.Load("Order/OrderProductBase")) as GameObject;
                    // These rows are named by product id, while rows from CreatOrder are named by
                    // product number, so the names passed to the viewer can be of either kind.
                    go.name = ProductId;
                    go.GetComponent<OrderProduct>().ProductNumber = data.Title;

                    go.transform.SetParent(ProductList, false);

                    go.transform.FindChild("ProductText").GetComponent<Text>().text = "编号：" + data.Title + "\n规格：" + data.Size;
                    WWW LoadTexture = new WWW("file://" + GlobeClass.EscapeURL(data.MinImage));
                    yield return LoadTexture;
                    if (string.IsNullOrEmpty(LoadTexture.error))
                    {
                        go.transform.Find("ProductImage").GetComponent<Image>().sprite = GlobeClass.CreatSprite(LoadTexture.texture,60, 60);
                    }
                    go.GetComponent<OrderProduct>().PriceChange += CalculateTotal;
                    go.GetComponent<OrderProduct>().PriceChange += ForecastTotal;

                    go.transform.FindChild("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += ShowProduct;

                    go.transform.FindChild("DeletePanel/DeleteBtn").GetComponent<ButtonClick>().ButtonOnClick += DeleteProduct;

                }


            }
        }

        UguiWaitingBox.Close();
        // Zero is the bottom of a vertical scroll, so the list ends scrolled to the newly added
        // rows.
        ProductScrollRect.verticalNormalizedPosition = 0;
    }
    #endregion

    #region 保存方案到相册
    public void SaveToPicture()
    {
        ImagePicker IP = gameObject.AddComponent<ImagePicker>();
        // The image name is the last path segment plus "SceneImage"; a plan path ending in "/P01"
        // gives "P01SceneImage".
        string ImageName = PlanPath.Split(new char[] { '/' })[PlanPath.Split(new char[] { '/' }).Length - 1] + "SceneImage";
        if (IP.SaveImage(PlanPath + "/SceneImage.jpg", ImageName))
        {
            UguiMessageBox.Show("提醒", "您的方案效果图已经保存到相册");
        }
        else
        {
            UguiMessageBox.Show("提示", "保存失败，请重试");
        }
    }

    #endregion

    #region 通过二维码获取客户资料
    /// <summary>
    /// Fills the customer from the QR result and also copies its rem attribute into the order note;
    /// a missing node or attribute throws inside the callback.
    /// </summary>
    public void Add_Address()
    {
        QRCodeValidationView.Show(AddUrl, (Result) =>
        {
            XmlDocument XML = new XmlDocument();
            XML.LoadXml(Result);
            XmlNode xn = XML.SelectSingleNode("note/xml");
            SetAddress(xn.Attributes["name"].Value, xn.Attributes["tel"].Value, xn.Attributes["address"].Value);
            NoteInput.text = xn.Attributes["rem"].Value;

        });
    }
    #endregion

    #region 通过扫描二维码绑定用户关系
    /// <summary>
    /// Only opens the validation view with BindingUrl; nothing on this controller changes
    /// afterwards.
    /// </summary>
    public void Binding_User()
    {
        QRCodeValidationView.Show(BindingUrl);
    }
    #endregion
}
