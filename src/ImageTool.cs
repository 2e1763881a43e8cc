using System.IO;
using UnityEngine;

/// <summary>
/// 从本地图片文件（jpg、png）读取 Texture2D 和 Sprite
/// </summary>
public static class ImageTool
{
    /// <summary>
    /// 读取图片为 Sprite（整张图，中心为轴心），文件不存在时返回 null
    /// </summary>
    /// <param name="mipChain">是否生成 mipmap</param>
    public static Sprite LoadSpritByPath(string path, bool mipChain)
    {
        Texture2D texture = LoadTexture2DByPath(path, mipChain);
        if (texture == null)
        {
            return null;
        }
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// 读取图片为 RGB24 的 Texture2D，文件不存在时返回 null
    /// </summary>
    /// <param name="mipChain">是否生成 mipmap</param>
    public static Texture2D LoadTexture2DByPath(string path, bool mipChain)
    {
        return LoadTexture2DByPath(path, TextureFormat.RGB24, mipChain, 0f, false);
    }

    /// <summary>
    /// 读取图片为 Texture2D，文件不存在或不是图片时返回 null
    /// </summary>
    /// <param name="format">贴图格式</param>
    /// <param name="mipChain">是否生成 mipmap</param>
    /// <param name="mipMapBias">mipmap 偏移</param>
    /// <param name="linear">是否线性颜色空间（只影响显卡上的颜色换算，这里不用）</param>
    public static Texture2D LoadTexture2DByPath(string path, TextureFormat format, bool mipChain, float mipMapBias, bool linear)
    {
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
        {
            return null;
        }
        Texture2D texture = new Texture2D(2, 2, format, mipChain);
        if (!texture.LoadImage(File.ReadAllBytes(path)))
        {
            return null;
        }
        texture.mipMapBias = mipMapBias;
        return texture;
    }
}
