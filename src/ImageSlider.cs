/*
 * Draws a progress bar by pulling the Area image's right edge in by the unfinished share, and
 * shows the share as a percentage.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageSlider : MonoBehaviour{
	/// <summary>
	/// 显示Slider的数据文本
	/// </summary>
	public Text SliderText;
	/// <summary>
	/// 表示最大值
	/// </summary>
	public float MaxValue;
	/// <summary>
	/// 显示的数值
	/// </summary>
	private float _slidervalue;
	public float SliderValue
	{
		get { return _slidervalue; }
		set {
			if (MaxValue > 0)
			{
				_slidervalue = value;
				// With value 3, MaxValue 4 and width 200, offsetMax.x is -50, so a quarter of the
				// bar is hidden.
				Area.GetComponent<RectTransform>().offsetMax = new Vector2(-(1 - (_slidervalue / MaxValue)) * this.GetComponent<RectTransform>().sizeDelta.x, 0);
				SliderText.text = (_slidervalue / MaxValue*100).ToString("0.0")+"%";
			}
		}
	}
	/// <summary>
	/// 进度条
	/// </summary>
	public Image Area;
}
