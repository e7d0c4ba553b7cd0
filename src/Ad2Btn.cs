/*
 * Shows an ad image from persistent storage as a clickable sprite and opens the ad's link when
 * tapped. AdConf must be set before Start runs, since Start and OnMouseUp both read it.
 */
using UnityEngine;

public class Ad2Btn : MonoBehaviour 
{
	public static AdConfig AdConf = null;
	protected static string AppDataPath = null;

	private SoundScript _soundScript;

	// Use this for initialization
	void Start () 
	{
		AppDataPath       = Application.persistentDataPath;
		_soundScript      = SoundScript.GetInstance();

		// The file name comes from AdConf.name under the persistent data folder.
		byte[] fileData = System.IO.File.ReadAllBytes (AppDataPath + "//" + AdConf.name);
		Texture2D tex   = new Texture2D(800, 1100);
		tex.LoadImage(fileData);

		SpriteRenderer thisSpriteRenderer = this.GetComponentChecked<SpriteRenderer>();
		Rect rec                  = new Rect(0, 0, 800, 1100);
		thisSpriteRenderer.sprite = Sprite.Create(tex, rec, new Vector2(0.5f, 0.5f), 100);
	}

	void OnMouseUp()
	{
		_soundScript.Play("click");
		// Saves a 1 under the ad's name in PlayerPrefs before the link opens.
		PlayerPrefs.SetInt(AdConf.name, 1);
		Application.OpenURL(AdConf.link);
	}
}
