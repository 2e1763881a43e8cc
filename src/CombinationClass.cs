/*
 * Holds the combination tool's selected cell and copies the globally selected product texture into
 * it. Awake publishes the instance as CmbObject, so only the last one to wake is reachable.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 组合铺贴工具：把选中的产品贴图放进组合中当前选中的格子
/// </summary>
public class CombinationClass : MonoBehaviour
{
    public static CombinationClass CmbObject;

    public bool IsChangeTexture;//组合工具正在等待产品贴图
    public bool IsChangedTexture;//选择了已保存的组合图片
    public RawImage SelectItem;//组合中当前选中的格子

    void Awake()
    {
        CmbObject = this;
    }

    /// <summary>
    /// 把当前选中的产品贴图应用到选中的格子
    /// </summary>
    public void ChangeTexture()
    {
        // Does nothing when no cell is selected or no product texture is selected.
        if (SelectItem != null && TextureController.UserTexture.SelectTexture != null)
        {
            SelectItem.texture = TextureController.UserTexture.SelectTexture;
        }
    }
}
