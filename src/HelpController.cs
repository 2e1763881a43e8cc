/*
 * Opens a downloaded HTML help page in a full-screen web view and keeps one reference to it.
 * HelpShow checks that the file exists, closes the view stored from an earlier call, then stores
 * the new one. The page's close message and the back-key callback both clear that reference, so
 * the next HelpShow starts from null.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// 帮助：用网页视图打开下载的帮助页 GetApp_FilePath()/help/&lt;key&gt;.html
/// </summary>
public static class HelpController
{
    // 当前打开的帮助页
    private static GameObject HelpWebView;

    /// <summary>
    /// 显示帮助页
    /// </summary>
    /// <param name="key">帮助页名称，例如 "PeizhuanHelp"</param>
    public static void HelpShow(string key)
    {
        string path = GlobeClass.GetApp_FilePath() + "/help/" + key + ".html";
        if (!File.Exists(path))
        {
            UguiMessageBox.Show("提示", "缺少文件");
            return;
        }
        // Closing before loading keeps help pages from stacking; the value passed may be null if
        // the previous page already closed itself.
        WebViewController.Close(HelpWebView);
        // All-zero edge insets make the view fill the screen.
        HelpWebView = WebViewController.LoadNetUrl(path, new UniWebViewEdgeInsets(0, 0, 0, 0), OnReceivedMessage, null, OnWebViewShouldClose);
    }

    // 页面发来 LoadScene?SceneName=Close 时关闭帮助页
    private static void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
    {
        string sceneName;
        // TryGetValue runs before the comparison, so a LoadScene message without a SceneName
        // argument is ignored.
        if (message.path == "LoadScene" && message.args.TryGetValue("SceneName", out sceneName) && sceneName == "Close")
        {
            WebViewController.Close(HelpWebView);
            HelpWebView = null;
        }
    }

    // 返回键可以关闭帮助页
    private static bool OnWebViewShouldClose(UniWebView webView)
    {
        // Only the stored reference is cleared; returning true lets the web view close itself.
        HelpWebView = null;
        return true;
    }
}
