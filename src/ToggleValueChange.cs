/*
 * Forwards every change of the Toggle's onValueChanged, on or off, as a ValueChange event carrying
 * the Toggle. It also detects a long press from pointer down and up plus a per-frame check in
 * Update. Pressed is cleared when the press fires or when the pointer is released, so one hold
 * gives at most one LongPress.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 挂在 Toggle 上，isOn 每次改变（开和关）时发出 ValueChange 事件并传出该 Toggle
/// </summary>
public class ToggleValueChange : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public delegate void ToggleValueChangeEventHandler(Toggle Tog);
    public delegate void LongPressEventHandler(Toggle Tog);
    /// <summary>
    /// 值改变事件
    /// </summary>
    public event ToggleValueChangeEventHandler ValueChange;
    /// <summary>
    /// 长按事件：按住 Toggle 超过 LongPressTime 秒时发出一次
    /// </summary>
    public event LongPressEventHandler LongPress;
    private const float LongPressTime = 1f;//长按时间（秒）

    private Toggle Tog;
    private bool Pressed;
    private float PressTime;

    void Awake()
    {
        // This needs a Toggle on the same object; otherwise GetComponent returns null and
        // AddListener throws.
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

    public void OnPointerDown(PointerEventData eventData)
    {
        Pressed = true;
        PressTime = Time.time;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Pressed = false;
    }

    void Update()
    {
        // With LongPressTime 1, a press at time 4.2 fires on the first frame at or after 5.2;
        // releasing at 5.0 clears Pressed, and nothing fires.
        if (Pressed && Time.time - PressTime >= LongPressTime)
        {
            Pressed = false;
            if (LongPress != null)
            {
                LongPress(Tog);
            }
        }
    }
}
