/*
 * Registers the instance in Awake and copies TextureController's selected texture to the chosen
 * part; nothing happens if either one is missing.
 */
using UnityEngine;

/// <summary>
/// 拼花工具：把选中的产品贴图放到拼花当前选中的部件上
/// </summary>
public class PinhuaController : MonoBehaviour
{
    public static PinhuaController UserController;

    public bool IsChangeTexture;//拼花工具正在等待产品贴图
    public bool CreatPinhua;//正在创建拼花，此时忽略场景点击
    public Renderer SelectPart;//拼花中当前选中的部件

    void Awake()
    {
        UserController = this;
    }

    /// <summary>
    /// 把当前选中的产品贴图应用到选中的部件
    /// </summary>
    public void ChangeTexture()
    {
        if (SelectPart != null && TextureController.UserTexture.SelectTexture != null)
        {
            // Renderer.material gives this renderer its own material instance, so other parts keep
            // their texture.
            SelectPart.material.mainTexture = TextureController.UserTexture.SelectTexture;
        }
    }
}
