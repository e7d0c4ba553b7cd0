/*
 * Fills a scrolling news list with up to ten items fetched from the news/get endpoint. UpdateData
 * clears old tiles, signals loading and sends the request. The handler ends loading and, on
 * success, keeps the result so the list can be rebuilt from it later without a new request.
 * UpdateByLastResult creates one tile per item, stacking them downward through a shared running
 * offset, and then sizes the content to fit. Tiles call UpdateByLastResult again when their image
 * finishes downloading, so the whole list is rebuilt with the real image heights.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Common.Managers;

public class NewsPanel : BaseContentPanel
{
	public GameObject						NewsTile;
	public GameObject						Content;

	/// <summary>
	/// Stays null until the first successful reply.
	/// </summary>
	Common.Managers.RequestManager.Result lastResult = null;

	public override void UpdateData()
	{
		ClearData();

		if (RequestManager.instance != null)
		{
			Common.CommonEvents.OnStartLoading();

			Dictionary<string, System.Object>	dictParams 	= new Dictionary<string, System.Object>
			{
				{ "limit", "10"						 	},
				{ "pid", "LaserBox"						},
				{ "lang", CountryUtils.GetCurrentLanguageCode()}
			};

			RequestManager.instance.MakeGetRequest ("news/get", dictParams, OnRequestNewsHandler);
		}
	}

	private void Start()
	{
	}

	private void OnDestroy()
	{
	}

	protected void OnRequestNewsHandler(RequestManager.Result res)
	{
		Common.CommonEvents.OnEndLoading();

		if (!res.isError)
		{
			lastResult = res;
			UpdateByLastResult();
		}
	}

	public void UpdateByLastResult()
	{
		Debug.Log ("NEWS panel - UpdateByLastResult");
		
		var res 				= lastResult;
		
		ClearData();
		// Running top edge in negative pixels: it starts 5 below the content top, and each tile
		// moves it down by its height plus 10.
		var top					= -5;
		
		if (res.isList)
		{
			var dtStart			= new DateTime(1970,1,1,0,0,0,0);

			for (int i=0; i<res.listItemsCount; i++)
			{
				var result 		= res.GetListItemResult(i);
				
				if (result != null)
				{
					var date	= string.Empty;
					// The date is read as Unix seconds when numeric; a zero or missing value falls
					// back to reading it as a string.
					var dateInt = result.GetResultParamValue<long>("date", 0L);

					if (dateInt != 0)
					{
						var ts 		= TimeSpan.FromSeconds(dateInt);
						var dt 		= dtStart.Add(ts);
						
						var dtFormat = CountryUtils.GetDateTimeFormat();
						
						if (dtFormat != null)
						{
							date 					= dt.ToString("d", dtFormat);
						}
						else
						{
							date 					= dt.ToShortDateString();
						}
					}
					else
					{
						date = result.GetResultParamValue("date", date);
					}
					
					var	imageUrl	= result.GetResultParamImageUrl("news", "imageIndex");
					
					CreateNewsTile (result.GetResultParamValue<long>("id", 0L),
					                date,
					                result.GetResultParamValue("text", ""),
					                result.GetResultParamValue("link", ""),
					                imageUrl,
					                false,
					                ref top);
				}
			}

			// Example: two tiles of 100 and 50 move top from -5 to -115 to -175, giving a height
			// of 180.
			SetContentHeight (-top + 5);
		}
	}

	private void CreateNewsTile(long id, string date, string text, string link, string pictureSource, bool forCurrentUser, ref int top)
	{
		var tile = UnityEngine.Object.Instantiate (NewsTile);
		if (null != tile)
		{
			tile.transform.SetParent(gameObject.transform);
			tile.GetComponent<RectTransform> ().localScale = new Vector3 (1, 1, 1);
			
			tile.GetComponent<RectTransform>().offsetMin 		= new Vector2 (10, top);
			tile.GetComponent<RectTransform>().offsetMax 		= new Vector2 (-10, top + 100);
			// Initialize returns the laid-out tile height, which sizes the tile and advances top.
			int	hght											= tile.GetComponent<NewsTile>().Initialize(date, text, link, pictureSource, forCurrentUser, this);
			tile.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, top);
			tile.GetComponent<RectTransform>().sizeDelta 		= new Vector2(tile.GetComponent<RectTransform>().sizeDelta.x, hght);
			top													= top - (10 + hght);
			
			AddDynObject(tile);
		}
	}

	private void SetContentHeight(int newHght)
	{
		Content.GetComponent<RectTransform>().sizeDelta = new Vector2 (Content.GetComponent<RectTransform>().sizeDelta.x, newHght);
	}
}
