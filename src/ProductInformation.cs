/// <summary>
/// 产品选择列表中的一项。Product_Path 为交给 WWW 的 "file://" 地址。
/// </summary>
public class ProductInformation
{
    public string Product_ID;
    public string Product_Name;
    public string Product_Path;

    public ProductInformation(string id, string name, string url)
    {
        Product_ID = id;
        Product_Name = name;
        Product_Path = url;
    }
}
