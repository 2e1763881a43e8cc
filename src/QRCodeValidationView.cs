/*
 * Shows a QR code and, in its address form, polls a server URL with the user name until the server
 * answers with non-empty text, which is passed to a callback. The two-argument Show opens the
 * address canvas, stores the callback and calls Add_Address, which draws the code and starts
 * ValidationAddress. When the URL equals the one shown last, the first request is sent at once
 * instead of after five seconds. ValidationAddress repeats itself while replies are empty; a
 * non-empty reply after a wait goes to the callback and closes the window. The one-argument Show
 * only draws a QR code on a separate canvas.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class QRCodeValidationView : MonoBehaviour
{

    UnityAction<string> CallBack;
    public RawImage QRImage;
    public GameObject ResetBtn;
    string AddResult;
    /// <summary>
    /// Static, so it outlives each window and decides whether Show treats a URL as a repeat.
    /// </summary>
    public static string AddressUrl;

    public static void Show(string Url, UnityAction<string> _callback)
    {
        GameObject Window = Instantiate(Resources.Load("QRCodeAddressCanvas")) as GameObject;
        Window.name = "QRCodeAddressCanvas";
        Window.GetComponent<QRCodeValidationView>().CallBack = _callback;
        if (AddressUrl == Url)
        {
            Window.GetComponent<QRCodeValidationView>().Add_Address(true);
        }
        else
        {
            AddressUrl = Url;
            Window.GetComponent<QRCodeValidationView>().Add_Address();
        }
    }
    public static void Show(string Url)
    {
        GameObject Window = Instantiate(Resources.Load("QRCodeValidationCanvas")) as GameObject;
        Window.name = "QRCodeValidationCanvas";
        Window.GetComponent<QRCodeValidationView>().QRImage.texture = QRTool.CreatQRTextureForString(Url, false);
    }
    //请求局域网ip地址
    public void Add_Address(bool IsRepeat = false)
    {
        AddResult = string.Empty;
        ResetBtn.SetActive(false);
        // The code always encodes AddressUrl, which Show has set before calling this method.
        QRImage.texture= QRTool.CreatQRTextureForString(AddressUrl, 0);
        if (IsRepeat)
        {
            StartCoroutine(ValidationAddress(false));
        }
        else
        {
            StartCoroutine(ValidationAddress());
        }
    }
    //轮循校验是否拿到局域网ip地址
    IEnumerator ValidationAddress(bool Waiting=true,bool Reset=false)
    {
        if (Waiting)
        {
            yield return new WaitForSeconds(5f);
        }
        WWWForm message = new WWWForm();
        // A Reset request sends the extra "type" field along with the user name.
        if (Reset)
        {
            message.AddField("type", "rzt");
        }
        message.AddField("username", UserDataHelper.User_Name);
        WWW NetworkObject = new WWW(AddressUrl, message);
        yield return NetworkObject;
        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            // An empty reply starts a fresh call that waits five seconds, so polling goes on about
            // every five seconds plus request time until text or an error arrives.
            if (NetworkObject.text == string.Empty)
            {
                NetworkObject.Dispose();
                if (Reset)
                {
                    ResetBtn.SetActive(false);
                }
                yield return(StartCoroutine(ValidationAddress(true,false)));
            }
            else
            {
                // A non-empty reply to a request sent without waiting (repeat URL, Reset or retry)
                // neither calls back nor closes; it only shows the reset button.
                if (Waiting)
                {
                    AddResult = NetworkObject.text;
                    if (CallBack != null)
                    {
                        CallBack(AddResult);
                    }
                    Destroy(gameObject);
                }
                ResetBtn.SetActive(true);
            }
        }
        else
        {
            // On a network error the user may retry; Ok sends the request at once, without the
            // Reset field.
            UguiMessageBox.Show("提示", "服务器失联了，是否重试？", UguiMessageButtonStyle.OkAndCanel, (Ubtn) =>
             {
                 if (Ubtn == UguiMessageButton.Ok)
                 {
                     StartCoroutine(ValidationAddress(false));
                 }


             });
        }
    }

    public void Reset()
    {
        StartCoroutine(ValidationAddress(false,true));
    }
    public void Close()
    {
        // The callback runs only when a result has been stored; the window is destroyed either
        // way.
        if (AddResult != string.Empty)
        {
            if (CallBack != null)
            {
                CallBack(AddResult);
            }
        }
        Destroy(gameObject);
    }
}
