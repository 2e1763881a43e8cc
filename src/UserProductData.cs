/*
 * Plain data holders for a product record and its accessories. ProductData keeps the product's
 * identifiers, titles, image paths, prices and size as strings, plus a list of strings and a list
 * of PeiJian entries. Neither class validates or converts anything; the constructors only copy
 * their arguments into the public fields.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProductData
{
    public string Id;
    public string Title;
    public string ProductType;
    public string PTitle;
    public string ParentId;
    public string MinImage;
    public string BigImage;
    public string PuTieImage;
    public string TouGuangImage;
    public string Price;
    public string SinglePrice;
    public string Size;
    public List<string> Xiaoguo;
    public List<PeiJian> Peijian;

    public ProductData(string _id, string _title, string _producttype, string _ptitle,string _parentid, string _minimage,
    string _bigimage, string _putieimage, string _touguangimage, string _price, string _singleprice, string _size, List<string> _xiaoguo, List<PeiJian> _peijian)
    {
        Id = _id;
        Title = _title;
        ProductType = _producttype;

        PTitle = _ptitle;
        ParentId = _parentid;
        MinImage = _minimage;
        BigImage = _bigimage;
        PuTieImage = _putieimage;
        TouGuangImage = _touguangimage;
        Price = _price;
        SinglePrice = _singleprice;
        Size = _size;
        // Both lists are stored by reference, so later changes the caller makes to them show
        // through here.
        Xiaoguo = _xiaoguo;
        Peijian = _peijian;

    }
}
public class PeiJian
{
    public string Image;
    public string Name;
    public string Size;
    public PeiJian(string image, string name,string size)
    {
        Image = image;
        Name = name;
        Size = size;
    }
    /// <summary>
    /// Converting an accessory to a string yields only its Name.
    /// </summary>
    public override string ToString()
    {
        return Name;
    }
}
