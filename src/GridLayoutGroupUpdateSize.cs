using UnityEngine;
using UnityEngine.UI;

public class GridLayoutGroupUpdateSize : MonoBehaviour {

	private float Width;
	private float Height;
	/// <summary>
	/// Designed size, read in Start before sizeDelta is overwritten, and used in Update as the
	/// lower bound on each axis.
	/// </summary>
	private float mwidth;
	private float mheight;
	void Start () {
		mwidth = GetComponent<RectTransform>().sizeDelta.x;
		mheight = GetComponent<RectTransform>().sizeDelta.y;
		Width = GetComponent<GridLayoutGroup>().preferredWidth;
		Height = GetComponent<GridLayoutGroup>().preferredHeight;
		// Start applies the grid's preferred size as is, even when it is smaller than the designed
		// size.
		GetComponent<RectTransform> ().sizeDelta = new Vector2 (Width, Height);
	}
	
	// Update is called once per frame
	void Update () {
		// Width changes only when the preferred width differs and exceeds the designed width, e.g.
		// mwidth 200 and preferred 260 give Width 260.
		if (GetComponent<GridLayoutGroup> ().preferredWidth != Width&&GetComponent<GridLayoutGroup>().preferredWidth>mwidth) {
			Width = GetComponent<GridLayoutGroup>().preferredWidth;
			GetComponent<RectTransform> ().sizeDelta = new Vector2 (Width, Height);
		}else{
			GetComponent<RectTransform> ().sizeDelta = new Vector2 (mwidth, Height);
		}
		// The second block writes sizeDelta last each frame, so its Width and height choice is
		// what remains.
		if (GetComponent<GridLayoutGroup>().preferredHeight>mheight) {
			
			Height = GetComponent<GridLayoutGroup>().preferredHeight;
			GetComponent<RectTransform> ().sizeDelta = new Vector2 (Width, Height);
		}else{
			// Falls back to the designed height when the content needs no more than it.
			GetComponent<RectTransform> ().sizeDelta = new Vector2 (Width, mheight);
		}
	}
}
