/*
 * Exposes the most recently awakened instance through the static Init, holding the grout colours,
 * the grout textures and the selected index of each. When the inspector leaves the texture list
 * empty, Awake builds one default texture.
 */
using UnityEngine;

/// <summary>
/// 砖缝的颜色和样式选择
/// </summary>
public class RejectController : MonoBehaviour
{
    public static RejectController Init;

    public Color[] ZhuanfengColor = new Color[] { Color.white, Color.black };//砖缝颜色
    public int ZhuanfengColorIndex;//当前砖缝颜色
    public Texture[] ZhuanfengList = new Texture[0];//砖缝样式
    public int ZhuanfengIndex;//当前砖缝样式

    void Awake()
    {
        Init = this;
        // 没有设置砖缝样式时用一条默认的细缝：边缘一像素不透明，其余透明
        if (ZhuanfengList == null || ZhuanfengList.Length == 0)
        {
            Texture2D line = new Texture2D(16, 16);
            Color[] pixels = new Color[16 * 16];
            for (int y = 0; y < 16; y++)
            {
                for (int x = 0; x < 16; x++)
                {
                    // Example: pixels (0,5) and (7,0) are opaque white and (3,4) is transparent,
                    // so tiling this 16-pixel texture draws one-pixel lines along each tile's left
                    // and bottom edges.
                    pixels[y * 16 + x] = (x == 0 || y == 0) ? Color.white : new Color(1, 1, 1, 0);
                }
            }
            line.SetPixels(pixels);
            line.Apply();
            line.name = "ZhuanFeng";
            ZhuanfengList = new Texture[] { line };
        }
    }
}
