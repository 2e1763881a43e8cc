/*
 * Opens a country-code picker loaded from Resources, writes the tapped button's label into a
 * caller-supplied Text, then destroys the picker. OpenCoutryCode must set the target Text, the
 * display mode and the picker's own root object before Code_Click or Close can work.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 国家代码控制器
/// </summary>
public class CoutryCodeController : MonoBehaviour {
	private Text ContryCodeText;
	private GameObject CoutryObject;
	private bool IsShowCoutry =true;

	/// <summary>
	/// 打开国家代码选择界面
	/// </summary>
	/// <param name="CoutryCodeText">国家代码Text</param>
	/// <param name="IsShowCoutry">是否显示国家名称（true:显示国家名称+国家代码 false:只显示国家代码）</param>
	public static void OpenCoutryCode(Text CoutryCodeText,bool IsShowCoutry){
		GameObject Obj = Instantiate(Resources.Load("CoutryCodeCanvas")) as GameObject;
		Obj.name = "CoutryCodeCanvas";
		Obj.transform.localScale = new Vector3(1f,1f,1f);
		Obj.GetComponent<CoutryCodeController>().ContryCodeText = CoutryCodeText;
		Obj.GetComponent<CoutryCodeController>().IsShowCoutry = IsShowCoutry;
		Obj.GetComponent<CoutryCodeController>().CoutryObject = Obj;
	}

	/// <summary>
	/// 关闭国家选择界面并赋值
	/// </summary>
	public void Code_Click(Button Btn){
		if(ContryCodeText != null){
			if(IsShowCoutry){
				ContryCodeText.text = Btn.transform.FindChild("Text").GetComponent<Text>().text;
			}else{
				// Keeps only the second space-separated token of the label, so a label "A +1"
				// yields "+1".
				ContryCodeText.text = Btn.transform.FindChild("Text").GetComponent<Text>().text.Split(' ')[1];
			}
			Close();
		}
	}

	public void Close(){
		Destroy(CoutryObject);
	}
}
