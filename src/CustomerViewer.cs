/*
 * Customer picker window: it slides in, downloads the user's customer list as XML, shows it on a
 * CustomerPage, filters it by typed text and returns the chosen customer's name, phone and address
 * to a callback. MainItems holds the full list while CPage shows either it or a filtered copy;
 * DeleteCustomer and UpdateCustomer edit only MainItems.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using System.Xml;

public struct CustomerData{
	public string Id;
	public string CustomerName;
	public string CustomerPhone;
	public string CustomerAddress;

	public CustomerData(string _id,string _customername,string _customerphone,string _customeraddress){
		Id = _id;
		CustomerName = _customername;
		CustomerPhone = _customerphone;
		CustomerAddress = _customeraddress;
	}

	public override string ToString(){
		return Id;
	}
}

/// <summary>
/// 客户选择界面
/// </summary>
public class CustomerViewer : MonoBehaviour {
	public RectTransform Windows;
	UnityAction<string[]> CallBack;
	public CustomerPage CPage;
	/// <summary>
	/// Last search text handled, so SelectCustomer skips work when the input has not changed.
	/// </summary>
	string SelectText = string.Empty;
	/// <summary>
	/// Full downloaded list of boxed CustomerData; filtering builds new lists from it rather than
	/// changing it.
	/// </summary>
	System.Collections.ArrayList MainItems = new System.Collections.ArrayList();

	public static void Show(UnityAction<string[]> callback){
		GameObject Obj = Instantiate(Resources.Load("CustomerCanvas")) as GameObject;
		Obj.GetComponent<CustomerViewer> ().CallBack = callback;
	}
	
	void Start () {
		StartCoroutine(IStart());
	}
	
	IEnumerator IStart(){
		yield return null;
		// The list is requested only after the window has slid to y 0 over 0.3 seconds.
		Windows.DOAnchorPosY (0, 0.3f).OnComplete (()=>{
			GetCustomer();	
		});
	}
	
	void GetCustomer(){
		WWWForm Form = new WWWForm();
		Form.AddField("a", "cuslist");
		Form.AddField("username",UserDataHelper.User_Name);
		WWW _Www = new WWW (GlobeClass.NetworkApi,Form);
		UguiWaitingBox.Show ("获取客户信息...", _Www,(WWW WWWResult)=>{
			UguiWaitingBox.Close();
			if(string.IsNullOrEmpty(WWWResult.error)) {
				try{
					XmlDocument xmlDoc = new XmlDocument();
					xmlDoc.LoadXml(WWWResult.text);
					// Expects a root note element whose children each carry id, title, phone and
					// address attributes; a missing root or attribute throws into the catch below.
					XmlNodeList xnl = xmlDoc.SelectSingleNode("note").ChildNodes;
					// The list is replaced only after every node parses, so a bad response leaves the
					// previous customers in place.
					System.Collections.ArrayList Customers = new System.Collections.ArrayList();
					foreach (XmlNode node in xnl){
						Customers.Add( new CustomerData(node.Attributes["id"].Value, node.Attributes["title"].Value, 
							                node.Attributes["phone"].Value, node.Attributes["address"].Value));
					}
					MainItems.Clear();
					MainItems.AddRange(Customers);
					CPage.SetItems(MainItems);
				}catch{
					UguiMessageBox.Show("提示","服务器故障，请重试");
				}
			}else{
				UguiMessageBox.Show ("提示", "网络连接错误");	
			}
		});
	}

	/// <summary>
	/// 关闭
	/// </summary>
	public void Close(){
		Windows.DOAnchorPosY (700, 0.3f).OnComplete (()=>{
			Destroy(gameObject);
		});
	}

	/// <summary>
	/// 选择客户 Select the customer.
	/// </summary>
	/// <param name="InputText"></param>
	public void SelectCustomer(InputField InputText){
		if (InputText.text != SelectText) {
			if(InputText.text == string.Empty){
				CPage.SetItems (MainItems);
			}else{
				System.Collections.ArrayList Matches=new System.Collections.ArrayList();
				for(int i = 0;i < MainItems.Count;i++){
					CustomerData _Data =(CustomerData) MainItems[i];
					// A record matches when the query is a case-sensitive substring of its name,
					// phone or address, so "138" matches any phone containing those digits.
					if( _Data.CustomerName.Contains(InputText.text) || _Data.CustomerPhone.Contains(InputText.text) || _Data.CustomerAddress.Contains(InputText.text)){
						Matches.Add(_Data);
					}
				}
				CPage.SetItems (Matches);
			}
			SelectText = InputText.text;
		}
	}

	/// <summary>
	/// 点击提交按扭，回调到CallBack
	/// </summary>
	public void Sumbit(){
		if (CPage.CustomerID != string.Empty) {
			if(CallBack!=null){
				CallBack.Invoke (new string[]{CPage.CustomerName,CPage.CustomerPhone,CPage.CustomerAddress});
			}
			// Close runs even without a callback, so the window still slides out.
			Close();
		} else {
			UguiMessageBox.Show ("提示", "请选择一个客户");	
		}
	}

	/// <summary>
	/// Removes only the first record with a matching Id; CPage is not refreshed here, so the shown
	/// list changes on its next SetItems.
	/// </summary>
	public void DeleteCustomer(string Id){
		for (int i = 0; i < MainItems.Count; i++) {
			if(((CustomerData)MainItems[i]).Id == Id){
				MainItems.RemoveAt(i);
				break;
			}
		}
	}

	public void UpdateCustomer(string Id,string cName,string cPhone,string cAddress){
		for (int i = 0; i < MainItems.Count; i++) {
			if(((CustomerData)MainItems[i]).Id == Id){
				// CustomerData is a struct, so the slot is overwritten with a new record rather
				// than edited in place.
				MainItems[i] = new CustomerData(Id,cName,cPhone,cAddress);
				break;
			}
		}
	}
}
