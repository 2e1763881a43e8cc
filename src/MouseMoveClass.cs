/*
 * Keeps the last pointer position per axis in static fields, so each axis reports movement since
 * that axis was last read or since Initialize. On the frame the left button goes down the result
 * is 0, which stops a jump from where the previous drag ended.
 */
using UnityEngine;

/// <summary>
/// 触摸屏上代替 Input.GetAxis("Mouse X"/"Mouse Y")：指针（第一个触点或鼠标）每次读取以来移动的像素
/// </summary>
public static class MouseMoveClass
{
    static float LastX;
    static float LastY;

    /// <summary>
    /// 鼠标按下时重设起点
    /// </summary>
    public static void Initialize()
    {
        Vector2 p = Pointer();
        LastX = p.x;
        LastY = p.y;
    }

    public static float MoveX()
    {
        float x = Pointer().x;
        float move = Input.GetMouseButtonDown(0) ? 0 : x - LastX;
        LastX = x;
        return move;
    }

    public static float MoveY()
    {
        float y = Pointer().y;
        float move = Input.GetMouseButtonDown(0) ? 0 : y - LastY;
        LastY = y;
        return move;
    }

    static Vector2 Pointer()
    {
        if (Input.touchCount > 0)
        {
            // While touching, the first touch point takes priority over the mouse position.
            return Input.GetTouch(0).position;
        }
        return new Vector2(Input.mousePosition.x, Input.mousePosition.y);
    }
}
