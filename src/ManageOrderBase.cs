/*
 * Backs one order row in the list. SetOrderInformation stores the order's values in public fields
 * and writes them into the row's child Text and Image controls, and Clear blanks both.
 * ManageOrderAdmin later reads these public fields, rather than its own reply, to fill the detail
 * header. GetUIControls resolves the child controls lazily, so either public method can be called
 * first.
 */
using UnityEngine.UI;
using UnityEngine;

public class ManageOrderBase : MonoBehaviour {
    private Text OrderNumberText, OrderTimeText, OrderWayText, OrderTotalText, OrderPayText;
    private Text CustomerNameText, CustomerPhoneText, CustomerAddressText, OrderStateText;
    private Image OrderImage;
    /// <summary>
    /// These values are public so the admin screen can read them when the row is clicked.
    /// OrderTotal is stored but not shown in the row.
    /// </summary>
    public string OrderNumber, OrderTime, OrderWay, OrderTotal, OrderPay, OrderState;
    public string CustomerName, CustomerPhone, CustomerAddress;
    public Sprite MinImage;
    public string BigImage;
    public string JSSize;
    public string JSTotal;
    //获取UI控件
    public void GetUIControls() {
        // Only OrderImage is checked, so the lookups run once, on the first call to either public
        // method.
        if(OrderImage == null) {
            OrderNumberText = transform.FindChild("OrderNumber").GetComponent<Text>();
            OrderTimeText = transform.FindChild("Information/TimeText").GetComponent<Text>();
            OrderWayText = transform.FindChild("Information/WayText").GetComponent<Text>();
            OrderPayText = transform.FindChild("Information/PayText").GetComponent<Text>();
            OrderStateText = transform.FindChild("Information/StateText").GetComponent<Text>();
            CustomerNameText = transform.FindChild("Information/CustomerNameText").GetComponent<Text>();
            CustomerPhoneText = transform.FindChild("Information/CustomerPhoneText").GetComponent<Text>();
            CustomerAddressText = transform.FindChild("Information/CustomerAddressText").GetComponent<Text>();
            OrderImage = transform.FindChild("OrderImage").GetComponent<Image>();
        }
    }

    public void SetOrderInformation(string _orderNumber, string _orderTime, string _orderWay, string _orderTotal, string _orderPay, string _orderState, string _customerName, string _customerPhone, string _customerAddress, Sprite _image,string _bigImage,string _jssize,string _jstotal) {
        GetUIControls();
        OrderNumber = _orderNumber;
        OrderTime = _orderTime;
        // "0" maps to 物流, and any other value, including an empty one, maps to 自提. The converted
        // label is what the detail panel shows.
        OrderWay = _orderWay == "0" ? "物流" : "自提";
        OrderTotal = _orderTotal;
        OrderPay = _orderPay;
        // The raw code is kept so that the label below and the delete-button rule can both test
        // it.
        OrderState = _orderState;
        CustomerName = _customerName;
        CustomerPhone = _customerPhone;
        CustomerAddress = _customerAddress;
        MinImage = _image;
        BigImage = _bigImage;
        JSSize = _jssize;
        JSTotal = _jstotal;
        OrderImage.sprite = _image;
        OrderNumberText.text = OrderNumber;
        OrderTimeText.text = "下单时间：" + OrderTime;
        OrderWayText.text = "提货方式：" + OrderWay;
        OrderPayText.text = "实际付款：" + OrderPay;
        OrderStateText.text = "订单状态：" + ConversionState(_orderState);
        CustomerNameText.text = "姓名：" + CustomerName;
        CustomerPhoneText.text = "电话：" + CustomerPhone;
        CustomerAddressText.text = "地址：" + CustomerAddress;
        // The delete button is shown only for codes 0, 1 and 7.
        if(_orderState == "0" || _orderState == "1" || _orderState == "7") {
            transform.FindChild("Edit/DeleteBtn").gameObject.SetActive(true);
        } else {
            transform.FindChild("Edit/DeleteBtn").gameObject.SetActive(false);
        }
    }
    //转换订单状态
    private string ConversionState(string _orderState) {
        // Same mapping as the admin screen's, but without "all". An unknown code gives an empty
        // label.
        string State = string.Empty;
        switch(_orderState) {
            case "0":
                State = "订单确认中";
                break;
            case "1":
                State = "未付款";
                break;
            case "2":
                State = "已付款";
                break;
            case "3":
                State = "处理中";
                break;
            case "4":
                State = "已发货";
                break;
            case "5":
                State = "已收货";
                break;
            case "6":
                State = "退货";
                break;
            case "7":
                State = "已完成";
                break;
            case "8":
                State = "异常订单";
                break;
            case "9":
                State = "未指派";
                break;
            case "10":
                State = "未上门";
                break;
            default:
                break;
        }
        return State;
    }

    public void Clear() {
        // Clear leaves OrderTotal, JSSize and JSTotal holding their last values.
        GetUIControls();
        OrderImage.sprite = null;
        OrderNumberText.text = string.Empty;
        OrderTimeText.text = string.Empty;
        OrderWayText.text = string.Empty;
        OrderPayText.text = string.Empty;
        CustomerNameText.text = string.Empty;
        CustomerPhoneText.text = string.Empty;
        CustomerAddressText.text = string.Empty;
        OrderStateText.text = string.Empty;
        OrderNumber = string.Empty;
        OrderTime = string.Empty;
        OrderWay = string.Empty;
        OrderPay = string.Empty;
        OrderState = string.Empty;
        CustomerName = string.Empty;
        CustomerPhone = string.Empty;
        CustomerAddress = string.Empty;
        MinImage = null;
        BigImage = string.Empty;
    }
}
