using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 挂在 Toggle 上，isOn 每次改变（开和关）时发出 ValueChange 事件并传出该 Toggle
/// </summary>
public class ToggleValueChange : MonoBehaviour
{
    public delegate void ToggleValueChangeEventHandler(Toggle Tog);
    public delegate void LongPressEventHandler(Toggle Tog);
    /// <summary>
    /// 值改变事件
    /// </summary>
    public event ToggleValueChangeEventHandler ValueChange;
    /// <summary>
    /// 长按事件（本引擎没有指针输入，长按无法发生，所以不会触发）
    /// </summary>
#pragma warning disable 67
    public event LongPressEventHandler LongPress;
#pragma warning restore 67

    private Toggle Tog;

    void Awake()
    {
        Tog = GetComponent<Toggle>();
        Tog.onValueChanged.AddListener(OnValueChange);
    }

    private void OnValueChange(bool isOn)
    {
        if (ValueChange != null)
        {
            ValueChange(Tog);
        }
    }
}
