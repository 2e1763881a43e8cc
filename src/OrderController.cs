/*
 * Runs an order window built from a saved plan folder that holds SceneImage.jpg and paving.xml.
 * CreatOrder adds one prefab row per paving entry, priced from GlobeClass.SceneModePrice and
 * scaled by PriceRatio. Each row's PriceChange event and the expense fields feed CalculateTotal,
 * which writes the Total text and OrderTotal, and ForecastTotal, which reads OrderTotal with the
 * JSQ width and height. Customer details are typed, picked from a list or read from a QR-code
 * result, and count as confirmed once AddressInformation is active. Sumbit checks them, and
 * SumbitNetWork posts the order to GlobeClass.NetworkApi and parses a '*'-separated reply.
 */
using UnityEngine;
using UnityEngine.UI;
using ElicitIce;
using System.Collections;
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;

public class OrderController : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to run Awake; later instances leave it pointing at the first.
	/// </summary>
	public static OrderController Init;
	public RectTransform UIWindows;
	public RectTransform OrderWindows;
	public RectTransform OrderUI;
	public Toggle IsLock;
	public OrderPaving PavingInit;
	private Image SceneImage;
	private RectTransform ProductList;
	private ScrollRect ProductScrollRect;
	private Toggle DeleteProductSwitch;
	private InputField InstallationInput;
	private InputField LogisticsInput;
	private InputField OtherExpenses;
	private Text Total;
	private InputField NameInput;
	private InputField PhoneInput;
	private InputField AddressInput;
	private InputField NoteInput;
	private Text AddressText;
	private GameObject AddressEdit;
	private GameObject AddressInformation;
	private Text Size;
	private InputField JSQWidth;
	private InputField JSQHeight;
	private Text JSQTotal;
	private Toggle LightToggle;
	private Text LightPriceText;
	/// <summary>
	/// These three customer fields are filled by AddCustomer or SetAddress and cleared by
	/// EditAddress and CloseOrderWindows. SumbitNetWork sends them as sname, stel and saddress.
	/// </summary>
	public string CustomerName;
	public string CustomerPhone;
	public string CustomerAddress;
	/// <summary>
	/// Holds the last value written by CalculateTotal. ForecastTotal and Sumbit both treat 0 as a
	/// special case.
	/// </summary>
	public float OrderTotal;
	//添加地址
	public string AddUrl=string.Empty;
	//登录
	public string BindingUrl = string.Empty;
	//二维码编号
	public string QRId = string.Empty;
	//价格系数
	public float PriceRatio = 1;
	/// <summary>
	/// Filled from GetLightPrice in CreatOrder and added to totals only while LightToggle is on.
	/// </summary>
	private float LightPrice;
	/// <summary>
	/// The plan folder given to SetOrderInformation, read later by ShowSceneImage, SumbitNetWork,
	/// ShowPaving and SaveToPicture.
	/// </summary>
	private string PlanPath=string.Empty;
	/// <summary>
	/// Holds the name of the last toggle turned on in ChangeWay; it is posted as "shipping".
	/// </summary>
	public string Way = "0";

	void Awake()
	{
		if (Init == null)
		{
			Init = this;
		}
	}

	void Start()
	{
		// All paths are relative to OrderWindows. If a child is renamed in the hierarchy,
		// FindChild returns null and GetComponent throws, so Start must succeed before any other
		// method here runs.
		SceneImage = OrderWindows.FindChild("Product/SceneImage").GetComponent<Image>();
		ProductList = OrderWindows.FindChild("Product/ProductPanel/Viewport/List").GetComponent<RectTransform>();
		ProductScrollRect = OrderWindows.FindChild("Product/ProductPanel").GetComponent<ScrollRect>();
		InstallationInput = OrderWindows.FindChild("Other/Installation/InstallationInputField").GetComponent<InputField>();
		LogisticsInput = OrderWindows.FindChild("Other/Logistics/LogisticsInputField").GetComponent<InputField>();
		OtherExpenses = OrderWindows.FindChild ("Other/Expenses/ExpensesInputField").GetComponent<InputField> ();
		Total = OrderWindows.FindChild("Total/TotalText").GetComponent<Text>();
		NameInput = OrderWindows.FindChild("Other/Address/AddressEditor/NameInputField").GetComponent<InputField>();
		PhoneInput = OrderWindows.FindChild("Other/Address/AddressEditor/PhoneInputField").GetComponent<InputField>();
		AddressInput = OrderWindows.FindChild("Other/Address/AddressEditor/AddressInputField").GetComponent<InputField>();
		NoteInput = OrderWindows.FindChild ("Other/NoteInputField").GetComponent<InputField> ();
		AddressText = OrderWindows.FindChild("Other/Address/AddressInformation/AddressText").GetComponent<Text>();
		AddressEdit = OrderWindows.FindChild("Other/Address/AddressEditor").gameObject;
		AddressInformation = OrderWindows.FindChild("Other/Address/AddressInformation").gameObject;
		Size = OrderWindows.FindChild("Product/SizeText").GetComponent<Text>();
		JSQWidth = OrderWindows.FindChild ("JSQ/WidthInputField").GetComponent<InputField> ();
		JSQHeight = OrderWindows.FindChild ("JSQ/HeightInputField").GetComponent<InputField> ();
		JSQTotal = OrderWindows.FindChild ("JSQ/Total").GetComponent<Text> ();
		LightToggle = OrderWindows.Find ("Other/Light/Toggle").GetComponent<Toggle> ();
		LightPriceText = OrderWindows.Find ("Other/Light/Toggle/Label").GetComponent<Text> ();
		// The expense fields start at "0" because CalculateTotal and ForecastTotal pass them
		// straight to float.Parse, which throws on empty text.
		OtherExpenses.text = "0";
		InstallationInput.text = "0";
		LogisticsInput.text = "0";
	}

	//关闭订单窗口
	public void CloseOrderWindows()
	{
		SceneImage.sprite = null;
		// Clears the rows before the window is hidden, so the next CreatOrder starts from an empty
		// list.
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
		OrderTotal =0;
		Size.text = string.Empty;
		JSQWidth.text = "0";
		JSQHeight.text = "0";
		JSQTotal.text = string.Empty;
		LightToggle.isOn = false;
		LightPriceText.text=string.Empty;
		LightPrice = 0;
		// Switches back to the editor panel, so the next order has no confirmed address until one
		// is set again; Sumbit requires one.
		EditAddress();
		OrderWindows.gameObject.SetActive(false);
		OrderUI.gameObject.SetActive(false);
		UIWindows.gameObject.SetActive(true);
	}

	//清空Transform下的所有子项
	private void ClearList(RectTransform List)
	{
		// Destroy only takes effect at the end of the frame, so childCount stays fixed during this
		// loop and each index stays valid.
		for (int i = 0; i < List.childCount; i++)
		{
			Destroy(List.GetChild(i).gameObject);
		}
		// Detaching now empties the list at once, so childCount reads made in the same frame, such
		// as in GetProductTotal, skip the doomed rows.
		List.DetachChildren();
		// Frees the row textures and sprites that are no longer referenced.
		Resources.UnloadUnusedAssets();
	}
	//额外支出结束编辑
	public void OtherEndEdit(InputField inputField)
	{
		// An emptied field goes back to "0" so the totals can parse it.
		if (inputField.text == string.Empty)
		{
			inputField.text = "0";
		}
		CalculateTotal ();
		ForecastTotal ();
	}
	//额外支出编辑
	public void OtherEdit(InputField inputField)
	{
		// Keeps at most two digits after the point. For "12.345" the point is at 2, which is less
		// than 5 − 2 = 3, so the text becomes Substring(0, 5) = "12.34". For "12.3" the test 2 < 2
		// fails, so the text is kept.
		if(inputField.text.Contains(".")&&(inputField.text.IndexOf(".")<inputField.text.Length-2))
		{
			inputField.text = inputField.text.Substring(0, inputField.text.IndexOf(".") + 3);
		}
		// Removes one leading zero unless a point follows. "05" becomes "5" and "0.5" stays; "005"
		// only becomes "05" on this call.
		if(inputField.text.Length>1&&inputField.text.Substring(0,1)=="0"&&inputField.text.Substring(1,1)!=".")
		{
			inputField.text = inputField.text.Remove(0,1);
		}
	}
	//显示产品
	private void ShowProduct(Button Btn)
	{
		// Compares each product's Title with the clicked row's ProductNumber. The first match is
		// shown; if nothing matches, nothing is shown.
		foreach (string Key in GlobeClass.Products.Keys)
		{
			ProductData data = GlobeClass.Products[Key];
			if (data.Title == Btn.transform.parent.GetComponent<OrderProduct>().ProductNumber)
			{
				string Number = data.Title;
				string Size = data.Size;
				string Comment = string.Empty;
				if (!string.IsNullOrEmpty(Number))
				{
					Comment = "产品编号：" + Number + "        ";
				}
				if (!string.IsNullOrEmpty(Size))
				{
					Comment += "产品尺寸：" + Size;
				}
				//判断背景墙
				bool BJQ = false;
				// The flag passed to uguiShowProduct.Show is true when the product type contains
				// "bjq".
				if(data.ProductType.Contains("bjq"))
				{
					BJQ = true;
				}
				string imgUrl = "file://" + GlobeClass.EscapeURL(data.BigImage);
				uguiShowProduct.Show(imgUrl, Comment , BJQ);
				break;
			}
		}
	}

	//背景图弹窗
	public void ShowSceneImage()
	{
		uguiShowProduct.Show("file://" + GlobeClass.EscapeURL(this.PlanPath + "/SceneImage.jpg"), "场景编号：" + GlobeClass.OpenSceneName, false);
	}

	//创建订单
	public void SetOrderInformation(string _PlanName, string _PlanPath)
	{
		// PlanPath is stored before the coroutine starts, so the other methods read the same
		// folder that the rows come from.
		this.PlanPath = _PlanPath;
		StartCoroutine(CreatOrder(_PlanPath));
	}
	private IEnumerator CreatOrder(string planPath)
	{
		// Yielding one frame lets the waiting box appear before the file loads begin.
		UguiWaitingBox.Show("信息采集中...");
		yield return null;
		WWW LoadTexture = new WWW("file://" + GlobeClass.EscapeURL(planPath + "/SceneImage.jpg"));
		yield return LoadTexture;
		if (string.IsNullOrEmpty(LoadTexture.error))
		{
			// Scales the height so the sprite keeps its aspect ratio at a width of 200. For
			// example, 800×600 gives 600 × 200 / 800 = 150. If the load fails, the sprite is left
			// unchanged.
			int height = Mathf.FloorToInt(LoadTexture.texture.height * 200f / LoadTexture.texture.width);
			SceneImage.sprite = GlobeClass.CreatSprite(LoadTexture.texture, 200, height);
		}

		Size.text = "尺寸：" + GlobeClass.OpenSceneSize;
		ClearList(ProductList);
		// The price table is loaded on first use; GetPrice and GetLightPrice call Contains on it.
		if (GlobeClass.SceneModePrice == null) {
			GlobeClass.GetSceneModePrice ();
		}
		// The light-board toggle is hidden when there is no light price. Otherwise it is shown,
		// switched on by default and labelled with the price.
		LightPrice = GetLightPrice ();
		if (LightPrice != 0) {
			LightToggle.gameObject.SetActive (true);
			LightToggle.isOn = true;
			LightPriceText.text = "灯板价格：" + (LightPrice).ToString ("0.00");
		} else {
			LightToggle.isOn = false;
			LightToggle.gameObject.SetActive (false);
		}
		XmlDocument XDT = new XmlDocument();
		// Expects a root "note" whose children each carry productnumber, scenenumber and modetype
		// attributes. A missing root or attribute throws and ends the coroutine before the window
		// is shown.
		XDT.Load(planPath+ "/paving.xml");
		XmlNodeList nodes = XDT.SelectSingleNode("note").ChildNodes;
		foreach (XmlNode node in nodes)
		{
			string ProductNumber = node.Attributes["productnumber"].Value;
			string ModeNumber = node.Attributes["scenenumber"].Value;
			// Each paving node gets at most one row, from the first product whose Title matches. A
			// node with no matching product adds nothing.
			foreach (string key in GlobeClass.Products.Keys)
			{
				ProductData data = GlobeClass.Products[key];
				if (data.Title == ProductNumber)
				{
					GameObject go = Instantiate(Resources.Load("Order/OrderProductBase")) as GameObject;
					// Rows built here are named by the product Title. ShowProduct matches the row's
					// ProductNumber against Title to find the product.
					go.name = ProductNumber;
					go.GetComponent<OrderProduct>().ProductNumber = ProductNumber;
					go.GetComponent<OrderProduct>().SceneNumber = ModeNumber;
					go.GetComponent<OrderProduct>().ModeType = BJQType.GetTypeString(BJQType.StringToBMType(node.Attributes["modetype"].Value));
					go.transform.SetParent(ProductList, false);
					// The table key is the scene number plus the raw modetype, upper-cased; for
					// example "a1" and "b" give "A1B". data.Price names the attribute to read on
					// that node.
					go.transform.FindChild("PriceInputField").GetComponent<InputField>().text = GetPrice((ModeNumber+node.Attributes["modetype"].Value).ToUpper(), data.Price);
					go.transform.FindChild("ModeType").GetComponent<Text>().text = ModeNumber +"\n"+ go.GetComponent<OrderProduct>().ModeType;
					go.transform.FindChild("ProductText").GetComponent<Text>().text = "编号：" + data.Title;
					// Each row waits for its own thumbnail, so a plan with n rows takes at least n
					// frames to build.
					LoadTexture = new WWW("file://"+GlobeClass.EscapeURL(data.MinImage));
					yield return LoadTexture;
					if (string.IsNullOrEmpty(LoadTexture.error))
					{
						go.transform.Find("ProductImage").GetComponent<Image>().sprite = GlobeClass.CreatSprite(LoadTexture.texture, 60, 60);
					}
					// Both handlers are attached, so editing a row price refreshes the total and
					// the forecast.
					go.GetComponent<OrderProduct>().PriceChange += new OrderProduct.PriceChangeEventHandler(CalculateTotal);
					go.GetComponent<OrderProduct>().PriceChange += new OrderProduct.PriceChangeEventHandler(ForecastTotal);
					go.transform.FindChild("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(ShowProduct);
					go.transform.FindChild("DeletePanel/DeleteBtn").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(DeleteProduct);
					break;
				}
			}
		}
		yield return null;
		// Runs after every row exists, so the first total covers the whole plan. ForecastTotal is
		// not called here.
		CalculateTotal();
		UguiWaitingBox.Close();
		OrderUI.gameObject.SetActive(true);
		OrderWindows.gameObject.SetActive(true);
	}
	//灯板改变
	public void LightChangeValue(Toggle Tog)
	{
		CalculateTotal ();
		ForecastTotal ();
	}
	/// <summary>
	/// Looks up the row Type in the table, then reads the attribute named by ProductType. A missing
	/// key returns "0"; a missing attribute gives "0.00". For example, attribute "120" with
	/// PriceRatio 1.5 gives "180.00".
	/// </summary>
	public string GetPrice(string Type, string ProductType) {
		if (GlobeClass.SceneModePrice.Contains (Type)) {
			XmlNode Node = (XmlNode)GlobeClass.SceneModePrice [Type];
			float price = Node.Attributes [ProductType] != null ? float.Parse (Node.Attributes [ProductType].Value) : 0;
			return (price * PriceRatio).ToString ("0.00");
		} else {
			return "0";
		}
	}
	/// <summary>
	/// Uses the same table, keyed by the upper-cased open scene name and its "price" attribute. It
	/// returns a float, 0 when either is missing.
	/// </summary>
	public float GetLightPrice() {
		string openScene = GlobeClass.OpenSceneName.ToUpper ();
		if (GlobeClass.SceneModePrice.Contains (openScene)) {
			XmlNode Node = (XmlNode)GlobeClass.SceneModePrice [openScene];
			float price = Node.Attributes ["price"]!=null?float.Parse (Node.Attributes ["price"].Value): 0;
			return price * PriceRatio;
		} else {
			return 0;
		}

	}
	//计算合计
	public void CalculateTotal()
	{
		// The sum is the rows, plus the light price if it is on, plus the three expense fields.
		// For example, rows of 100 and 50.5, light 30, installation 20 and logistics 10 give
		// 210.50. The local variable hides the field, hence this.Total below.
		float Total = GetProductTotal();
		if(LightToggle.isOn){
			Total += LightPrice;
		}
		Total = Total + float.Parse(OtherExpenses.text) + float.Parse(InstallationInput.text) + float.Parse(LogisticsInput.text);
		this.Total.text = Total.ToString("0.00");
		OrderTotal = Total;
	}
	//计算产品总价
	public float GetProductTotal()
	{
		float Total = 0;
		// Sums the Price of the OrderProduct on every child of the list.
		for (int i = 0; i < ProductList.childCount; i++)
		{
			Total = Total + ProductList.GetChild(i).GetComponent<OrderProduct>().Price;
		}
		return Total;
	}
	//显示编辑
	public void ChangeLock(Toggle Tog)
	{
		// Copies the toggle state to each existing row. CreatOrder and CreatProduct do not set
		// PriceLock on rows they add later.
		for(int i=0;i<ProductList.childCount;i++)
		{
			ProductList.GetChild (i).GetComponent<OrderProduct> ().PriceLock = Tog.isOn;
		}
	}

	//假设长宽输入
	public void JSQEnd(InputField IField){
		// Resets empty text to "0" and removes one leading zero, so "07" becomes "7", before the
		// forecast is refreshed.
		if (IField.text == string.Empty) {
			IField.text = "0";
		}
		if (IField.text.Length > 1 && IField.text.Substring (0, 1) == "0") {
			IField.text = IField.text.Remove (0, 1);
		}
		ForecastTotal ();
	}

	//预测合计
	void ForecastTotal(){
		// The forecast appears only when neither size field is exactly "0" and OrderTotal is
		// nonzero; otherwise it is cleared. GlobeClass.JSTotal gets the scene size, product total,
		// width and height, and the same extras as CalculateTotal are then added.
		if (JSQWidth.text != "0" && JSQHeight.text != "0" && OrderTotal != 0) {
			if (LightToggle.isOn) {
				JSQTotal.text = (GlobeClass.JSTotal (GlobeClass.OpenSceneSize, GetProductTotal (), float.Parse (JSQWidth.text), float.Parse (JSQHeight.text)) + float.Parse (OtherExpenses.text) + float.Parse (InstallationInput.text) + float.Parse (LogisticsInput.text) + LightPrice).ToString ("0.00");
			} else {
				JSQTotal.text = (GlobeClass.JSTotal (GlobeClass.OpenSceneSize, GetProductTotal (), float.Parse (JSQWidth.text), float.Parse (JSQHeight.text)) + float.Parse (OtherExpenses.text) + float.Parse (InstallationInput.text) + float.Parse (LogisticsInput.text)).ToString ("0.00");
			}
		} else {
			JSQTotal.text = string.Empty;
		}
	}

	/// <summary>
	/// A toggle that turns on becomes non-interactable and its name is stored in Way. It becomes
	/// interactable again when something else turns it off.
	/// </summary>
	public void ChangeWay(Toggle Tog){
		if (Tog.isOn) {
			Tog.interactable = false;
			Way = Tog.name;
		} else {
			Tog.interactable = true;
		}
	}

	/// <summary>
	/// Shows or hides the DeletePanel on each existing row; rows created later keep the prefab's
	/// state.
	/// </summary>
	public void SwitchDeleteProduct(Toggle Tog)
	{
		if (Tog.isOn)
		{
			for (int i = 0; i < ProductList.childCount; i++)
			{
				ProductList.GetChild(i).FindChild("DeletePanel").gameObject.SetActive(true);
			}
		}
		else
		{
			for (int i = 0; i < ProductList.childCount; i++)
			{
				ProductList.GetChild(i).FindChild("DeletePanel").gameObject.SetActive(false);
			}
		}
	}
	
	private void DeleteProduct(Button Btn)
	{
		UguiMessageBox.Show("提示", "您确定要从列表中删除该产品吗？", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) => {
			if (Ubtn == UguiMessageButton.Ok)
			{
				// Btn sits under DeletePanel, which sits under the row, so parent.parent is the
				// row. Detaching it before the deferred Destroy drops it from childCount, so the
				// CalculateTotal below no longer counts it.
				Btn.transform.parent.parent.parent = null;
				Destroy(Btn.transform.parent.parent.gameObject);
				CalculateTotal();
			}
		});
	}

	//添加客户
	public void AddCustomer()
	{
		// Name, phone and address are checked in that order, and the first empty one gets its own
		// prompt.
		if (NameInput.text != string.Empty)
		{
			if (PhoneInput.text != string.Empty)
			{
				if (AddressInput.text != string.Empty)
				{
					UguiMessageBox.Show("提示", "是否将信息添加到客户列表？", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) => {
						// These steps run for either button, so Cancel still confirms the address
						// for this order. Only Ok also saves the customer to the server.
						CustomerName = NameInput.text;
						CustomerPhone = PhoneInput.text;
						CustomerAddress = AddressInput.text;
						AddressText.text ="姓名："+NameInput.text+"    联系电话："+PhoneInput.text+"\n地址："+AddressInput.text;
						AddressEdit.SetActive(false);
						AddressInformation.SetActive(true);
						if (Ubtn == UguiMessageButton.Ok)
						{
							StartCoroutine (AddCustomer(CustomerName, CustomerPhone, CustomerAddress));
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

	private IEnumerator AddCustomer(string cName,string cPhone,string cAddress)
	{
		UguiWaitingBox.Show("添加客户中...");
		yield return null;
		WWWForm message = new WWWForm();
		message.AddField("a","addcustomer");
		message.AddField ("username", UserDataHelper.User_Name);
		message.AddField("customername",cName);
		message.AddField("customerphone",cPhone);
		message.AddField("customeraddress",cAddress);
		WWW NetworkObject = new WWW(GlobeClass.NetworkApi, message);
		yield return NetworkObject;
		UguiWaitingBox.Close();
		if (string.IsNullOrEmpty(NetworkObject.error))
		{
			// The reply is split on '*'. "1" means success and "-1" shows the second part, so that
			// reply must have text after a '*'. Anything else gets a generic message.
			string[] Relust = (NetworkObject.text).Split(new char[] { '*' });
			switch (Relust[0])
			{
				case "1":
					UguiMessageBox.Show("提示","客户添加成功");		
					break;
			case "-1":
				UguiMessageBox.Show ("提示", Relust [1]);
				break;
				default:
					UguiMessageBox.Show("提示", "系统故障，请重试");
					break;
			}
		}
		else {
			// On a network error the user is offered a retry with the same three values.
			UguiMessageBox.Show("提示", "添加失败，是否重试？", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) => {
				if (Ubtn == UguiMessageButton.Ok)
				{
					StartCoroutine(AddCustomer(cName, cPhone, cAddress));
				}
			});
		}
	}


	//编辑地址
	public void EditAddress()
	{
		// Clears the confirmed customer and shows the editor. The input fields keep their text so
		// it can be corrected.
		CustomerName =string.Empty;
		CustomerPhone=string.Empty;
		CustomerAddress=string.Empty;
		AddressInformation.SetActive(false);
		AddressEdit.SetActive(true);
	}

	//选择用户
	public void SelectCustomer()
	{

		CustomerViewer.Show((string[] Results) =>
		{
			// The viewer's result array is read as name, phone and address at indices 0 to 2.
			SetAddress(Results[0], Results[1], Results[2]);
		});
	}

	//设置地址
	public void SetAddress(string cName, string cPhone, string cAddress)
	{
		CustomerName =cName;
		CustomerPhone=cPhone;
		CustomerAddress=cAddress;
		AddressText.text = "姓名：" + cName + "    联系电话：" + cPhone + "\n地址：" + cAddress;
		AddressEdit.SetActive(false);
		AddressInformation.SetActive(true);
	}

	//提交
	public void Sumbit()
	{
		// Submission needs a confirmed address, at least one row and an online login. A zero total
		// asks for confirmation first.
		if (AddressInformation.activeSelf)
		{
			if (ProductList.childCount != 0)
			{
				if (OrderTotal != 0)
				{
					// An offline sign-in may not submit any order, as on the zero-total path below.
					if (UserDataHelper.Loginway == "1")
					{
						StartCoroutine("SumbitNetWork");
					}
					else
					{
						UguiMessageBox.Show("提示", "离线登录状态不可以提交订单，请重新联网登录\n（离线登录后再联网仍视为离线登录）");
					}
				}
				else
				{
					UguiMessageBox.Show("提示", "该订单合计为‘0’，确定要提交吗？", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) => {
						if (Ubtn == UguiMessageButton.Ok)
						{
							if (UserDataHelper.Loginway == "1")
							{
								StartCoroutine("SumbitNetWork");
							}
							else
							{
								UguiMessageBox.Show("提示", "离线登录状态不可以提交订单，请重新联网登录\n（离线登录后再联网仍视为离线登录）");
							}
						}
					});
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
	private IEnumerator SumbitNetWork()
	{
		UguiWaitingBox.Show("提交订单中...");
		yield return null;
		string ProductText = string.Empty;
		// Joins a row's fields with '*' and separates rows with '$', with no trailing '$'. For
		// example, two rows give "P1*S1*T*10.00*n$P2*S2*T*5.00*".
		for (int i = 0; i < ProductList.childCount; i++)
		{
			OrderProduct OP = ProductList.GetChild(i).GetComponent<OrderProduct>();
			string Price = OP.Price.ToString("0.00");
			string SceneNumber = OP.SceneNumber;
			string ModeType = OP.ModeType;
			string Note = OP.Note;
			string ProductNumber = OP.ProductNumber;
			ProductText = ProductText + ProductNumber + "*" + SceneNumber + "*" + ModeType + "*" + Price + "*" + Note;
			if (i != ProductList.childCount - 1) {
				ProductText += "$";
			}
		}
		// Both files are read from PlanPath, and ReadAllBytes throws if either is missing.
		byte[] ImageByte = File.ReadAllBytes(PlanPath + "/SceneImage.jpg");
		byte[] pavingByte = File.ReadAllBytes (PlanPath + "/paving.xml");
		WWWForm message = new WWWForm();
		message.AddField("a", "orderadd");
		message.AddField ("scene_number", GlobeClass.OpenSceneName);
		message.AddField ("panel", LightToggle.isOn ? "1" : "0");
		message.AddBinaryData("post", ImageByte);
		message.AddBinaryData ("paving", pavingByte, "paving.xml");
		message.AddField("pro", ProductText);
		message.AddField("shipping", Way);
		message.AddField("logistics", LogisticsInput.text);
		message.AddField("anzhuang", InstallationInput.text);
		message.AddField("other", OtherExpenses.text);
		message.AddField ("remaks", NoteInput.text);
		message.AddField("sname", CustomerName);
		message.AddField("saddress", CustomerAddress);
		message.AddField("stel", CustomerPhone);
		message.AddField("jswidth", JSQWidth.text);
		message.AddField("jsheight", JSQHeight.text);
		// This field is empty when the forecast was not shown.
		message.AddField("jstotal", JSQTotal.text);
		message.AddField("total", OrderTotal.ToString("0.00"));
		message.AddField("username", UserDataHelper.User_Name);
		message.AddField ("ewm", QRId);
		Debug.Log (
			"post:"+ImageByte.Length.ToString()+
			"\npro:"+ProductText+
			"\nshipping:"+Way+
			"\nother:"+OtherExpenses.text+
			"\nremaks:"+NoteInput.text+
			"\nsname:"+CustomerName+
			"\nsaddress:"+CustomerAddress+
			"\nstel:"+CustomerPhone+
			"\ntotal:"+OrderTotal.ToString()+
			"\nusername:"+UserDataHelper.User_Name
		);
		WWW NetworkObject = new WWW(GlobeClass.NetworkApi, message);
		yield return NetworkObject;
		UguiWaitingBox.Close();
		if (string.IsNullOrEmpty(NetworkObject.error))
		{
			string[] Relust = (NetworkObject.text).Split(new char[] { '*' });
			// A success reply carries the order number after the '*'. The window is then closed,
			// which resets all order state.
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
		else {
			UguiMessageBox.Show("提示", "网络连接错误，请重试");
		}
	}
	public void ShowAddProduct()
	{
		// The names already in the list are passed so the viewer knows which products are already
		// chosen. Two rows of one product share a name and give one entry.
		Hashtable ht=new Hashtable();
		for(int i=0;i<ProductList.childCount;i++){
			ht[ProductList.GetChild(i).name]=null;
		}
		// The viewer returns the chosen product ids to AddProductInList.
		ProductViewer.Show(ht, AddProductInList);
	}
	private void AddProductInList(ArrayList SelectProducts)
	{
		StartCoroutine(CreatProduct (SelectProducts));
	}
	private IEnumerator CreatProduct(ArrayList SelectProducts)
	{
		UguiWaitingBox.Show("添加中...");
		yield return null;
		for (int i = 0; i < SelectProducts.Count; i++)
		{
			// Ids are looked up as Products keys, and products whose ParentId equals
			// UserProductPid are skipped. These rows are named by Id, unlike the Title-named rows
			// from CreatOrder. Their SceneNumber, ModeType and price text are not set here.
			string ProductId =SelectProducts[i].ToString();
			if (GlobeClass.Products.ContainsKey(ProductId))
			{
				ProductData data = GlobeClass.Products[ProductId];
				if (data.Id == ProductId && data.ParentId != GlobeClass.UserProductPid)
				{
					GameObject go = Instantiate(Resources.Load("Order/OrderProductBase")) as GameObject;
					go.name = ProductId;
					go.GetComponent<OrderProduct>().ProductNumber = data.Title;
					go.transform.SetParent(ProductList, false);
					go.transform.FindChild("ProductText").GetComponent<Text>().text = "编号：" + data.Title + "\n规格：" + data.Size;
					WWW LoadTexture = new WWW("file://"+GlobeClass.EscapeURL(data.MinImage));
					yield return LoadTexture;
					if (string.IsNullOrEmpty(LoadTexture.error))
					{
						go.transform.Find("ProductImage").GetComponent<Image>().sprite = GlobeClass.CreatSprite(LoadTexture.texture, 60, 60);
					}
					go.GetComponent<OrderProduct>().PriceChange += new OrderProduct.PriceChangeEventHandler(CalculateTotal);
					go.GetComponent<OrderProduct>().PriceChange += new OrderProduct.PriceChangeEventHandler(ForecastTotal);
					go.transform.FindChild("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(ShowProduct);
					go.transform.FindChild("DeletePanel/DeleteBtn").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(DeleteProduct);
				}
			}
		}
		UguiWaitingBox.Close();
		// A normalized position of 0 scrolls to the bottom, where the new rows were added.
		ProductScrollRect.verticalNormalizedPosition = 0;
	}
	public void ShowPaving()
	{
		// Passes the current plan folder to the paving view.
		PavingInit.LoadPaving (PlanPath);
	}


	//保存效果图请求
	public void SaveToPicture()
	{
		// Each call adds another ImagePicker component to this GameObject.
		ImagePicker ip = gameObject.AddComponent<ElicitIce.ImagePicker>();
		// Uses the last '/' segment of PlanPath plus "SceneImage", so ".../plans/P7" gives
		// "P7SceneImage".
		string imageName=PlanPath.Split (new char[]{ '/' }) [PlanPath.Split (new char[]{ '/' }).Length-1]+"SceneImage";
		if(ip.SaveImage(PlanPath+"/SceneImage.jpg",imageName)){
			UguiMessageBox.Show("提醒", "您的方案效果图已经保存到相册");
		}else{
			UguiMessageBox.Show("提示","保存失败，请重试");
		}
	}


	public void Add_Address(){
		// The QR result is XML with a note/xml node whose name, tel, address and rem attributes
		// fill the address and the note. A missing attribute throws inside the callback.
		QRCodeValidationView.Show (AddUrl, (string Result) =>
			{
				XmlDocument xml = new XmlDocument();
				xml.LoadXml(Result);
				XmlNode Node = xml.SelectSingleNode("note/xml");
				SetAddress(Node.Attributes["name"].Value, Node.Attributes["tel"].Value, Node.Attributes["address"].Value);
				NoteInput.text = Node.Attributes["rem"].Value;
			});
	}

	public void Binding_User(){
		// Shows the QR view for BindingUrl with no callback, so nothing here changes.
		QRCodeValidationView.Show (BindingUrl);
	}
}
