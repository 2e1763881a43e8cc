using UnityEngine;

/// <summary>
/// 切割工具：切割进行中时接收选中的产品贴图
/// </summary>
public class CutController : MonoBehaviour
{
    public static CutController UserCut;

    public bool IsCut;//正在切割

    void Awake()
    {
        // The last instance to wake becomes UserCut.
        UserCut = this;
    }

    /// <summary>
    /// 接收要切割的产品贴图
    /// </summary>
    public void GetProduct(Texture2D tex)
    {
    }
}
