/*
 * Opens a feedback window from a prefab and posts its text to the server API. Show wires the
 * Submit and Close buttons. Because the class is static, it adds a private FeedbackWindow
 * component to the window to run the Submit coroutine. That coroutine shows a waiting box during
 * the request and destroys the window only when the server reports success.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 意见反馈窗口：填写内容后提交到服务器（a=feedback）。
/// 界面是 Resources/UI/FeedbackController.xml，生成在当前场景里。
/// </summary>
public static class FeedbackController
{
    /// <summary>
    /// 打开意见反馈窗口
    /// </summary>
    public static void Show()
    {
        GameObject window = Object.Instantiate(Resources.Load("UI/FeedbackController")) as GameObject;
        window.name = "FeedbackController";
        InputField content = window.transform.Find("Content").GetComponent<InputField>();
        FeedbackWindow runner = window.AddComponent<FeedbackWindow>();
        window.transform.Find("Submit").GetComponent<Button>().onClick.AddListener(delegate
        {
            // Blank or whitespace-only text is rejected before any request is sent.
            if (content.text.Trim() == string.Empty)
            {
                UguiMessageBox.Show("提示", "请填写反馈内容");
                return;
            }
            runner.StartCoroutine(runner.Submit(content.text));
        });
        window.transform.Find("Close").GetComponent<Button>().onClick.AddListener(delegate
        {
            Object.Destroy(window);
        });
    }

    /// <summary>
    /// 反馈窗口上的提交协程
    /// </summary>
    private class FeedbackWindow : MonoBehaviour
    {
        public IEnumerator Submit(string content)
        {
            WWWForm form = new WWWForm();
            form.AddField("a", "feedback");
            form.AddField("username", UserDataHelper.User_Name);
            form.AddField("content", content);
            WWW www = new WWW(GlobeClass.NetworkApi, form);
            UguiWaitingBox.Show("提交中...");
            yield return www;
            UguiWaitingBox.Close();
            // Success needs both no transport error and a response body of exactly "1". Any other
            // reply leaves the window open so the user can retry.
            if (string.IsNullOrEmpty(www.error) && www.text == "1")
            {
                UguiNoticeBox.Show("提交成功，谢谢您的反馈");
                Destroy(gameObject);
            }
            else
            {
                UguiMessageBox.Show("提示", "提交失败，请重试");
            }
        }
    }
}
