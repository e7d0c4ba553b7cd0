/*
 * Lays out one news tile vertically: an optional image, text and link, each placed below the
 * previous one and hidden when absent. Initialize walks a running offset from the image's starting
 * position and returns the total height, which the panel uses to stack tiles. When the image is
 * still loading, the tile remembers its panel. The download handler subscribed in Start then asks
 * that panel to rebuild the whole list. Clicking the link opens its text as a URL.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Common;
using Common.Managers;

public class NewsTile : MonoBehaviour
{
	public GameObject							Image;
	public GameObject							Text;
	public GameObject							Date;
	public GameObject							Link;
	public GameObject							ForCurrentUser;

	protected	NewsPanel						_panel;
	protected	bool							downloadImage;

	private void Start()
	{
		if (Image.GetComponent<ImageFromWeb> () != null)
		{
			Image.GetComponent<ImageFromWeb> ().DownloadEvent += OnImageDownloaded;
		}
	}

	private void OnDestroy()
	{
		if (Image.GetComponent<ImageFromWeb> () != null)
		{
			Image.GetComponent<ImageFromWeb> ().DownloadEvent -= OnImageDownloaded;
		}
	}

	public int Initialize(string date, string text, string link, string uriimage, bool bForCurrentUser, NewsPanel panel)
	{
		downloadImage						= false;
		var curOffs							= -Image.GetComponent<RectTransform> ().anchoredPosition.y;
		// Cleared so that only tiles waiting on a download keep a panel to notify.
		_panel								= null;
		
		Date.GetComponent<Text>().text		= date;

		if (Image.GetComponent<ImageFromWeb>() != null && uriimage != null)
		{
			Image.SetActive(true);
			Image.GetComponent<ImageFromWeb>().SetImageUrl(uriimage);
			
			// The default height of 40 is kept while the image is still loading.
			float	imgHght						= 40;

			if (Image.GetComponent<Image>() != null && Image.GetComponent<Image>().sprite != null)
			{
				var sprite = Image.GetComponent<Image>().sprite;
				// Scales to the tile width keeping the aspect ratio, capped at the sprite's own
				// height; for example, width 300 with a 200x100 sprite gives 150, which is capped
				// to 100.
				imgHght = (Image.GetComponent<RectTransform>().rect.width* sprite.rect.height/sprite.rect.width);
				
				if (imgHght > sprite.rect.height) 
				{
					imgHght = sprite.rect.height;
				}
			}
			else if (!Image.GetComponent<ImageFromWeb>().IsLoading)
			{
				// With no sprite and no download in progress, the image takes no space.
				Image.SetActive(false);
				imgHght										= 0;
			}
			else
			{
				downloadImage = true;
			}
			
			
			Image.GetComponent<RectTransform>().anchoredPosition 	= new Vector2(Image.GetComponent<RectTransform>().anchoredPosition.x, -curOffs);
			Image.GetComponent<RectTransform>().sizeDelta 			= new Vector2(Image.GetComponent<RectTransform>().sizeDelta.x, imgHght);
			curOffs													+= imgHght;

			if (downloadImage)
			{
				_panel = panel;
			}
		}
		else
		{
			Image.SetActive(false);
		}
		
		if (text != null && text.Length > 0)
		{
			Text.SetActive(true);
			Text.GetComponent<Text>().text						= text;
			var textHght										= Text.GetComponent<Text>().preferredHeight;
			Text.GetComponent<RectTransform>().anchoredPosition = new Vector2(Text.GetComponent<RectTransform>().anchoredPosition.x, -curOffs);
			Text.GetComponent<RectTransform>().sizeDelta 		= new Vector2(Text.GetComponent<RectTransform>().sizeDelta.x, textHght);
			curOffs												+= textHght;
		}
		else
		{
			Text.SetActive(false);
		}
		
		if (link != null && link.Length > 0)
		{
			Link.SetActive(true);
			Link.GetComponent<Text>().text							= link;
			var linkHght											= Link.GetComponent<Text>().preferredHeight;
			var link_cont											= Link.transform.parent.gameObject;
			// The link's parent container is positioned and sized, not the text itself.
			link_cont.GetComponent<RectTransform>().anchoredPosition= new Vector2(link_cont.GetComponent<RectTransform>().anchoredPosition.x, -curOffs);
			link_cont.GetComponent<RectTransform>().sizeDelta 		= new Vector2(link_cont.GetComponent<RectTransform>().sizeDelta.x, linkHght);
			curOffs													+= linkHght;
		}
		else
		{
			Link.SetActive(false);
		}

		ForCurrentUser.SetActive(bForCurrentUser);
		
		return (int)curOffs;
	}

	protected void	OnImageDownloaded(bool success)
	{
		downloadImage				= false;
		// Only a tile that was waiting on a download has a panel; the call triggers a full list
		// rebuild so heights reflect the downloaded sprite.
		if (_panel)
		{
			_panel.UpdateByLastResult();
		}
	}

	public void		OnClickLink()
	{
		if (Link.GetComponent<Text>() != null)
		{
			var url = Link.GetComponent<Text>().text;
			
			Debug.Log ("GO WITH NEWS LINK TO " + url);
			
			if (!url.StartsWith ("http"))
			{
				url = "http://" + url;
			}
			
			Application.OpenURL (url);
		}
	}
}
