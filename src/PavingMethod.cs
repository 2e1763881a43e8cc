/// <summary>
/// 模型的铺贴方式
/// </summary>
public enum PavingMethod
{
    ruleMatrix,//规则矩阵铺贴（常规的矩形瓷砖铺贴）
    Irregular//异形铺贴
}
