/*
 * On awake, fills any attached GUIText and Text with the localized string for localizeKey, a
 * space, then the saved user uid.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizationTextAddId : MonoBehaviour {

	public string localizeKey;

	// Use this for initialization
	void Awake () {
		// Shows "x" when no uid has been saved yet.
		string uid = PlayerPrefs.GetString("user_uid", "x");
		if(GetComponent<GUIText>() != null)
		{			
			GetComponent<GUIText>().text = Localization.GetText(localizeKey) + " " + uid;
		}
		if(GetComponent<Text>() != null)
		{			
			GetComponent<Text>().text = Localization.GetText(localizeKey) + " " + uid;
		}
	}	
}
