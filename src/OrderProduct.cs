using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 订单产品行（Resources Order/OrderProductBase 的根物体）：保存该行的数据，
/// 用户改完价格（子物体 PriceInputField 结束编辑）时发出 PriceChange 事件。
/// </summary>
public class OrderProduct : MonoBehaviour
{
    public delegate void PriceChangeEventHandler();
    /// <summary>
    /// 价格改变事件
    /// </summary>
    public event PriceChangeEventHandler PriceChange;

    /// <summary>
    /// 价格输入框
    /// </summary>
    public InputField PriceInputField;
    /// <summary>
    /// 备注输入框
    /// </summary>
    public InputField NoteInputField;

    /// <summary>
    /// 产品编号
    /// </summary>
    public string ProductNumber = string.Empty;
    /// <summary>
    /// 场景编号（方案产品才有）
    /// </summary>
    public string SceneNumber = string.Empty;
    /// <summary>
    /// 铺贴位置类型（方案产品才有）
    /// </summary>
    public string ModeType = string.Empty;

    private bool priceLock;

    void Awake()
    {
        PriceInputField.onEndEdit.AddListener(PriceEnd);
    }

    /// <summary>
    /// 价格（价格输入框中的数字，不是数字时为 0）
    /// </summary>
    public float Price
    {
        get
        {
            float price;
            if (float.TryParse(PriceInputField.text, out price))
            {
                return price;
            }
            return 0;
        }
    }

    /// <summary>
    /// 价格锁：锁上时价格不能编辑
    /// </summary>
    public bool PriceLock
    {
        get { return priceLock; }
        set
        {
            priceLock = value;
            PriceInputField.interactable = !value;
        }
    }

    /// <summary>
    /// 备注
    /// </summary>
    public string Note
    {
        get { return NoteInputField.text; }
    }

    //价格输入结束
    private void PriceEnd(string text)
    {
        float price;
        if (!float.TryParse(text, out price))
        {
            PriceInputField.text = "0";
        }
        if (PriceChange != null)
        {
            PriceChange();
        }
    }
}
