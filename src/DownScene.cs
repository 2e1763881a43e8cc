/*
 * Plain value record pairing an id and scene number with an integer state.
 */
using UnityEngine;
using UnityEngine.UI;


public struct DownScene{
	public string Id;
	public string SceneNumber;
	public int State;

	public DownScene(string _id,string _scenenumber,int _state){
		Id = _id;
		SceneNumber = _scenenumber;
		State = _state;
	}
}
