/// <summary>
/// 方案还原：PlanPage 在叠加加载方案场景之前设置，场景（ModeStaticClass）据此决定贴图来自方案还是默认检查。
/// </summary>
public static class PlanController
{
    /// <summary>
    /// 是否正在还原方案
    /// </summary>
    public static bool IsLoadPlan;
    /// <summary>
    /// 正在还原的方案名，没有方案时为 string.Empty（ModeStaticClass 以 == string.Empty 判断）
    /// </summary>
    public static string LoadPlanName = string.Empty;
}
