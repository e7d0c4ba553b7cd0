/*
 * On press, returns to the main menu and plays the click sound fetched in Start.
 */
using UnityEngine;

public class AdvertAppturboBtn : MonoBehaviour 
{
	private SoundScript _soundScript;

	// Use this for initialization
	void Start () 
	{
		_soundScript = SoundScript.GetInstance();
	}

	void OnMouseDown()
	{ 
		SceneChange.FromAdvertToMainMenu();
		_soundScript.Play("click");
	}
}
