/*
 * Shows an image-captcha window and runs a two-step exchange with the server. The window is built
 * from a prefab, and a CodeWindow component on it holds the phone data and runs the requests as
 * coroutines started by the buttons. LoadImage posts a=imagecode and shows the returned picture.
 * SendCode posts the typed text with a=sendcode. On a "1*id" reply it destroys the window and
 * hands the id to the callback; on any other reply it loads a fresh image. Cancel destroys the
 * window without calling back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 图形验证码窗口：显示服务器给的验证码图片（a=imagecode），输入图中的字符后
/// 请求服务器向手机发送短信验证码（a=sendcode），把返回的验证 id 交给回调。
/// 界面是 Resources/UI/ImageCodeView.xml，生成在当前场景里。
/// </summary>
public static class ImageCodeView
{
    /// <summary>
    /// 打开图形验证码窗口
    /// </summary>
    /// <param name="coutryCode">国家码</param>
    /// <param name="phone">手机号码</param>
    /// <param name="onVerificationId">短信发送成功后回调验证 id</param>
    public static void Show(string coutryCode, string phone, UnityAction<string> onVerificationId)
    {
        GameObject window = Object.Instantiate(Resources.Load("UI/ImageCodeView")) as GameObject;
        window.name = "ImageCodeView";
        window.transform.Find("Phone").GetComponent<Text>().text = coutryCode + " " + phone;
        // The coroutines run on this component, so destroying the window also stops any request
        // still pending.
        CodeWindow code = window.AddComponent<CodeWindow>();
        code.CoutryCode = coutryCode;
        code.Phone = phone;
        code.CallBack = onVerificationId;
        code.Image = window.transform.Find("Image").GetComponent<RawImage>();
        code.Code = window.transform.Find("Code").GetComponent<InputField>();
        window.transform.Find("Refresh").GetComponent<Button>().onClick.AddListener(delegate
        {
            // Each click starts a new request without stopping earlier ones; whichever finishes
            // last sets the texture.
            code.StartCoroutine(code.LoadImage());
        });
        window.transform.Find("OK").GetComponent<Button>().onClick.AddListener(delegate
        {
            // Only empty or whitespace input is rejected here; whether the code is correct is
            // decided by the server.
            if (code.Code.text.Trim() == string.Empty)
            {
                UguiMessageBox.Show("提示", "请输入图形验证码");
                return;
            }
            code.StartCoroutine(code.SendCode());
        });
        window.transform.Find("Cancel").GetComponent<Button>().onClick.AddListener(delegate
        {
            Object.Destroy(window);
        });
        code.StartCoroutine(code.LoadImage());
    }

    /// <summary>
    /// 窗口上的网络请求
    /// </summary>
    private class CodeWindow : MonoBehaviour
    {
        public string CoutryCode;
        public string Phone;
        public UnityAction<string> CallBack;
        public RawImage Image;
        public InputField Code;

        /// <summary>
        /// Both actions send the same user, phone and country-code fields; only the action and, for
        /// sendcode, the typed code differ.
        /// </summary>
        private WWWForm CreatForm(string action)
        {
            WWWForm form = new WWWForm();
            form.AddField("a", action);
            form.AddField("name", UserDataHelper.User_Name);
            form.AddField("tel", Phone);
            form.AddField("coutrycode", CoutryCode);
            return form;
        }

        /// <summary>
        /// 获取新的验证码图片
        /// </summary>
        public IEnumerator LoadImage()
        {
            WWW www = new WWW(GlobeClass.NetworkApi, CreatForm("imagecode"));
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                Image.texture = www.texture;
            }
            else
            {
                // On a network error the previous image stays on screen.
                UguiMessageBox.Show("提示", "网络连接错误");
            }
        }

        /// <summary>
        /// 提交图形验证码，服务器发送短信并返回 "1*验证id"，失败返回 "-1*原因"
        /// </summary>
        public IEnumerator SendCode()
        {
            WWWForm form = CreatForm("sendcode");
            form.AddField("imagecode", Code.text.Trim());
            WWW www = new WWW(GlobeClass.NetworkApi, form);
            UguiWaitingBox.Show("发送验证码...");
            yield return www;
            // The waiting box is closed before the result is checked, so it disappears on both
            // network errors and server replies.
            UguiWaitingBox.Close();
            if (!string.IsNullOrEmpty(www.error))
            {
                UguiMessageBox.Show("提示", "网络连接错误");
                yield break;
            }
            // Example: "1*abc" splits into ["1","abc"] and "abc" goes to the callback; "-1*busy"
            // shows "busy"; a reply without '*', even "1", shows the generic failure text.
            string[] result = www.text.Split('*');
            if (result[0] == "1" && result.Length > 1)
            {
                // Destroy takes effect at the end of the frame, so the notice and the callback
                // below still run.
                Destroy(gameObject);
                UguiNoticeBox.Show("验证码已发送");
                if (CallBack != null)
                {
                    CallBack(result[1]);
                }
            }
            else
            {
                UguiMessageBox.Show("提示", result.Length > 1 ? result[1] : "验证码发送失败");
                // A failed submission clears the input and fetches a new image, so the next
                // attempt uses a fresh picture.
                Code.text = string.Empty;
                StartCoroutine(LoadImage());
            }
        }
    }
}
