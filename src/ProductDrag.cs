using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 产品列表项：把产品从列表拖到三维墙地面上。
/// 拖动要靠指针事件，本引擎没有指针输入，所以不会开始拖动，IsDrag 一直为 false。
/// </summary>
public class ProductDrag : MonoBehaviour
{
    /// <summary>
    /// 是否正在拖动产品
    /// </summary>
    public static bool IsDrag;
    /// <summary>
    /// 所在列表的 ScrollRect
    /// </summary>
    public ScrollRect ParentScrollRect;
}
