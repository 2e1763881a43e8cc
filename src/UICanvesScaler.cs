using UnityEngine;

/// <summary>
/// 画布缩放：界面按 1024 宽的参考分辨率（1024x768）随屏幕宽度缩放
/// </summary>
public static class UICanvesScaler
{
    // 参考分辨率的宽度
    private const float ReferenceWidth = 1024f;

    /// <summary>
    /// 画布高度（参考单位）：屏幕高度按宽度比例换算
    /// </summary>
    public static float GetScaleHeight()
    {
        return Screen.height * ReferenceWidth / Screen.width;
    }
}
