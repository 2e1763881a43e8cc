/*
 * Opens a viewer window with a caption and attaches an ImageLoader that downloads the given URL
 * into the RawImage. When modeActive is set, it searches the product table for an entry that has a
 * see-through image and whose escaped big-image file URL equals imageUrl. Only then is the Mode
 * toggle shown, and switching it loads either the see-through image or the original one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 大图查看窗口：显示一张图片（file:// 或服务器地址）和说明文字。
/// 背景墙产品（modeActive）可用“透光”开关在大图和透光效果图之间切换。
/// 界面是 Resources/UI/uguiShowProduct.xml，生成在当前场景里。
/// </summary>
public static class uguiShowProduct
{
    /// <summary>
    /// 显示大图
    /// </summary>
    /// <param name="imageUrl">图片地址（file:// 或 http://）</param>
    /// <param name="caption">说明文字</param>
    /// <param name="modeActive">是否启用透光切换（背景墙产品）</param>
    public static void Show(string imageUrl, string caption, bool modeActive)
    {
        GameObject window = Object.Instantiate(Resources.Load("UI/uguiShowProduct")) as GameObject;
        window.name = "uguiShowProduct";
        window.transform.Find("Caption").GetComponent<Text>().text = caption;
        ImageLoader loader = window.AddComponent<ImageLoader>();
        loader.Image = window.transform.Find("Image").GetComponent<RawImage>();
        loader.StartCoroutine(loader.Load(imageUrl));

        // 透光效果图：找大图地址相同的产品
        string touGuangUrl = string.Empty;
        if (modeActive)
        {
            foreach (ProductData data in GlobeClass.Products.Values)
            {
                if (!string.IsNullOrEmpty(data.TouGuangImage)
                    && "file://" + GlobeClass.EscapeURL(data.BigImage) == imageUrl)
                {
                    touGuangUrl = "file://" + GlobeClass.EscapeURL(data.TouGuangImage);
                    break;
                }
            }
        }
        Toggle mode = window.transform.Find("Mode").GetComponent<Toggle>();
        mode.gameObject.SetActive(touGuangUrl != string.Empty);
        mode.onValueChanged.AddListener(delegate(bool isOn)
        {
            loader.StartCoroutine(loader.Load(isOn ? touGuangUrl : imageUrl));
        });

        window.transform.Find("Close").GetComponent<Button>().onClick.AddListener(delegate
        {
            Object.Destroy(window);
        });
    }

    /// <summary>
    /// 在帧循环里下载图片并显示
    /// </summary>
    private class ImageLoader : MonoBehaviour
    {
        public RawImage Image;
        // 最后一次请求的地址，先发后到的旧图不再显示
        private string LastUrl;

        public IEnumerator Load(string url)
        {
            // Each Load records its URL before waiting, so when the toggle flips twice quickly,
            // only the last request's texture is applied, even if an older request finishes later.
            LastUrl = url;
            WWW www = new WWW(url);
            yield return www;
            if (url == LastUrl && string.IsNullOrEmpty(www.error))
            {
                Image.texture = www.texture;
            }
        }
    }
}
