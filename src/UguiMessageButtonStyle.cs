/// <summary>
/// 消息框的按钮样式
/// </summary>
public enum UguiMessageButtonStyle
{
    // 只有确定按钮
    Ok,
    // 确定和取消两个按钮
    OkAndCanel
}
