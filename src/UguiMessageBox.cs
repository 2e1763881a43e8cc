/*
 * Shows a modal box from a prefab. Every Show overload funnels into the five-argument one, which
 * fills the title, message and optional button labels, hides Cancel unless the style is
 * OkAndCanel, and routes both buttons through one shared click handler. The handler acts once,
 * destroys the box and only then passes Ok or Canel to the callback.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 模态消息框：标题、内容，一个按钮（确定）或两个按钮（确定、取消）。
/// 界面是 Resources/UI/UguiMessageBox.xml，生成在当前场景里，场景卸载时随之消失。
/// </summary>
public static class UguiMessageBox
{
    /// <summary>
    /// 按钮回调，参数是被点击的按钮
    /// </summary>
    public delegate void MessageBoxButtonEventArgs(UguiMessageButton button);

    public static void Show(string title, string message)
    {
        Show(title, message, null, UguiMessageButtonStyle.Ok, null);
    }

    public static void Show(string title, string message, UguiMessageButtonStyle style)
    {
        Show(title, message, null, style, null);
    }

    public static void Show(string title, string message, UguiMessageButtonStyle style, MessageBoxButtonEventArgs callback)
    {
        Show(title, message, null, style, callback);
    }

    /// <summary>
    /// 显示消息框
    /// </summary>
    /// <param name="buttonTexts">按钮文字（确定、取消），为 null 时用默认文字</param>
    public static void Show(string title, string message, string[] buttonTexts, UguiMessageButtonStyle style, MessageBoxButtonEventArgs callback)
    {
        GameObject box = Object.Instantiate(Resources.Load("UI/UguiMessageBox")) as GameObject;
        box.name = "UguiMessageBox";
        box.transform.Find("Title").GetComponent<Text>().text = title;
        box.transform.Find("Message").GetComponent<Text>().text = message;

        Button okButton = box.transform.Find("OK").GetComponent<Button>();
        Button cancelButton = box.transform.Find("Cancel").GetComponent<Button>();
        // Labels are taken by position: one string relabels only OK, two relabel both, extra
        // entries are ignored and an empty array changes nothing.
        if (buttonTexts != null)
        {
            if (buttonTexts.Length > 0)
            {
                okButton.transform.Find("Text").GetComponent<Text>().text = buttonTexts[0];
            }
            if (buttonTexts.Length > 1)
            {
                cancelButton.transform.Find("Text").GetComponent<Text>().text = buttonTexts[1];
            }
        }
        // 只有确定按钮的样式隐藏取消按钮
        cancelButton.gameObject.SetActive(style == UguiMessageButtonStyle.OkAndCanel);

        // closed guards against a second click arriving before Destroy takes effect at the end of
        // the frame, so the callback can never run twice for one box.
        bool closed = false;
        UnityEngine.Events.UnityAction<UguiMessageButton> click = delegate(UguiMessageButton button)
        {
            if (closed)
            {
                return;
            }
            closed = true;
            // 先关闭消息框再回调，回调里可以再打开新的消息框
            box.SetActive(false);
            Object.Destroy(box);
            if (callback != null)
            {
                callback(button);
            }
        };
        // Each button passes its own enum value, which is how the callback tells OK from Cancel.
        okButton.onClick.AddListener(delegate { click(UguiMessageButton.Ok); });
        cancelButton.onClick.AddListener(delegate { click(UguiMessageButton.Canel); });
    }
}
