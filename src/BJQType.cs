/*
 * Marks a template paving surface with its BMType and converts between that enum and text.
 * StringToBMType parses a name without regard to case, and GetTypeString gives the Chinese label,
 * falling back to the enum name for a value that has no case.
 */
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
    /// </summary>
    public static BMType StringToBMType(string modeType)
    {
        // Enum.Parse throws an ArgumentException for a name that matches no member, so callers
        // must pass a valid modetype.
        return (BMType)Enum.Parse(typeof(BMType), modeType, true);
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
