using System.Collections;

/// <summary>
/// 订单铺贴 XML 中的一个铺贴项（按 objectname 存入 Hashtable）。
/// </summary>
public class ModePavingInformation
{
    /// <summary>
    /// 铺贴方式：常规铺贴、组合铺贴、不规则铺贴、拼花
    /// </summary>
    public string PavingName;
    /// <summary>
    /// 铺贴编号，也是缩略图文件名
    /// </summary>
    public string PavingNum;
    /// <summary>
    /// 产品 Id 列表
    /// </summary>
    public ArrayList ProductNames;

    public ModePavingInformation(string pavingName, string pavingNum, ArrayList productNames)
    {
        PavingName = pavingName;
        PavingNum = pavingNum;
        ProductNames = productNames;
    }
}
