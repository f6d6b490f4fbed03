/*
 * Loads nextSceneName only when the start scene is loaded, then removes this component either way.
 */
using UnityEngine;

public class StartSceneLogic : BaseSceneLogic {
	
	public string startSceneName = "Start";
	public string nextSceneName = "Title";

	// Use this for initialization
	void Start () {
	
		if (Application.loadedLevelName.Equals(startSceneName)) {
			Application.LoadLevel(nextSceneName);
		}
		
		Destroy(this);
	}
}
