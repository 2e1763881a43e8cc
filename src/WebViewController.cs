using UnityEngine;

/// <summary>
/// 在应用上方打开网页视图（UniWebView），显示本地 html 文件。
/// 界面是 Resources/UI/WebViewController.xml（带 UniWebView 组件的根对象）。
/// </summary>
public static class WebViewController
{
    /// <summary>
    /// 打开本地网页
    /// </summary>
    /// <param name="url">本地文件路径，可带 "?name=…" 参数</param>
    /// <param name="insets">网页视图离屏幕四边的距离</param>
    /// <param name="loadingText">加载时显示的文字</param>
    /// <param name="onMessage">网页发来 uniwebview:// 消息时的回调</param>
    /// <param name="onLoaded">加载完成的回调，可为 null</param>
    /// <param name="shouldClose">请求关闭时的回调，返回 true 才关闭</param>
    /// <returns>网页视图对象，用 Close 关闭</returns>
    public static GameObject LoadNetUrl(string url, UniWebViewEdgeInsets insets, string loadingText,
        UniWebView.ReceivedMessageDelegate onMessage, UniWebView.LoadCompleteDelegate onLoaded,
        UniWebView.WebViewShouldCloseDelegate shouldClose)
    {
        GameObject webViewObject = Object.Instantiate(Resources.Load("UI/WebViewController")) as GameObject;
        webViewObject.name = "WebViewController";
        UniWebView webView = webViewObject.GetComponent<UniWebView>();
        webView.url = url;
        webView.insets = insets;
        if (loadingText != null)
        {
            webView.SetSpinnerLabelText(loadingText);
        }
        webView.OnReceivedMessage += onMessage;
        webView.OnLoadComplete += onLoaded;
        webView.OnWebViewShouldClose += shouldClose;
        webView.Load();
        webView.Show();
        return webViewObject;
    }

    /// <summary>
    /// 打开本地网页（加载时显示默认文字）
    /// </summary>
    public static GameObject LoadNetUrl(string url, UniWebViewEdgeInsets insets,
        UniWebView.ReceivedMessageDelegate onMessage, UniWebView.LoadCompleteDelegate onLoaded,
        UniWebView.WebViewShouldCloseDelegate shouldClose)
    {
        return LoadNetUrl(url, insets, null, onMessage, onLoaded, shouldClose);
    }

    /// <summary>
    /// 关闭 LoadNetUrl 打开的网页视图
    /// </summary>
    public static void Close(GameObject webView)
    {
        if (webView != null)
        {
            Object.Destroy(webView);
        }
    }
}
