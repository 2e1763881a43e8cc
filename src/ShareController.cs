/*
 * Builds share windows from one prefab. CreatWindow fills the title, message and image and wires
 * Close to destroy the window, and the two public overloads choose the content. The image overload
 * shows the file itself and enables a Save button; the link overload shows the URL together with a
 * QR code of it.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 分享窗口：分享一张图片（可保存到相册），或分享一个链接（显示链接和它的二维码）。
/// 界面是 Resources/UI/ShareController.xml，生成在当前场景里。
/// </summary>
public static class ShareController
{
    /// <summary>
    /// 分享图片
    /// </summary>
    /// <param name="imagePath">本地图片路径</param>
    public static void CreatShare(string imagePath)
    {
        GameObject window = CreatWindow("分享图片", imagePath, ImageTool.LoadTexture2DByPath(imagePath, false));
        Button save = window.transform.Find("Save").GetComponent<Button>();
        save.gameObject.SetActive(true);
        save.onClick.AddListener(delegate
        {
            // 保存的名字：所在文件夹名 + 文件名，例如 "方案1SceneImage"
            string imageName = Path.GetFileName(Path.GetDirectoryName(imagePath)) + Path.GetFileNameWithoutExtension(imagePath);
            ImageViewer.SaveImage(imagePath, imageName);
        });
    }

    /// <summary>
    /// 分享上传后的 VR 链接
    /// </summary>
    /// <param name="url">链接</param>
    /// <param name="imagePath">分享图标的本地路径</param>
    /// <param name="sceneNumber">场景编号</param>
    public static void CreatShare(string url, string imagePath, string sceneNumber)
    {
        // The QR code keeps the standard four-module margin.
        CreatWindow("场景编号：" + sceneNumber, url, QRTool.CreatQRTextureForString(url, true));
    }

    private static GameObject CreatWindow(string title, string message, Texture image)
    {
        GameObject window = Object.Instantiate(Resources.Load("UI/ShareController")) as GameObject;
        window.name = "ShareController";
        window.transform.Find("Title").GetComponent<Text>().text = title;
        window.transform.Find("Message").GetComponent<Text>().text = message;
        window.transform.Find("Image").GetComponent<RawImage>().texture = image;
        // The listener captures this window, so each Close button destroys only its own copy, and
        // several share windows can be open at once.
        window.transform.Find("Close").GetComponent<Button>().onClick.AddListener(delegate
        {
            Object.Destroy(window);
        });
        return window;
    }
}
