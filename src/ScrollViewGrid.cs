using UnityEngine;

/// <summary>
/// 产品列表 ScrollRect 上的网格组件，重建列表时被关闭（只用到 enabled）
/// </summary>
public class ScrollViewGrid : MonoBehaviour
{
}
