/*
 * Keeps at most one notice on screen: Show destroys any previous notice, instantiates a new one,
 * sets its text and attaches a NoticeTimer that destroys it after two seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 短暂提示：显示一段文字，不需要回答，2 秒后自动消失。
/// 界面是 Resources/UI/UguiNoticeBox.xml，生成在当前场景里。
/// </summary>
public static class UguiNoticeBox
{
    // 提示显示的时间（秒）
    private const float ShowTime = 2f;

    // 当前显示的提示，新的提示替换旧的
    private static GameObject Notice;

    public static void Show(string text)
    {
        if (Notice != null)
        {
            Notice.SetActive(false);
            Object.Destroy(Notice);
        }
        Notice = Object.Instantiate(Resources.Load("UI/UguiNoticeBox")) as GameObject;
        Notice.name = "UguiNoticeBox";
        Notice.transform.Find("Text").GetComponent<Text>().text = text;
        // The timer lives on the notice itself, so destroying an older notice early also stops its
        // coroutine; once destroyed, Notice compares equal to null.
        NoticeTimer timer = Notice.AddComponent<NoticeTimer>();
        timer.StartCoroutine(timer.CloseLater(ShowTime));
    }

    /// <summary>
    /// 到时间后销毁提示
    /// </summary>
    private class NoticeTimer : MonoBehaviour
    {
        public IEnumerator CloseLater(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            Destroy(gameObject);
        }
    }
}
