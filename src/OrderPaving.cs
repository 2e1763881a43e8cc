/// <summary>
/// 方案的铺贴清单（OrderController.PavingInit）：读取方案文件夹中的 paving.xml，
/// 显示方式与订单的铺贴清单（ManageOrderPaving）相同。
/// </summary>
public class OrderPaving : ManageOrderPaving
{
    /// <summary>
    /// 加载方案的铺贴信息
    /// </summary>
    /// <param name="planPath">方案文件夹</param>
    public new void LoadPaving(string planPath)
    {
        base.LoadPaving("file://" + GlobeClass.EscapeURL(planPath + "/paving.xml"));
    }
}
