/*
 * Builds a tiled pattern texture for floor paving by repeating the selected product texture cols
 * by rows times across a texture the size of the pattern camera's render target. setModeTexture
 * rebuilds it after a product change, and the result is stored in ConventionTexture both there and
 * inside CreatConventionTexture.
 */
using UnityEngine;

/// <summary>
/// 常规铺贴：用选中的产品贴图拼出 WidthScale x HeightScale 块砖的图案，供地面铺贴使用
/// </summary>
public class ConventionController : MonoBehaviour
{
    public static ConventionController UserConvention;

    public float WidthScale = 1;//图案横向的砖块数
    public float HeightScale = 1;//图案纵向的砖块数
    public Texture2D ConventionTexture;//当前的图案贴图
    public bool ModeNoZhuanFeng;//为true时开启砖缝
    public GameObject CvMode;//当前的铺贴样式，名称参与铺贴比较

    void Awake()
    {
        UserConvention = this;
    }

    /// <summary>
    /// 选中新的产品后重新生成图案
    /// </summary>
    public void setModeTexture()
    {
        ConventionTexture = CreatConventionTexture();
    }

    /// <summary>
    /// 用选中的产品贴图生成图案贴图：横向 WidthScale 块、纵向 HeightScale 块砖，
    /// 大小与图案相机的 targetTexture 相同。没有选中产品时返回null。
    /// </summary>
    public Texture2D CreatConventionTexture()
    {
        Texture2D source = TextureController.UserTexture.SelectTexture;
        if (source == null)
        {
            return null;
        }
        int sw = source.width;
        int sh = source.height;
        // Scales below 1 are clamped to one tile, and fractional scales are floored, so a
        // WidthScale of 2.7 gives 2 columns.
        int cols = WidthScale < 1 ? 1 : Mathf.FloorToInt(WidthScale);
        int rows = HeightScale < 1 ? 1 : Mathf.FloorToInt(HeightScale);

        RenderTexture target = PublicModeClass.UserMode.ConventionCamera.GetComponent<Camera>().targetTexture;
        int w = target.width;
        int h = target.height;

        Color[] src = source.GetPixels(0, 0, sw, sh);
        Color[] dst = new Color[w * h];
        for (int y = 0; y < h; y++)
        {
            // Maps each target row to a source row so that the source repeats rows times. For
            // example, with h 512, rows 2 and sh 256, y 300 gives 300*2*256/512 = 300, then 300 %
            // 256 = 44. The long cast keeps the product from overflowing int.
            int sy = (int)((long)y * rows * sh / h) % sh;
            for (int x = 0; x < w; x++)
            {
                int sx = (int)((long)x * cols * sw / w) % sw;
                dst[y * w + x] = src[sy * sw + sx];
            }
        }

        Texture2D pattern = new Texture2D(w, h, TextureFormat.RGB24, true);
        pattern.SetPixels(dst);
        pattern.Apply();
        pattern.name = source.name;
        ConventionTexture = pattern;
        return pattern;
    }
}
