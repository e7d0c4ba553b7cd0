/*
 * Sends the player from this ad scene to the main menu through one Exit method, used by both the
 * back button and Escape.
 */
using UnityEngine;

public class Ad2Scene : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{
		GameObject backBtnObj = GameObject.Find ("MainScene/StatusPanel/BackBtn");
		BackBtn backBtnComp   = backBtnObj.GetComponent<BackBtn>();
		backBtnComp.EndSceneFunc = Exit;
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Exit();
		}
	}

	void Exit()
	{
		SceneChange.FromAdToMainMenu();   
	}
}
