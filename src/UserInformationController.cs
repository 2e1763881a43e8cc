/*
 * Shows the signed-in user's profile and lets them edit their display name, sex and phone number.
 * Values come from UserDataHelper's static properties, and each panel is found by a child path
 * under InformationObject, so every lookup depends on those child names. Each edit posts a form to
 * GlobeClass.NetworkApi and reads a plain "1" or "-1" reply. Local data and the display are
 * updated only after the user dismisses the success message. Changing the phone number first needs
 * a verification id from ImageCodeView, which also starts a 60-second countdown before another
 * code can be requested.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UserInformationController : MonoBehaviour {

    public GameObject InformationObject;
    public RawImage QRImage;

    /// <summary>
    /// Set by the ImageCodeView callback and required by ModifyPhoneNumber_Sumbit; cleared each
    /// time a new code is requested.
    /// </summary>
    private string VerificationCodeID = string.Empty;
    /// <summary>
    /// Seconds left before another code may be requested, counted down by IVerificationCodeTimer.
    /// </summary>
    private int WaitVerificationCodeTime;

	// Use this for initialization
	void Start () {
        SetUserInfromation();
        InformationObject.SetActive(true);
        // The QR code is shown only when UserDataHelper.Distribution holds text, and it is built
        // from that text.
        if (UserDataHelper.Distribution != string.Empty)
        {
            QRImage.texture = QRTool.CreatQRTextureForString(UserDataHelper.Distribution, true);
            QRImage.gameObject.SetActive(true);
        }
        else
        {
            QRImage.gameObject.SetActive(false);
        }
	}

    public void SetUserInfromation()
    {
        InformationObject.transform.Find("ShowInformation/UsreName/UserNmaeText").GetComponent<Text>().text = UserDataHelper.User_Name;
        InformationObject.transform.Find("ShowInformation/PeopleName/PeopleNameText").GetComponent<Text>().text = UserDataHelper.PeopleName;
        InformationObject.transform.Find("ShowInformation/PhoneNumber/PhoneNumberText").GetComponent<Text>().text = UserDataHelper.PhoneNumber;
        InformationObject.transform.Find("ShowInformation/Sex/SexText").GetComponent<Text>().text = UserDataHelper.Sex;
    }

    public void ModifyInformationShow()
    {
        InformationObject.transform.Find("ShowInformation").gameObject.SetActive(false);
        InformationObject.transform.Find("ModifyInformation").gameObject.SetActive(true);
        InformationObject.transform.Find("ModifyInformation/PeopleName/InputField").GetComponent<InputField>().text = UserDataHelper.PeopleName;
        // Toggle "1" stands for "男", "0" for "女" and "2" for an empty value; any other stored
        // value leaves the toggles as they are.
        if (UserDataHelper.Sex == "男")
        {
            InformationObject.transform.Find("ModifyInformation/Sex/1").GetComponent<Toggle>().isOn = true;
        }
        else if (UserDataHelper.Sex == "女")
        {
            InformationObject.transform.Find("ModifyInformation/Sex/0").GetComponent<Toggle>().isOn = true;
        }
        else if (UserDataHelper.Sex == string.Empty)
        {
            InformationObject.transform.Find("ModifyInformation/Sex/2").GetComponent<Toggle>().isOn = true;
        }
    }

    public void ModifyInformationClose()
    {
        InformationObject.transform.Find("ShowInformation").gameObject.SetActive(true);
        InformationObject.transform.Find("ModifyInformation").gameObject.SetActive(false);
    }

    public void ModifyInformation_Sumbit()
    {
        string SexValue = string.Empty;
        // When toggle "2" or no toggle is selected, an empty sex value is sent.
        if (InformationObject.transform.Find("ModifyInformation/Sex/1").GetComponent<Toggle>().isOn)
        {
            SexValue = "男";
        }
        else if (InformationObject.transform.Find("ModifyInformation/Sex/0").GetComponent<Toggle>().isOn)
        {
            SexValue = "女";
        }

        string PeopleName = InformationObject.transform.Find("ModifyInformation/PeopleName/InputField").GetComponent<InputField>().text;

        StartCoroutine(SumbitInformation(PeopleName, SexValue));
    }

    private IEnumerator SumbitInformation(string people_name, string sex)
    {
        UguiWaitingBox.Show("正在修改信息...");
        WWWForm message = new WWWForm();
        message.AddField("a", "modify");
        // An empty name is left out of the form, while sex is always sent, even when empty.
        if (people_name != string.Empty)
        {
            message.AddField("nickname", people_name);
        }
        message.AddField("xingbie", sex);
        message.AddField("name", UserDataHelper.User_Name);
        WWW NetworkObject = new WWW(GlobeClass.NetworkApi, message);
        yield return NetworkObject;
        UguiWaitingBox.Close();
        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            // Replies other than "1" and "-1" show no message at all.
            switch (NetworkObject.text)
            {
                case "1":
                    // The local profile, the main menu icon and the display change only in this
                    // callback, after the user confirms.
                    UguiMessageBox.Show("提示", "信息修改成功", UguiMessageButtonStyle.Ok, (MessageButton) =>
                    {
                        // Matches the form: an empty name leaves the stored PeopleName unchanged.
                        if (people_name != string.Empty)
                        {
                            UserDataHelper.PeopleName = people_name;
                        }
                        UserDataHelper.Sex = sex;
                        MainMenuController.Init.SetIcon(sex);
                        ModifyInformationClose();
                        SetUserInfromation();
                    });
                    break;

                case "-1":
                    UguiMessageBox.Show("提示", "信息修改失败，请重试");
                    break;
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "网络连接错误，请重试");
        }
    }

    public void ModifyPhoneNumberShow()
    {
        InformationObject.transform.Find("ShowInformation").gameObject.SetActive(false);
        InformationObject.transform.Find("ModifyPhoneNumber").gameObject.SetActive(true);
    }

    public void SelectCoutryCode(Text CoutryCodeText)
    {
        CoutryCodeController.OpenCoutryCode(CoutryCodeText, true);
    }

    public void GetVerificationCode_Click(Button Btn)
    {
        string PhoneNumber = InformationObject.transform.Find("ModifyPhoneNumber/PhoneNumber/InputField").GetComponent<InputField>().text;
        // The country code is the text after the first space in the button label, so the label
        // must contain a space.
        string CoutryCode = InformationObject.transform.Find("ModifyPhoneNumber/CoutryCode/Button/Text").GetComponent<Text>().text.Split(' ')[1];
        if (CoutryCode != string.Empty)
        {
            if (PhoneNumber != string.Empty)
            {
                // Clears any old id, so submitting is blocked until ImageCodeView returns a new
                // one.
                VerificationCodeID = string.Empty;
                ImageCodeView.Show(CoutryCode, PhoneNumber, delegate(string Result)
                {
                    VerificationCodeID = Result;
                    // The countdown starts only when ImageCodeView reports a result.
                    StartCoroutine(IVerificationCodeTimer(Btn));
                });
            }
            else
            {
                UguiMessageBox.Show("提示", "请填写手机号码");
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "请选择国家码");
        }
    }

    private IEnumerator IVerificationCodeTimer(Button Btn)
    {
        // The button stays disabled for the whole countdown, so it cannot start a second timer
        // over the shared WaitVerificationCodeTime.
        Btn.interactable = false;
        WaitVerificationCodeTime = 60;
        Text Label = Btn.transform.Find("Text").GetComponent<Text>();
        string LastText = "秒后可以重新获取";
        // Shows 60 down to 1, one second apart; the label then changes to "点击获取验证码" and the button
        // is enabled again.
        while (WaitVerificationCodeTime > 0)
        {
            Label.text = WaitVerificationCodeTime.ToString() + LastText;
            yield return new WaitForSeconds(1);
            WaitVerificationCodeTime--;
        }
        Label.text = "点击获取验证码";
        Btn.interactable = true;
    }

    public void ModifyPhoneNumberClose()
    {
        InformationObject.transform.Find("ShowInformation").gameObject.SetActive(true);
        InformationObject.transform.Find("ModifyPhoneNumber").gameObject.SetActive(false);
        // Closing clears the phone and code inputs but keeps VerificationCodeID, so a later submit
        // can still use it.
        InformationObject.transform.Find("ModifyPhoneNumber/PhoneNumber/InputField").GetComponent<InputField>().text = string.Empty;
        InformationObject.transform.Find("ModifyPhoneNumber/Verification/InputField").GetComponent<InputField>().text = string.Empty;//验证码内容            
    }

    public void ModifyPhoneNumber_Sumbit()
    {
        string PhoneNumber = InformationObject.transform.Find("ModifyPhoneNumber/PhoneNumber/InputField").GetComponent<InputField>().text;
        string VerificationCode = InformationObject.transform.Find("ModifyPhoneNumber/Verification/InputField").GetComponent<InputField>().text;
        string CoutryCode = InformationObject.transform.Find("ModifyPhoneNumber/CoutryCode/Button/Text").GetComponent<Text>().text.Split(' ')[1];
        // Checks run in the order country code, phone, code, then verification id, and only the
        // first missing one is reported.
        if (CoutryCode != string.Empty)
        {
            if (PhoneNumber != string.Empty)
            {
                if (VerificationCode != string.Empty)
                {
                    if (VerificationCodeID != string.Empty)
                    {
                        StartCoroutine(SumbitPhoneNumber(CoutryCode, PhoneNumber, VerificationCode, VerificationCodeID));
                    }
                    else
                    {
                        UguiMessageBox.Show("提示", "请先获取验证码");
                    }
                }
                else
                {
                    UguiMessageBox.Show("提示", "请输入验证码");
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "请输入手机号");
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "请选择国家码");
        }
    }

    private IEnumerator SumbitPhoneNumber(string coutrycode, string phone_number, string verification_cade, string verification_codeid)
    {
        UguiWaitingBox.Show("信息提交中...");
        // Yields one frame after showing the waiting box and before building the request.
        yield return 0;
        WWWForm message = new WWWForm();
        message.AddField("a", "modifytel");
        message.AddField("VerificationCode", verification_cade);
        message.AddField("VerificationId", verification_codeid);
        message.AddField("tel", phone_number);
        message.AddField("coutrycode", coutrycode);
        // In both forms, the account is identified by UserDataHelper.User_Name.
        message.AddField("name", UserDataHelper.User_Name);
        WWW NetworkObject = new WWW(GlobeClass.NetworkApi, message);
        yield return NetworkObject;
        UguiWaitingBox.Close();
        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            switch (NetworkObject.text)
            {
                case "1":
                    UguiMessageBox.Show("提示", "手机号码修改成功", UguiMessageButtonStyle.Ok, (MessageButton) =>
                    {
                        // Only the number is stored locally; the country code is sent to the
                        // server but not kept.
                        UserDataHelper.PhoneNumber = phone_number;
                        ModifyPhoneNumberClose();
                        SetUserInfromation();
                    });
                    break;

                case "-1":
                    UguiMessageBox.Show("提示", "手机号修改失败");
                    break;
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "网络错误，请重试");
        }
    }
}
