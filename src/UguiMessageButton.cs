/// <summary>
/// 消息框中被点击的按钮
/// </summary>
public enum UguiMessageButton
{
    // 确定按钮：代码中有 Ok、OK、Button_Ok 三种写法，都是同一个值
    Ok,
    OK = Ok,
    Button_Ok = Ok,
    // 取消按钮
    Canel
}
