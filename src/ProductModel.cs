/// <summary>
/// 模型类型
/// </summary>
public enum ProductModel
{
    Solution,//方案模块
    Creat//产品配置模块
}
