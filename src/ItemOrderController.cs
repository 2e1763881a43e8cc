/*
 * Drives a single-product order window. Show instantiates the prefab and sets the product id, then
 * Start looks up the UI controls by path, zeroes the numeric fields and asks the server for an
 * order code. On a "1" reply the URLs, QR id and price ratio are stored, and the CreatOrder
 * coroutine builds one product row, loads its images and reveals the window. CalculateTotal and
 * ForecastTotal recompute the order total and the calculator total whenever a row price, an
 * expense field or the light toggle changes. Customer details come from the input fields, a
 * customer list or a scanned QR reply. Sumbit posts everything once the address summary is
 * showing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Xml;
using System.Collections.Generic;

public class ItemOrderController : MonoBehaviour {
	/// <summary>
	/// Set only by the first instance whose Awake runs; later instances leave it as is.
	/// </summary>
	public static ItemOrderController Init;
	public RectTransform OrderWindows;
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
	
	public string CustomerName;
	public string CustomerPhone;
	public string CustomerAddress;

	public GameObject JSQ;

	private Text Size;
	private InputField JSQWidth;
	private InputField JSQHeight;
	private Text JSQTotal;
	
	public float OrderTotal;

	public Toggle IsLock;

	private Toggle LightToggle;
	private float LightPrice;

	 
	public string AddUrl = string.Empty;
	public string BindingUrl = string.Empty;
	public string QRId = string.Empty;
	/// <summary>
	/// Multiplies each list price and the light price; it is taken from the fifth field of the
	/// order-code reply.
	/// </summary>
	public float PriceRatio = 1.0f;

	private Text LightPriceText;

	private string ProductId;
	private string ProductType;

	private float ProductWidth;
	private float ProductHeight;

	/// <summary>
	/// Holds the object name of the last shipping toggle switched on, and is posted as "shipping".
	/// </summary>
	public string Way = "0";

	void Awake(){
		if(Init == null){
			Init = this;
		}
	}

	/// <summary>
	/// ProductId is assigned right after Instantiate and before Start runs, which is why Start and
	/// CreatOrder can rely on it.
	/// </summary>
	public static void Show(string Id){
		GameObject OrderCanvas = Instantiate(Resources.Load("ItemOrderCanvas")) as GameObject;
		OrderCanvas.GetComponent<ItemOrderController>().ProductId = Id;
	}
	// Use this for initialization
	void Start () {

		// If the id is not in Products, ProductType stays null and ForecastTotal matches none of
		// its cases.
		if(GlobeClass.Products.ContainsKey(ProductId)){
			ProductType = GlobeClass.Products[ProductId].ProductType;
		}
		// Each path is relative to OrderWindows and must match the prefab hierarchy under it.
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

		// These fields start at "0" because both totals parse them with float.Parse, and
		// ForecastTotal compares the size fields against "0".
		OtherExpenses.text = "0";
		InstallationInput.text = "0";
		LogisticsInput.text = "0";
		JSQWidth.text = "0";
		JSQHeight.text = "0";

		// The window stays as the prefab left it until the server reply starts CreatOrder, which
		// activates OrderWindows at its end.
		GetOrderCode();

	}

	public void CloseOrderWindows(){
		Destroy(gameObject) ;
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so childCount does not shrink inside the loop.
	/// DetachChildren then empties the list at once, so later childCount reads see zero.
	/// </summary>
	private void ClearList(RectTransform List){
		for(int i=0;i < List.childCount;i++){
			Destroy(List.GetChild(i).gameObject);
		}
		List.DetachChildren();
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// An empty field becomes "0" so that the float.Parse calls in both totals get a number.
	/// </summary>
	public void OthersEndEdit(InputField inputField){
		if(inputField.text == string.Empty){
			inputField.text = "0";
		}
		
		CalculateTotal();
		ForecastTotal();
	}

	/// <summary>
	/// Trims the text to two decimals: in "12.345" the dot is at 2, which is below 5-2=3, so it
	/// becomes Substring(0,5) = "12.34". It also drops one leading zero unless a dot follows, so
	/// "05" becomes "5" and "0.5" stays.
	/// </summary>
	public void OtherEdit(InputField inputField){
		if(inputField.text.Contains(".")){//整数后是否有小数
			if(inputField.text.IndexOf(".") < inputField.text.Length - 2){
				inputField.text = inputField.text.Substring(0,inputField.text.IndexOf(".") + 3);
			}
		}
		if(inputField.text.Length > 1 && inputField.text.Substring(0,1) == "0" && inputField.text.Substring(1,1) != "."){
			inputField.text = inputField.text.Remove(0,1);
		}
	}

	/// <summary>
	/// Finds the product whose Title equals the row's name, the name CreatOrder gives each row. It
	/// previews that product's large image with its number and size text, stopping at the first
	/// match.
	/// </summary>
	private void ShowProduct(Button Btn){
		foreach(string Key in GlobeClass.Products.Keys){
			ProductData Data = GlobeClass.Products[Key];
			if(Data.Title == Btn.transform.parent.name){
				string number = Data.Title;
				string size = Data.Size;
				string contents = string.Empty;
				if(!string.IsNullOrEmpty(number)){
					contents = "产品编号：" + number + "        ";
				}
				if(!string.IsNullOrEmpty(size)){
					contents = contents + "产品尺寸：" + size;
				}
				string imageURL = "file://" + GlobeClass.EscapeURL(Data.BigImage);
				uguiShowProduct.Show(imageURL,contents,false);
				break;
			}
		}
	}

	/// <summary>
	/// Does the same preview for the window's own product, found by ProductId.
	/// </summary>
	public void ShowSceneImage(){
		if(GlobeClass.Products.ContainsKey(ProductId)){
			ProductData Data = GlobeClass.Products[ProductId];
			string number = Data.Title;
			string size = Data.Size;
			string contents = string.Empty;
			if(!string.IsNullOrEmpty(number)){
				contents = "产品编号：" + number + "        ";
			}
			if(!string.IsNullOrEmpty(size)){
				contents = contents + "产品尺寸：" + size;
			}
			string imageURL = "file://" + GlobeClass.EscapeURL(Data.BigImage);
			uguiShowProduct.Show(imageURL,contents,false);
		}
	}

	/// <summary>
	/// The reply is '*'-separated with the status first. On "1", field 1 is the binding URL, 2 the
	/// add-address URL, 3 the QR id and 4 the price ratio. On "-1", field 1 is shown and the window
	/// closes. Any other status only closes the waiting box.
	/// </summary>
	private void GetOrderCode(){
		WWWForm Messages = new WWWForm();
		Messages.AddField("a","ordergetcode");
		Messages.AddField("username",UserDataHelper.User_Name);
		Messages.AddField("uuid",GlobeClass.MD5Encrypt(GlobeClass.GetDeviceId()));
		WWW NetworkObject = new WWW(GlobeClass.NetworkApi,Messages);
		
		UguiWaitingBox.Show("处理中...",NetworkObject,new UnityEngine.Events.UnityAction<WWW>(delegate(WWW ResultWWW) {
			UguiWaitingBox.Close();
			if(string.IsNullOrEmpty(ResultWWW.error)){
				string[] Results = ResultWWW.text.Split('*');
				switch(Results[0]){
				case "-1":
					UguiMessageBox.Show("提示",Results[1]);
					CloseOrderWindows();
					break;
				case "1":
					AddUrl = Results[2];
					BindingUrl = Results[1];
					QRId = Results[3];
					PriceRatio = float.Parse(Results[4]);
					StartCoroutine(CreatOrder(ProductId));
					Debug.Log(ResultWWW.text);
					break;
				}
			}else{
				UguiMessageBox.Show("提示","服务器连接失败，请重试");
				CloseOrderWindows();
			}
		}));
	}

	private IEnumerator CreatOrder(string Id){
		ClearList(ProductList);

		// The scene price table is loaded on demand before GetLightPrice reads it.
		if(GlobeClass.SceneModePrice == null){
			GlobeClass.GetSceneModePrice();
		}
		LightPrice = GetLightPrice();

		// The light toggle is shown and switched on only when the scene has a nonzero light price.
		// Otherwise it is switched off and hidden, so neither total adds the light price.
		if(LightPrice != 0){
			LightToggle.gameObject.SetActive(true);
			LightToggle.isOn = true;
			LightPriceText.text = "灯板价格：" + LightPrice.ToString("0.00");
		}else{
			LightToggle.isOn = false;
			LightToggle.gameObject.SetActive(false);
		}

		if(GlobeClass.Products.ContainsKey(Id)){
			ProductData Data = GlobeClass.Products[Id];

			GameObject ProductPanel = Instantiate(Resources.Load("Order/OrderProductBase")) as GameObject;
			// The row name is the product Title; ShowProduct finds the product again by this name.
			ProductPanel.name = Data.Title;
			ProductPanel.GetComponent<OrderProduct>().ProductNumber = ProductPanel.name;

			Size.text = "尺寸：" + Data.Size;

			switch(Data.ProductType){
			case "jiaju":
				JSQ.SetActive(false);
				break;
			default:
				// For every type other than "jiaju", Size must have the shape "1200x800mm". After
				// lower-casing, removing "mm" and splitting on 'x', width is 1200 and height 800;
				// these become the calculator's limits. VerifySize checks this same shape.
				string[] sizes = Data.Size.ToLower().Replace("mm",string.Empty).Split('x');
				ProductWidth = float.Parse(sizes[0]);
				ProductHeight = float.Parse(sizes[1]);
				JSQ.SetActive(true);
				break;
			}
			
			// Passing false keeps the prefab's local layout values instead of its world position.
			ProductPanel.transform.SetParent(ProductList,false);

			ProductPanel.transform.FindChild("PriceInputField").GetComponent<InputField>().text = GetPrice(Id);
			
			ProductPanel.transform.FindChild("ModeType").GetComponent<Text>().text = string.Empty;
			
			ProductPanel.transform.FindChild("ProductText").GetComponent<Text>().text = "编号：" +Data.Title;

			WWW LoadTexture = new WWW("file://" +  GlobeClass.EscapeURL(Data.MinImage));;

			yield return LoadTexture;
			if(string.IsNullOrEmpty(LoadTexture.error)){
				ProductPanel.transform.Find("ProductImage").GetComponent<Image>().sprite = GlobeClass.CreatSprite(LoadTexture.texture,60,60);
			}

			LoadTexture = new WWW("file://" +  GlobeClass.EscapeURL(Data.BigImage));
			yield return LoadTexture;
			int height;
			if(string.IsNullOrEmpty(LoadTexture.error)){
				// Keeps the aspect ratio at a width of 200: a 1000x1500 texture gives
				// floor(1500*200/1000) = 300.
				height = Mathf.FloorToInt(LoadTexture.texture.height * 200f / LoadTexture.texture.width);
				SceneImage.sprite = GlobeClass.CreatSprite(LoadTexture.texture,200,height);
			}
			
			// Both handlers are attached, so any price change on the row refreshes the order total
			// and the calculator total.
			ProductPanel.GetComponent<OrderProduct>().PriceChange += new OrderProduct.PriceChangeEventHandler(CalculateTotal);
			ProductPanel.GetComponent<OrderProduct>().PriceChange += new OrderProduct.PriceChangeEventHandler(ForecastTotal);

			ProductPanel.transform.FindChild("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(ShowProduct);

		}
		yield return null;
		CalculateTotal();
		UguiWaitingBox.Close();
		OrderWindows.gameObject.SetActive(true);
	}


	public void LightChangeValue(Toggle Tog){
		CalculateTotal();
		ForecastTotal();
	}

	/// <summary>
	/// Returns the list price times PriceRatio with two decimals: "100" at ratio 0.8 gives "80.00".
	/// Unknown ids give "0.00".
	/// </summary>
	public string GetPrice(string Id){
		if(GlobeClass.Products.ContainsKey(Id)){
			ProductData Data = GlobeClass.Products[Id];
			return (float.Parse(Data.SinglePrice) * PriceRatio).ToString("0.00");
		}else{
			return "0.00";
		}
	}

	/// <summary>
	/// The open scene's name, upper-cased, is the table key. A node without a "price" attribute
	/// counts as 0, and the result is scaled by PriceRatio.
	/// </summary>
	public float GetLightPrice(){
		string openScene = GlobeClass.OpenSceneName.ToUpper();
		if(GlobeClass.SceneModePrice.Contains(openScene)){
			XmlNode Node = (XmlNode)GlobeClass.SceneModePrice[openScene];
			float Price = Node.Attributes["price"] != null ? float.Parse(Node.Attributes["price"].Value) : 0;
			return Price * PriceRatio;
		}else{
			return 0;
		}
	}

	/// <summary>
	/// Adds the rows, the light price when toggled on, and the other expenses. Installation and
	/// logistics are not included here, unlike in the calculator total. Sumbit checks and posts the
	/// result stored in OrderTotal.
	/// </summary>
	public void CalculateTotal(){
		float total = GetProductTotal();
		if(LightToggle.isOn){
			total += LightPrice;
		}
		total += float.Parse(OtherExpenses.text);
		Total.text = total.ToString("0.00");
		OrderTotal = total;
	}

	public float GetProductTotal(){
		float Price = 0;
		for(int i=0;i < ProductList.childCount;i++){
			Price += ProductList.GetChild(i).GetComponent<OrderProduct>().Price;
		}
		return Price;
	}

	/// <summary>
	/// Copies the toggle state to the PriceLock of each product row.
	/// </summary>
	public void ChangeLock(Toggle Tog){
		for(int i=0;i < ProductList.childCount;i++){
			ProductList.GetChild(i).GetComponent<OrderProduct>().PriceLock = Tog.isOn;
		}
	}

	/// <summary>
	/// An empty field becomes "0", and one leading zero is dropped, so "050" becomes "50". Unlike
	/// OtherEdit, this happens even before a dot, so "0.5" becomes ".5".
	/// </summary>
	public void JSQEnd(InputField IField){
		if(IField.text == string.Empty){
			IField.text = "0";
		}
		if(IField.text.Length > 1 && IField.text.Substring(0,1) == "0"){
			IField.text = IField.text.Remove(0,1);
		}
		ForecastTotal();
	}

	private void ForecastTotal(){
		// Runs only when neither size field is exactly "0"; a value such as "0.0" still counts as
		// set.
		if(JSQWidth.text != "0" && JSQHeight.text != "0"){
			switch(ProductType){
			// For these types the entered size only has to fit inside the product size. The result
			// is the full product total plus all three expense fields and the light price. If the
			// size is too big, a message is shown and JSQTotal keeps its previous text.
			case "bjqh":
			case "bjqv":
				float width = float.Parse(JSQWidth.text);
				float height = float.Parse(JSQHeight.text);
				if(width <= ProductWidth){
					if(height <= ProductHeight){
						JSQTotal.text = (GetProductTotal() + float.Parse(OtherExpenses.text) + float.Parse(InstallationInput.text) + float.Parse(LogisticsInput.text) + (LightToggle.isOn ? LightPrice : 0)).ToString("0.00");
					}else{
						UguiMessageBox.Show("提示","实际高度不能大于产品高度");
					}
				}else{
					UguiMessageBox.Show("提示","实际宽度不能大于产品宽度");
				}
				break;
			// For these types GlobeClass.JSTotal gets the product size as "WxH", the product total
			// and the entered size. The three expense fields are added afterwards, and the light
			// price is not added. Any other type leaves JSQTotal unchanged.
			case "shiying":
			case "wood":
			case "public":
				JSQTotal.text = (GlobeClass.JSTotal(ProductWidth.ToString() + "x" + ProductHeight.ToString()
				                                    ,GetProductTotal()
				                                    ,float.Parse(JSQWidth.text)
				                                    ,float.Parse(JSQHeight.text))
				                 + float.Parse(OtherExpenses.text)
				                 + float.Parse(InstallationInput.text)
				                 + float.Parse(LogisticsInput.text)).ToString("0.00");
				break;
			}
		}else{
			JSQTotal.text = string.Empty;
		}
	}

	/// <summary>
	/// While a toggle is on it cannot be clicked, and Way takes its object name; once it turns off
	/// it becomes clickable again.
	/// </summary>
	public void ChangeWay(Toggle Tog){
		if(Tog.isOn){
			Tog.interactable = false;
			this.Way = Tog.name;
		}else{
			Tog.interactable = true;
		}
	}

	/// <summary>
	/// Checks name, then phone, then address, and reports the first one missing. The confirm
	/// callback stores the details and shows the summary whichever button is pressed; only Ok also
	/// sends the customer to the server.
	/// </summary>
	public void AddCustomer(){
		if(NameInput.text != string.Empty){
			if(PhoneInput.text != string.Empty){
				if(AddressInput.text != string.Empty){
					UguiMessageBox.Show("提示","是否将信息添加到客户列表？",UguiMessageButtonStyle.OkAndCanel,new UguiMessageBox.MessageBoxButtonEventArgs(delegate(UguiMessageButton Ubtn) {
						CustomerName = NameInput.text;
						CustomerPhone = PhoneInput.text;
						CustomerAddress = AddressInput.text;
						AddressText.text = "姓名：" + NameInput.text + "    联系电话：" + PhoneInput.text + "\n地址：" + AddressInput.text;
						AddressEdit.SetActive(false);
						AddressInformation.SetActive(true);
						switch(Ubtn){
						case UguiMessageButton.Ok:
							StartCoroutine(AddCustomer(CustomerName,CustomerPhone,CustomerAddress));
							break;
							
						}
					}));
				}else{
					UguiMessageBox.Show("提示","请输入地址");
				}
			}else{
				UguiMessageBox.Show("提示","请输入联系电话");
			}
		}else{
			UguiMessageBox.Show("提示","请输入姓名");
		}
	}

	/// <summary>
	/// The one-frame yield lets the waiting box appear before the request. On a network error the
	/// user may retry, which restarts this coroutine with the same values.
	/// </summary>
	private IEnumerator AddCustomer(string cName,string cPhone,string cAddress){
		UguiWaitingBox.Show("添加客户中...");
		yield return null;
		WWWForm message = new WWWForm();
		message.AddField("a","addcustomer");
		message.AddField("username",UserDataHelper.User_Name);
		message.AddField("customername",cName);
		message.AddField("customerphone",cPhone);
		message.AddField("customeraddress",cAddress);
		WWW NetworkObject = new WWW(GlobeClass.NetworkApi,message);
		yield return NetworkObject;
		UguiWaitingBox.Close();

		if(string.IsNullOrEmpty(NetworkObject.error)){
			string[] Relust = NetworkObject.text.Split('*');
			switch (Relust[0]){
			case "1":
				UguiMessageBox.Show("提示","客户添加成功");
				break;
			case "-1":
				UguiMessageBox.Show("提示",Relust[1]);
				break;
			default:
				UguiMessageBox.Show("提示","系统故障，请重试");
				break;
			}
		}else{
			UguiMessageBox.Show("提示","添加失败，是否重试？",UguiMessageButtonStyle.OkAndCanel,new UguiMessageBox.MessageBoxButtonEventArgs(delegate(UguiMessageButton Ubtn) {
				switch(Ubtn){
				case UguiMessageButton.Ok:
					StartCoroutine(AddCustomer(cName,cPhone,cAddress));
					break;
				}
			}));
		}
	}

	/// <summary>
	/// With the summary hidden again, Sumbit refuses to proceed until an address is set again.
	/// </summary>
	public void EditAddress(){
		CustomerName = string.Empty;
		CustomerPhone = string.Empty;
		CustomerAddress = string.Empty;
		AddressInformation.SetActive(false);
		AddressEdit.SetActive(true);
	}

	public void SelectCustomer(){
		// The callback array holds name, phone and address in that order.
		CustomerViewer.Show(delegate(string[] Results) {
			SetAddress(Results[0],Results[1],Results[2]);
		});
	}

	public void SetAddress(string cName,string cPhone,string cAddress){
		CustomerName = cName;
		CustomerPhone = cPhone;
		CustomerAddress = cAddress;
		AddressText.text = "姓名：" + cName + "    联系电话：" + cPhone + "\n地址：" + cAddress;
		AddressEdit.SetActive(false);
		AddressInformation.SetActive(true);
	}

	/// <summary>
	/// Checks run in this order: the address summary is showing, then at least one product row
	/// exists, then the total.
	/// </summary>
	public void Sumbit(){

		if(AddressInformation.activeSelf == true){
			if(ProductList.childCount != 0){
				// Either total needs Loginway "1" (an online sign-in); only a zero total also asks
				// for confirmation.
				if(OrderTotal != 0){
					if(UserDataHelper.Loginway == "1"){
						StartCoroutine("SumbitNetWork");
					}else{
						UguiMessageBox.Show("提示","离线登录状态不可以提交订单，请重新联网登录\n（离线登录后再联网仍视为离线登录）");
					}
				}else{
					UguiMessageBox.Show("提示","该订单合计为‘0’，确定要提交吗？",UguiMessageButtonStyle.OkAndCanel,new UguiMessageBox.MessageBoxButtonEventArgs(delegate(UguiMessageButton Ubtn) {
						switch(Ubtn){
						case UguiMessageButton.Ok:
							if(UserDataHelper.Loginway == "1"){
								StartCoroutine("SumbitNetWork");
							}else{
								UguiMessageBox.Show("提示","离线登录状态不可以提交订单，请重新联网登录\n（离线登录后再联网仍视为离线登录）");
							}
							break;
						}
					}));
				}
			}else{
				UguiMessageBox.Show("提示","请至少选择一个产品");
			}
		}else{
			UguiMessageBox.Show("提示","请确定收货信息");
		}
	}

	private IEnumerator SumbitNetWork(){
		UguiWaitingBox.Show("提交订单中...");
		yield return null;
		string ProductText = string.Empty;
		// Each row is sent as number*""*""*price*note, and rows are joined by '$' with none after
		// the last. Two rows give "A***12.5*x$B***8*".
		for(int i=0;i < ProductList.childCount ;i++){
			OrderProduct OP = ProductList.GetChild(i).GetComponent<OrderProduct>();
			string Price = OP.Price.ToString();
			string SceneNumber = OP.SceneNumber;
			string ModeType = OP.ModeType;
			string Note = OP.Note;
			string ProductNumber = OP.ProductNumber;
			ProductText += ProductNumber + "*" + string.Empty + "*" + string.Empty + "*" + Price + "*" + Note;
			if(i != ProductList.childCount - 1){
				ProductText += "$";
			}
		}
		
		WWWForm message = new WWWForm();
		message.AddField("a","orderadd");
		message.AddField("scene_number",string.Empty);
		message.AddField("panel",LightToggle.isOn? "1":"0");
		message.AddField("pro",ProductText);
		message.AddField("shipping",Way);
		message.AddField("other",OtherExpenses.text);
		message.AddField("logistics",LogisticsInput.text);
		message.AddField("anzhuang",InstallationInput.text);
		message.AddField("remaks",NoteInput.text);
		message.AddField("sname",CustomerName);
		message.AddField("saddress",CustomerAddress);
		message.AddField("stel",CustomerPhone);

		message.AddField("jswidth",JSQWidth.text);
		message.AddField("jsheight",JSQHeight.text);
		// jstotal is the calculator text as shown, which is empty when either size field is "0".
		message.AddField("jstotal",JSQTotal.text);
		message.AddField("producttype",ProductType);
		message.AddField("total",OrderTotal.ToString("0.00"));

		message.AddField("username",UserDataHelper.User_Name);
		message.AddField("ewm",QRId);

		WWW NetworkObject = new WWW(GlobeClass.NetworkApi,message);
		yield return NetworkObject;
		UguiWaitingBox.Close();
		
		// "1" carries the order number in field 1 and closes the window. "-1" shows field 1 and
		// keeps the window open so the user can try again.
		if(string.IsNullOrEmpty(NetworkObject.error)){
			string[] Relust = NetworkObject.text.Split('*');
			switch (Relust[0]){
			case "1":
				UguiMessageBox.Show("提示","订单提交成功。\n订单编号是：" + Relust[1]);
				CloseOrderWindows();
				break;
			case "-1":
				UguiMessageBox.Show("提示",Relust[1]);
				break;
			default:
				UguiMessageBox.Show("提示","系统故障，请重试");
				break;
			}
		}else{
			UguiMessageBox.Show("提示","网络连接错误，请重试");
		}
	}

	/// <summary>
	/// The saved name is the last '/' segment of BigImage plus "SceneImage", so "a/b/x.jpg" gives
	/// "x.jpgSceneImage". Each call adds another ImagePicker component.
	/// </summary>
	public void SaveToPicture(){
		if(GlobeClass.Products.ContainsKey(ProductId)){
			ProductData Data = GlobeClass.Products[ProductId];
			string ImageURL = Data.BigImage;
			ElicitIce.ImagePicker IP = gameObject.AddComponent<ElicitIce.ImagePicker>();
			string ImageName = ImageURL.Split('/')[ImageURL.Split('/').Length - 1] + "SceneImage";
			if(IP.SaveImage(ImageURL,ImageName)){
				UguiMessageBox.Show("提醒","您的方案效果图已经保存到相册");
			}else{
				UguiMessageBox.Show("提示","保存失败，请重试");
			}
		}
		
	}

	/// <summary>
	/// The scanned result is parsed as XML with no resolver, so external references are not
	/// fetched. Name, tel, address and rem are read from the first note/xml node.
	/// </summary>
	public void Add_Address(){
		QRCodeValidationView.Show(AddUrl,delegate(string Result) {
			XmlDocument XD = new XmlDocument();
			XD.XmlResolver = null;
			XD.LoadXml(Result);
			XmlNode Mess_Node = XD.SelectSingleNode("note/xml");
			SetAddress(Mess_Node.Attributes["name"].Value,Mess_Node.Attributes["tel"].Value,Mess_Node.Attributes["address"].Value);
			NoteInput.text = Mess_Node.Attributes["rem"].Value;
		});
	}

	/// <summary>
	/// Opens the scan view for BindingUrl without a result callback.
	/// </summary>
	public void Binding_User(){
		QRCodeValidationView.Show(BindingUrl);
	}

	/// <summary>
	/// Returns true only when the text, after lower-casing, removing "mm" and splitting on 'x', has
	/// exactly two parts that both parse as floats. "1200X800mm" passes; "1200x800x10" fails.
	/// </summary>
	public static bool VerifySize(string size){
		Debug.Log(size);
		string[] sizes = size.ToLower().Replace("mm",string.Empty).Split('x');
		Debug.Log(sizes.Length);
		if(sizes.Length == 2){
			try{
				float width = float.Parse(sizes[0]);
				float height = float.Parse(sizes[1]);
				return true;
			}catch{
				return false;
			}

		}else{
			return false;
		}
	}


}
