/*
 * Drives a main-menu news button that shows whether unseen news exists. On Start it restores the
 * last opened news id and the last fetch time from PlayerPrefs. Update then fetches the single
 * newest item once, unless the saved fetch is under 60 minutes old. A successful reply stores the
 * fetch time and the newest id, and an id that differs from the last opened one switches the
 * sprite and raises a new-news event. Releasing the press on the button's own collider saves the
 * newest id as opened and changes scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Common.Managers;

public class NewsBtn : MonoBehaviour
{
	protected 	const	string						PLAYERPREFS_LASTNEWSID		= "news_lastid";
	protected 	const	string						PLAYERPREFS_LASTUPDATEDATE	= "news_lastupdatedate";
	
	public		Sprite								HasNewNewsSprite;
	public		Sprite								NoNewNewsSprite;
	public		Sprite								PressSprite;
	private		SpriteRenderer						spriteRenderer;
	
	protected	bool								requested;
	protected	int									idNewsLastOpened;
	protected	int									idNewsRecieved;
	protected	DateTime							lastDataUpdateTime;

	protected bool isNewNews
	{
		// Only inequality counts, so any differing id, higher or lower, is treated as new.
		get { return idNewsLastOpened != idNewsRecieved; }
	}

	private void Start () 
	{
		spriteRenderer = Utils.GetComponentChecked<SpriteRenderer>(this);

		idNewsLastOpened 				= PlayerPrefs.GetInt (PLAYERPREFS_LASTNEWSID);
		// Starting equal means no new news is shown until a reply brings a different id.
		idNewsRecieved 					= idNewsLastOpened;
		var dateStr 					= PlayerPrefs.GetString (PLAYERPREFS_LASTUPDATEDATE, "0");
		// Time is stored as a tick count; the default "0" gives year one, so the first run always
		// fetches.
		lastDataUpdateTime 				= new DateTime (long.Parse (dateStr));

		UpdateNormalState();
	}

	private void Update()
	{
		if (!requested)
		{
			// Fresh data just marks the request as done; otherwise RequestNews sets the flag only
			// when the request manager exists, so Update keeps retrying until it does.
			if (isActualData())
			{
				requested = true;
			}
			else
			{
				RequestNews ();
			}
		}
	}

	private void OnDestroy()
	{
	}

	private void RequestNews()
	{
		if (RequestManager.instance != null)
		{
			requested					= true;
			Dictionary<string, System.Object>	dictParams 	= new Dictionary<string, System.Object>
			{
				{ "limit", "1"						 	},
				{ "pid", "LaserBox"						},
				{ "lang", CountryUtils.GetCurrentLanguageCode()}
			};

			RequestManager.instance.MakeGetRequest ("news/get", dictParams, OnRequestNewsHandler);
		}
	}

	private bool isActualData()
	{
		var timeDelta 					= DateTime.Now - lastDataUpdateTime;
		Debug.Log ("NEWS time delta = " + timeDelta);
		return timeDelta.TotalMinutes < 60;
	}

	protected void OnRequestNewsHandler(RequestManager.Result res)
	{
		if (!res.isError)
		{
			lastDataUpdateTime 			= DateTime.Now;
			PlayerPrefs.SetString (PLAYERPREFS_LASTUPDATEDATE, lastDataUpdateTime.Ticks.ToString());

			if (res.isList && res.listItemsCount > 0)
			{
				var resItem 			= res.GetListItemResult(0);
				// A missing id falls back to the last opened id, leaving isNewNews false.
				idNewsRecieved			= (int)resItem.GetResultParamValue<long>("id", idNewsLastOpened);

				if (isNewNews)
				{
					// Passes the id difference; for example, 12 received after 9 opened gives 3.
					Common.CommonEvents.OnNewNews(idNewsRecieved - idNewsLastOpened);
				}
				
				UpdateNormalState();
			}
		}
	}

	private void OnMouseDown()
	{
		spriteRenderer.sprite	=	PressSprite;
	}

	private void UpdateNormalState()
	{
		if (isNewNews)
		{
			spriteRenderer.sprite	=	HasNewNewsSprite;
		}
		else
		{
			spriteRenderer.sprite	=	NoNewNewsSprite;
		}
	}

	private void OnMouseUp()
	{
		UpdateNormalState();
		
		if (Utils.CheckHitThisCollider(this))
		{
			idNewsLastOpened 			= idNewsRecieved;
			PlayerPrefs.SetInt (PLAYERPREFS_LASTNEWSID, idNewsLastOpened);
			PlayerPrefs.Save();
			
			SceneChange.FromMainMenuToNews ();
		}
	}
}
