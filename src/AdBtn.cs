/*
 * Shows the button sprite for the app chosen by the static AdAppNum and logs a screen view for it.
 * On tap it plays a click, saves a flag, logs a select event and opens the app's link.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdBtn : MonoBehaviour 
{
	public static AdAppEnum AdAppNum = AdAppEnum.Winter;
	public List<AdAppInfo> AdAppInfoArray = new List<AdAppInfo>();

	public enum AdAppEnum
	{
		Hard,
		Winter,
	}

	[Serializable]
	public class AdAppInfo
	{
		public Sprite ButtonSprite;
		public string Name;
		public string Link;
		public string LinkApple;
	}

	private SoundScript _soundScript;
	private AdAppInfo _adAppInfo;

	// Use this for initialization
	void Start () 
	{
		_soundScript = SoundScript.GetInstance();
		// The enum value is used as a list index, so entries must follow enum order: Winter (1)
		// picks the second entry.
		_adAppInfo   = AdAppInfoArray[(int)AdAppNum];

		SpriteRenderer sprRend    = this.GetComponentChecked<SpriteRenderer>();
		sprRend.sprite = _adAppInfo.ButtonSprite;
		Analitics.Provider.LogScreen(_adAppInfo.Name);
	}

	void OnMouseUp()
	{
		_soundScript.Play("click");
		// The key is the enum's name, e.g. "Winter".
		PlayerPrefs.SetInt(AdAppNum.ToString("g"), 1);
		Analitics.Provider.LogEvent(_adAppInfo.Name, "select", null, 0L);
		Application.OpenURL(_adAppInfo.Link);
	}
}
