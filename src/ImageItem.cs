/*
 * Loads a thumbnail from a URL into the child image. Setting ImagePath only marks a pending load,
 * and Update starts the coroutine once the object is active. The texture is applied through
 * GlobeClass.CreatSprite only if the path is unchanged, so a reused list item never shows a stale
 * picture.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// 产品列表项的缩略图：设置 ImagePath（file:// 地址）后自行加载到子物体 MainPanel/ProductImage
/// </summary>
public class ImageItem : MonoBehaviour
{
    private string imagePath = string.Empty;
    //等待加载
    private bool IsWaitLoad;

    /// <summary>
    /// 缩略图地址
    /// </summary>
    public string ImagePath
    {
        get { return imagePath; }
        set
        {
            imagePath = value;
            // Assigning the same path again still triggers a reload.
            IsWaitLoad = true;
        }
    }

    void Update()
    {
        // 物体激活后才能启动协程，所以在 Update 中开始加载
        if (IsWaitLoad)
        {
            IsWaitLoad = false;
            StartCoroutine(LoadImage(imagePath));
        }
    }

    private IEnumerator LoadImage(string path)
    {
        WWW LoadTexture = new WWW(path);
        yield return LoadTexture;
        // 加载期间地址可能已经改变
        if (string.IsNullOrEmpty(LoadTexture.error) && path == imagePath)
        {
            transform.Find("MainPanel/ProductImage").GetComponent<Image>().sprite = GlobeClass.CreatSprite(LoadTexture.texture, 100, 100);
        }
        LoadTexture = null;
    }
}
