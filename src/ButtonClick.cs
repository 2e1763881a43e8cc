using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 挂在 Button 上，点击时发出 ButtonOnClick 事件并传出该 Button
/// </summary>
public class ButtonClick : MonoBehaviour
{
    public delegate void ButtonClickEventHandler(Button Btn);
    /// <summary>
    /// 按钮点击事件
    /// </summary>
    public event ButtonClickEventHandler ButtonOnClick;

    private Button Btn;

    void Awake()
    {
        Btn = GetComponent<Button>();
        Btn.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        if (ButtonOnClick != null)
        {
            ButtonOnClick(Btn);
        }
    }
}
