/*
 * Each LateUpdate, deactivates grid children lying outside the mask's visible band and activates
 * the rest, so only rows near the view stay active.
 */
using UnityEngine;

/// <summary>
/// 国家列表
/// </summary>
public class ContryList : MonoBehaviour {
	public RectTransform Mask;
	public RectTransform GridList;

	//LateUpdate函数设置显示或关闭的Item子对象
	void LateUpdate(){
		float hValue = 25;
		// A grid at y 100 with a 400-high mask gives a kept band of -525 to -75.
		float ScreenPointMax = -GridList.anchoredPosition.y + hValue;
		float ScreenPointMin = -(GridList.anchoredPosition.y + Mask.rect.height+hValue);

		for(int i = 0; i < GridList.childCount;i++){
			if(GridList.GetChild(i).GetComponent<RectTransform>().anchoredPosition.y+hValue/2 <ScreenPointMin || 
			GridList.GetChild(i).GetComponent<RectTransform>().anchoredPosition.y-hValue/2  >ScreenPointMax ){
				GridList.GetChild(i).gameObject.SetActive(false);
			}else{
				GridList.GetChild(i).gameObject.SetActive(true);
			}
		}
	}
}
