/*
 * Lets the user pick an image through Images.Launch; when the callback gets a path, it loads the
 * image and shows it on Avatar.
 */
using UnityEngine;
using UnityEngine.UI;

public class AvatarChange : MonoBehaviour 
{
	public Image Avatar;

	// From interface
	public void ChangeAvatar()
	{
		Images.Launch (AvatarChange.AVA_SIZE, 
		               (path) => 
		{
			Debug.Log("Get image - path = " + path);
			Texture2D texture = Images.LoadImage(path);
			// Leaves the sprite unchanged when no Image is assigned or the load returned null.
			if (Avatar != null && texture != null) 
			{
				Debug.Log ("Try to set sprite for Image");
				Avatar.sprite = Sprite.Create (texture,
											   new Rect (0, 0, texture.width, texture.height),
											   new Vector2 (0.5f, 0.5f));
			}
		});
	}

	public static int AVA_SIZE;
}
