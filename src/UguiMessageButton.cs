/// <summary>
/// 消息框中被点击的按钮
/// </summary>
public enum UguiMessageButton
{
    // 确定按钮
    Ok,
    // 取消按钮
    Canel
}
