/*
 * Computes how many tiles cover a floor or wall. Choosing a size in either dropdown parses the
 * tile size and immediately recomputes from the two text inputs. Editing the inputs does not
 * recompute here; only the dropdown handlers call Calculate.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 地面、墙面计算器：按选中的砖规格（下拉框，"宽x高" 毫米）和输入的面积尺寸（米）算出需要的砖块数
/// </summary>
public class JSQController : MonoBehaviour
{
    public static JSQController UserJSQ;

    public int type = 1;//1 地面计算器，其他 墙面计算器
    public InputField WidthInput;//地面：房间宽；墙面：墙宽（米）
    public InputField HeightInput;//地面：房间长；墙面：墙高（米）
    public Text ResultText;//需要的砖块数

    private float TileWidth;//砖宽（毫米）
    private float TileHeight;//砖高（毫米）

    void Awake()
    {
        UserJSQ = this;
    }

    /// <summary>
    /// 地面计算器选择了砖规格
    /// </summary>
    public void FloorCombox_Click(string item)
    {
        SetTileSize(item);
        Calculate();
    }

    /// <summary>
    /// 墙面计算器选择了砖规格
    /// </summary>
    public void WallCombox_Click(string item)
    {
        SetTileSize(item);
        Calculate();
    }

    private void SetTileSize(string item)
    {
        // The sizes are reset first, so a selection that fails to parse leaves 0 and clears the
        // result.
        TileWidth = 0;
        TileHeight = 0;
        // 'x', 'X', '*' and '×' all split the text. Anything that doesn't give exactly two
        // numbers, such as "600x600x10", keeps both sizes at 0.
        string[] size = item.Split('x', 'X', '*', '×');
        float w, h;
        if (size.Length == 2 && float.TryParse(size[0].Trim(), out w) && float.TryParse(size[1].Trim(), out h))
        {
            TileWidth = w;
            TileHeight = h;
        }
    }

    /// <summary>
    /// 每个方向按整块向上取整：块数 = ceil(宽/砖宽) x ceil(高/砖高)。尺寸不全时清空结果。
    /// </summary>
    private void Calculate()
    {
        float width, height;
        if (TileWidth <= 0 || TileHeight <= 0
            || !float.TryParse(WidthInput.text, out width) || !float.TryParse(HeightInput.text, out height)
            || width <= 0 || height <= 0)
        {
            ResultText.text = string.Empty;
            return;
        }
        // Metres are converted to millimetres before dividing. Example: 3.5 m by 2.1 m with
        // 600x600 tiles gives ceil(5.83)=6 across and ceil(3.5)=4 down, so 24 tiles.
        long across = (long)System.Math.Ceiling(width * 1000 / TileWidth);
        long down = (long)System.Math.Ceiling(height * 1000 / TileHeight);
        ResultText.text = (across * down).ToString();
    }
}
