/*
 * Swaps the background to the left, middle or right sprite chosen by SetType; any other enum value
 * leaves the current sprite unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class NavigationBase : MonoBehaviour {

	public enum NavigationType{
		Left,
		Middle,
		Right
	}

	public Sprite Middle;
	
	public Sprite Left;
	
	public Sprite Right;
	
	public Image BackGround;

	public  void SetType(NavigationType Type){
		switch(Type){
		case NavigationType.Left:
			BackGround.sprite = Left;
			break;
		case NavigationType.Middle:
			BackGround.sprite = Middle;
			break;
		case NavigationType.Right:
			BackGround.sprite = Right;
			break;
		}
	}

	
}
