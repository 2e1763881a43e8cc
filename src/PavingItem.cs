/*
 * Keeps a paving row's numbering and height in step with its ProductList. Each frame it compares
 * the list height with the last seen value; on a change it numbers the products from 1, hides the
 * Line of the last product and shows it on the others, and sets LayoutElement.minHeight to the
 * list height.
 */
using UnityEngine;
using UnityEngine.UI;

public class PavingItem : MonoBehaviour
{
    /// <summary>
    /// Starts at 0, so the first frame with a nonzero list height runs the update.
    /// </summary>
    private float Height = 0;

    private void Update()
    {
        var listHeight = transform.FindChild("ProductList").GetComponent<RectTransform>().sizeDelta.y;
        if (listHeight != Height)   //判断产品数量是否已改变
        {
            for (int i = 0; i < transform.FindChild("ProductList").childCount; i++)  //对产品组件重新编号
            {
                transform.FindChild("ProductList").GetChild(i).FindChild("Num/Text").GetComponent<Text>().text = (i + 1).ToString();//添加编号
                if (i == transform.FindChild("ProductList").childCount - 1)
                { 
                    transform.FindChild("ProductList").GetChild(i).transform.FindChild("Line").gameObject.SetActive(false);
                }
                else
                {
                    transform.FindChild("ProductList").GetChild(i).transform.FindChild("Line").gameObject.SetActive(true);
                }
            }
            GetComponent<LayoutElement>().minHeight = listHeight;
            Height = listHeight;
        }
    }
}
