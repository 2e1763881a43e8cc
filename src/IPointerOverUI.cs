/// <summary>
/// 判断指针是否在 UI 上（在 UI 上时三维场景不响应点击和拖动）。
/// 本引擎没有指针悬停在 UI 上的判断，所以总是 false。
/// </summary>
public class IPointerOverUI
{
    public static IPointerOverUI Instance = new IPointerOverUI();

    public bool IsPointerOverUIObject()
    {
        return false;
    }
}
