/*
 * Encodes text as a UTF-8 QR code through ZXing into a BitMatrix requested at 256 by 256. It then
 * copies the matrix cell by cell into an uncompressed RGB texture sized from the matrix's actual
 * width and height. The bool overload only maps true to a margin of four modules and false to
 * none.
 */
using System.Collections.Generic;
using UnityEngine;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

/// <summary>
/// 把文字编码成二维码贴图（给 RawImage.texture 用），编码用 ZXing
/// </summary>
public static class QRTool
{
    // 二维码贴图的边长（像素）
    private const int TextureSize = 256;
    // ZXing 默认的二维码空白边（模块数）
    private const int DefaultMargin = 4;

    /// <summary>
    /// 生成二维码贴图
    /// </summary>
    /// <param name="hasMargin">是否保留标准的空白边（false 为无空白边）</param>
    public static Texture2D CreatQRTextureForString(string text, bool hasMargin)
    {
        return CreatQRTextureForString(text, hasMargin ? DefaultMargin : 0);
    }

    /// <summary>
    /// 生成二维码贴图
    /// </summary>
    /// <param name="margin">空白边宽度（模块数）</param>
    public static Texture2D CreatQRTextureForString(string text, int margin)
    {
        Dictionary<EncodeHintType, object> hints = new Dictionary<EncodeHintType, object>();
        hints[EncodeHintType.CHARACTER_SET] = "UTF-8";
        hints[EncodeHintType.MARGIN] = margin;
        BitMatrix matrix = new QRCodeWriter().encode(text, BarcodeFormat.QR_CODE, TextureSize, TextureSize, hints);

        int width = matrix.Width;
        int height = matrix.Height;
        Color[] pixels = new Color[width * height];
        // Example with height 256: matrix row 0, the top of the code, goes to texture row 255,
        // which Unity draws at the top; without the flip the code would appear upside down.
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // 贴图的像素行从下往上，二维码的行从上往下
                pixels[(height - 1 - y) * width + x] = matrix[x, y] ? Color.black : Color.white;
            }
        }
        Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
        texture.SetPixels(pixels);
        // Apply uploads the pixels set above; without it the texture would not show them.
        texture.Apply();
        return texture;
    }
}
