using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 3D模板场景的主界面（Resources "Canvas"）
/// </summary>
public class UIController : MonoBehaviour
{
    public static UIController UIObject;

    public Toggle IsSelect;//当前选中的功能按钮，选择产品时关闭
    public GameObject BottomMiddle;//底部中间栏，只对public产品显示
    public Transform BottomList;//子物体 Convention Irregular Combination Pinhua 各带一个Button
    public Toggle QuanjingBtn;//全景按钮，打开时不响应点击铺贴
    public Button ChexiaoBtn;//撤销
    public Button HuanyuanBtn;//还原
    public float AnimSpeed = 0.3f;//产品选择列表翻页时间

    public GameObject IrregularPanel;//异形铺贴面板
    public GameObject PinhuaPanel;//拼花面板
    public GameObject CombinationPanel;//组合铺贴面板
    public GameObject QRPanel;//扫码面板

    void Awake()
    {
        // Other scripts reach this screen through UIObject, and the last UIController to wake is
        // the one they get.
        UIObject = this;
    }

    /// <summary>
    /// 打开异形铺贴面板
    /// </summary>
    public void Irregular_Show()
    {
        IrregularPanel.SetActive(true);
    }

    /// <summary>
    /// 关闭异形铺贴面板
    /// </summary>
    public void Irregular_Canel()
    {
        IrregularPanel.SetActive(false);
    }

    /// <summary>
    /// 关闭拼花面板，拼花工具不再等待产品贴图
    /// </summary>
    public void Pinhua_Canel()
    {
        PinhuaPanel.SetActive(false);
        // Both flags are cleared so the pinhua tool stops waiting for a texture.
        // PinhuaController.UserController must be set, or this throws.
        PinhuaController.UserController.IsChangeTexture = false;
        PinhuaController.UserController.CreatPinhua = false;
    }

    /// <summary>
    /// 关闭组合铺贴面板，组合工具不再等待产品贴图
    /// </summary>
    public void Combination_Canel()
    {
        CombinationPanel.SetActive(false);
        // CombinationClass.CmbObject must be set when this panel closes, or this throws.
        CombinationClass.CmbObject.IsChangeTexture = false;
    }

    /// <summary>
    /// 关闭扫码面板
    /// </summary>
    public void QRCanel()
    {
        QRPanel.SetActive(false);
    }
}
