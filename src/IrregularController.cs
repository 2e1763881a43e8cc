/*
 * Builds a staggered tile pattern from TextureController's selected texture. Awake registers the
 * instance as UserIrregular. SetTexture replaces IrregularTexture and updates Width and Height to
 * the new pattern's pixel size.
 */
using UnityEngine;

/// <summary>
/// 异形铺贴：用选中的产品贴图生成工字铺图案（每隔一行错开半块砖），供地面铺贴使用
/// </summary>
public class IrregularController : MonoBehaviour
{
    public static IrregularController UserIrregular;

    public Texture2D IrregularTexture;//当前的图案贴图，为null时不铺贴
    public string IrregularCN = "工字铺";//图案编号
    public float SizeScaleValue = 1;//图案像素与砖块像素的比例
    public int Width;//图案宽（像素）
    public int Height;//图案高（像素）

    void Awake()
    {
        UserIrregular = this;
    }

    /// <summary>
    /// 用新选中的产品生成图案：两块砖宽、两行高，第二行错开半块砖
    /// </summary>
    public void SetTexture()
    {
        Texture2D source = TextureController.UserTexture.SelectTexture;
        if (source == null)
        {
            // With no product selected nothing changes, and the previous pattern stays in use.
            return;
        }
        int sw = source.width;
        int sh = source.height;
        int w = sw * 2;
        int h = sh * 2;
        Color[] src = source.GetPixels(0, 0, sw, sh);
        Color[] dst = new Color[w * h];
        for (int y = 0; y < h; y++)
        {
            // Example: a 100x60 source gives a 200x120 pattern. Rows 0–59 copy the source
            // unchanged; rows 60–119 read from x+50, wrapping with % sw, so the upper pair of
            // tiles is shifted by half a tile.
            int shift = y < sh ? 0 : sw / 2;
            int sy = y % sh;
            for (int x = 0; x < w; x++)
            {
                dst[y * w + x] = src[sy * sw + (x + shift) % sw];
            }
        }
        Texture2D pattern = new Texture2D(w, h, TextureFormat.RGB24, true);
        pattern.SetPixels(dst);
        pattern.Apply();
        pattern.name = source.name;
        IrregularTexture = pattern;
        Width = w;
        Height = h;
    }
}
