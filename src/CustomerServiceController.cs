/*
 * Shows the contact page, read from contactcus.html under the brand file path, in a web view
 * centred on screen. Show instantiates the canvas only when that file exists; the canvas's Start
 * then opens the web view, and Close tears down both the web view and the object.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// 客服控制器
/// </summary>
public class CustomerServiceController: MonoBehaviour {
	static public CustomerServiceController Init;
	GameObject WebViewObject;

	void Awake(){
		if (Init == null) {
			Init = this;
		}
	}
	
	static public void Show(){
		string path =GlobeClass.GetBrand_FilePath()+"/contactcus.html";
		if( File.Exists(path) ){
			Instantiate(Resources.Load("CustomerServiceCanvas"));
		}else{
			UguiMessageBox.Show ("提示", "暂无联系方式");
		}
	}

	void Start () {
		string path =GlobeClass.GetBrand_FilePath()+"/contactcus.html";
		// Insets scale from a 1024-wide layout: on a 2048-wide screen each side inset is 624 and
		// the content is 440 high, centred vertically.
		int sideInset = Mathf.FloorToInt(312f * UniWebViewHelper.screenWidth / 1024f);
		float scale =UniWebViewHelper.screenWidth / 1024f;
		float contentHeight = scale * 220;
		int topInset =Mathf.FloorToInt((UniWebViewHelper.screenHeight - contentHeight) / 2);
		WebViewObject = WebViewController.LoadNetUrl (path, new UniWebViewEdgeInsets(topInset, sideInset, topInset, sideInset), OnReceivedMessage, null, OnWebViewShouldClose);
	}

	//回调
	private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message){
		if (string.Equals(message.path, "OpenUrl")) {
			string url =message.args["URL"];
			if( url!=string.Empty ){
				Application.OpenURL (url);
			}
		}else if (string.Equals(message.path, "OpenWWW")) {
			string url =message.args["URL"];
			if( url!=string.Empty ){
				Application.OpenURL ("http://"+url);
			}
		}
	}

	//关闭回调
	private bool OnWebViewShouldClose(UniWebView webView){
		return false;
	}

	public void Close(){
		WebViewController.Close (WebViewObject);
		Destroy (gameObject);
	}
}
