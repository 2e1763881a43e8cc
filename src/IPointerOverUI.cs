using UnityEngine.EventSystems;

/// <summary>
/// 判断指针是否在 UI 上（在 UI 上时三维场景不响应点击和拖动）。
/// </summary>
public class IPointerOverUI
{
    public static IPointerOverUI Instance = new IPointerOverUI();

    public bool IsPointerOverUIObject()
    {
        return EventSystem.current.IsPointerOverGameObject();
    }
}
