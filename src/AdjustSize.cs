using UnityEngine;
using UnityEngine.UI;

/*
 * 自动根据内容调整矩形长宽，作用类似"wrap_content"
 */
[ExecuteInEditMode]
public class AdjustSize : MonoBehaviour {
	public RectTransform Reference;
	private Vector2 ReferenceSize;
	public float Padding = 30f;
	// Use this for initialization
	void Start () {
		if(Reference != null){
			GetComponent<LayoutElement>().preferredWidth = LayoutUtility.GetPreferredWidth(Reference) + Padding;
		}
	}
	
	// Update is called once per frame
	void Update () {

	}
}
