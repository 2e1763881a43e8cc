using UnityEngine;
using System;

/// <summary>
/// 挂在模板铺贴面上，标明这个面的类型
/// </summary>
public class BJQType : MonoBehaviour
{
    public BMType Type;

    /// <summary>
    /// paving.xml 的 modetype（BMType 名称，如 "DM"，大小写不限）转成 BMType。
    /// 也接受 GetTypeString 的中文名称；无法识别时为地面。
    /// </summary>
    public static BMType StringToBMType(string modeType)
    {
        string text = modeType == null ? string.Empty : modeType.Trim();
        foreach (BMType type in Enum.GetValues(typeof(BMType)))
        {
            if (string.Equals(type.ToString(), text, StringComparison.OrdinalIgnoreCase) || GetTypeString(type) == text)
            {
                return type;
            }
        }
        return BMType.DM;
    }

    /// <summary>
    /// 类型的中文名称，显示在订单产品行中并随订单提交
    /// </summary>
    public static string GetTypeString(BMType type)
    {
        switch (type)
        {
            case BMType.DM:
                return "地面";
            case BMType.QM:
                return "墙面";
            case BMType.YX:
                return "腰线";
            case BMType.BJX:
                return "波打线";
            case BMType.QX:
                return "墙裙";
            case BMType.MB:
                return "木板";
            default:
                return type.ToString();
        }
    }
}
