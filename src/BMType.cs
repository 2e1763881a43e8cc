/// <summary>
/// 模板铺贴面的类型。名称会作为子串匹配（lookupdatabase.xml 的 type、TypeImageList 的图片名、paving.xml 的 modetype），
/// 所以任何一个名称都不能是另一个名称的子串。
/// </summary>
public enum BMType
{
    DM,//地面
    QM,//墙面
    YX,//腰线
    BJX,//波打线
    QX,//墙裙
    MB//木板
}
