// Stand-in for the UniWebView 2.x plug-in (a native web view over the app): it opens a local page and, since no browser is rebuilt, shows the page title and one Button per uniwebview:// link; clicking one sends that message.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The web view component. Set url, hook the events, then Load() and Show().
/// Children it creates: "Loading" (Text, while loading), "Title" (Text, the page title),
/// one Button per uniwebview:// link named after the link text (caption in child "Text"),
/// and "Back" (Button, the device back key: asks OnWebViewShouldClose, closes on true).
/// </summary>
public class UniWebView : MonoBehaviour
{
    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

    public event ReceivedMessageDelegate OnReceivedMessage;
    public event LoadCompleteDelegate OnLoadComplete;
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;

    /// <summary>The page: a local file path or file:// URL, with an optional ?query.</summary>
    public string url;
    public UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(0, 0, 0, 0);

    private string spinnerLabel = "Loading...";
    private bool loading;
    private bool shown;
    private readonly List<GameObject> pageObjects = new List<GameObject>();

    public void SetSpinnerLabelText(string text)
    {
        spinnerLabel = text;
    }

    /// <summary>Starts loading url; the page is read on the next frame.</summary>
    public void Load()
    {
        ClearPage();
        loading = true;
        AddText("Loading", spinnerLabel);
    }

    /// <summary>Makes the web view visible.</summary>
    public void Show()
    {
        shown = true;
        foreach (GameObject go in pageObjects)
        {
            go.SetActive(true);
        }
    }

    void Update()
    {
        if (!loading)
        {
            return;
        }
        loading = false;
        ClearPage();
        string error = null;
        string html = null;
        string file = url ?? string.Empty;
        int query = file.IndexOf('?');
        if (query >= 0)
        {
            file = file.Substring(0, query);
        }
        if (file.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
        {
            file = Uri.UnescapeDataString(file.Substring("file://".Length));
        }
        if (!File.Exists(file))
        {
            error = "File not found: " + file;
        }
        else
        {
            html = File.ReadAllText(file, Encoding.UTF8);
            ShowPage(html);
        }
        if (OnLoadComplete != null)
        {
            OnLoadComplete(this, error == null, error);
        }
    }

    private void ShowPage(string html)
    {
        Match title = Regex.Match(html, @"<title[^>]*>(.*?)</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        AddText("Title", title.Success ? PlainText(title.Groups[1].Value) : string.Empty);
        MatchCollection links = Regex.Matches(html,
            @"<a\s[^>]*?href\s*=\s*[""'](uniwebview://[^""']*)[""'][^>]*>(.*?)</a>",
            RegexOptions.Singleline | RegexOptions.IgnoreCase);
        foreach (Match link in links)
        {
            UniWebViewMessage message = new UniWebViewMessage(WebUtility.HtmlDecode(link.Groups[1].Value));
            string caption = PlainText(link.Groups[2].Value);
            if (caption == string.Empty)
            {
                caption = message.path;
            }
            AddButton(caption.Replace('/', '_'), caption, delegate
            {
                if (OnReceivedMessage != null)
                {
                    OnReceivedMessage(this, message);
                }
            });
        }
        AddButton("Back", "Back", delegate
        {
            if (OnWebViewShouldClose == null || OnWebViewShouldClose(this))
            {
                Destroy(gameObject);
            }
        });
    }

    private static string PlainText(string html)
    {
        return WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", string.Empty)).Trim();
    }

    private void ClearPage()
    {
        foreach (GameObject go in pageObjects)
        {
            Destroy(go);
        }
        pageObjects.Clear();
    }

    private GameObject AddChild(string name)
    {
        GameObject go = new GameObject();
        go.name = name;
        go.transform.SetParent(transform, false);
        go.SetActive(shown);
        pageObjects.Add(go);
        return go;
    }

    private void AddText(string name, string text)
    {
        AddChild(name).AddComponent<Text>().text = text;
    }

    private void AddButton(string name, string caption, UnityEngine.Events.UnityAction onClick)
    {
        GameObject go = AddChild(name);
        go.AddComponent<Button>().onClick.AddListener(onClick);
        GameObject label = new GameObject();
        label.name = "Text";
        label.transform.SetParent(go.transform, false);
        label.AddComponent<Text>().text = caption;
    }
}

/// <summary>
/// A message a page sends by navigating to uniwebview://path?key=value&amp;...
/// </summary>
public struct UniWebViewMessage
{
    public string path { get; private set; }
    public Dictionary<string, string> args { get; private set; }

    public UniWebViewMessage(string rawMessage) : this()
    {
        args = new Dictionary<string, string>();
        string rest = rawMessage;
        int scheme = rest.IndexOf("://", StringComparison.Ordinal);
        if (scheme >= 0)
        {
            rest = rest.Substring(scheme + 3);
        }
        int query = rest.IndexOf('?');
        path = Uri.UnescapeDataString(query >= 0 ? rest.Substring(0, query) : rest).TrimEnd('/');
        if (query >= 0)
        {
            foreach (string pair in rest.Substring(query + 1).Split('&'))
            {
                if (pair == string.Empty)
                {
                    continue;
                }
                int equals = pair.IndexOf('=');
                string key = Uri.UnescapeDataString(equals >= 0 ? pair.Substring(0, equals) : pair);
                string value = equals >= 0 ? Uri.UnescapeDataString(pair.Substring(equals + 1).Replace('+', ' ')) : string.Empty;
                args[key] = value;
            }
        }
    }
}

/// <summary>Margins of the web view from the screen edges, in points.</summary>
public class UniWebViewEdgeInsets
{
    public int top;
    public int left;
    public int bottom;
    public int right;

    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
        top = aTop;
        left = aLeft;
        bottom = aBottom;
        right = aRight;
    }
}

/// <summary>Screen size in points (one point per pixel here).</summary>
public static class UniWebViewHelper
{
    public static int screenWidth
    {
        get { return Screen.width; }
    }

    public static int screenHeight
    {
        get { return Screen.height; }
    }
}
