/// <summary>
/// 服务器订单列表（orderlist）中的一条订单。
/// </summary>
public class OrderData
{
    public string OrderId;
    public string OrderNumber;
    public string OrderTime;
    public string OrderTotal;
    public string OrderPay;
    public string OrderState;
    public string OrderWay;
    public string OrderNote;
    public string OrderMinImage;
    public string OrderBigImage;
    public string CustomerName;
    public string CustomerPhone;
    public string CustomerAddress;
    /// <summary>
    /// JSWidth, JSHeight and JSTotal are kept as strings like every other field; nothing is parsed
    /// here.
    /// </summary>
    public string JSWidth;
    public string JSHeight;
    public string JSTotal;

    /// <summary>
    /// Copies all sixteen arguments into the fields of the same name. Every parameter is a string,
    /// so callers must keep the positional order; a swapped pair still compiles.
    /// </summary>
    public OrderData(string OrderId, string OrderNumber, string OrderTime, string OrderTotal, string OrderPay, string OrderState, string OrderWay, string OrderNote,
        string OrderMinImage, string OrderBigImage, string CustomerName, string CustomerPhone, string CustomerAddress, string JSWidth, string JSHeight, string JSTotal)
    {
        // this. is needed because each parameter has the same name as the field it sets and hides
        // it.
        this.OrderId = OrderId;
        this.OrderNumber = OrderNumber;
        this.OrderTime = OrderTime;
        this.OrderTotal = OrderTotal;
        this.OrderPay = OrderPay;
        this.OrderState = OrderState;
        this.OrderWay = OrderWay;
        this.OrderNote = OrderNote;
        this.OrderMinImage = OrderMinImage;
        this.OrderBigImage = OrderBigImage;
        this.CustomerName = CustomerName;
        this.CustomerPhone = CustomerPhone;
        this.CustomerAddress = CustomerAddress;
        this.JSWidth = JSWidth;
        this.JSHeight = JSHeight;
        this.JSTotal = JSTotal;
    }
}
