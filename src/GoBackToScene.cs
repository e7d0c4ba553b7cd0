/*
 * Loads the scene named TargetSceneName when Escape is pressed.
 */
using UnityEngine;

public class GoBackToScene : MonoBehaviour {

	public string TargetSceneName;
	
	void Update () { 
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.LoadLevel(TargetSceneName);
		}
	}
}
