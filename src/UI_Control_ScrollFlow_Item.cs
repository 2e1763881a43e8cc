/*
 * One item of a scroll-flow control: Init caches its RectTransform, Image and starting colour, and
 * Drag adds to the item's value v and asks the parent for the x position, alpha and scale that
 * match it.
 */
using UnityEngine;
using UnityEngine.UI;


public class UI_Control_ScrollFlow_Item : MonoBehaviour {

	private UI_Control_ScrollFlow parent;

	[HideInInspector]
	public RectTransform rect;
	public Image img;
	public float v;
	private Vector3 position;
	private Vector3 scale;
	public float sv;
	private Color color;

	public void Init(UI_Control_ScrollFlow _parent)
	{
		rect=GetComponent<RectTransform>();
		img=GetComponent<Image>();
		this.parent=_parent;
		color=img.color;
	}
	public void Drag(float value)
	{
		v += value;
		position= rect.localPosition;
		position.x=parent.GetPosition(v);
		rect.localPosition=position;
		color.a=parent.GetApa(v);
		img.color=color;	
		sv=parent.GetScale(v);
		// X and Y take the same scale and Z stays 1.
		scale.x=sv;
		scale.y=sv;
		scale.z=1;
		rect.localScale=scale;
		
	}
}
