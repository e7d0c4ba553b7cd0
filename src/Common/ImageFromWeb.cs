/*
 * Shows an image fetched by URL in the sibling Image component, with a spinner from the Resources
 * prefab "Loading" visible while a request is pending. The fetch goes through
 * FileDownloadManager.instance, whose callback DownloadHandler loads the saved file into a sprite,
 * falls back to defaultImage on failure and raises DownloadEvent with the result.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;

namespace Common {
	public class ImageFromWeb: MonoBehaviour  {

		public Sprite defaultImage;
		public string urlImage;

		protected GameObject loadingAnimateObject;

		protected bool isLoading = false;
		protected string loadingURL;

		protected Image curImageScript;

		public event Action<bool> DownloadEvent;	// true - if success
		
		public bool IsLoading { get { return isLoading; } }
		
		protected void OnDownloaded(bool success) {
			Action<bool> handler = DownloadEvent;
			if (handler != null) {
				handler(success);
			}
		}
		

		/// <summary>
		/// The spinner is parented under this object at one fifth scale and shown or hidden to
		/// match isLoading.
		/// </summary>
		void Start() {
			loadingAnimateObject = Instantiate(Resources.Load<GameObject>("Loading"));
			if(loadingAnimateObject) {
				loadingAnimateObject.transform.SetParent(gameObject.transform);
				
				loadingAnimateObject.transform.localPosition = new Vector3(0, 0, 0);
				loadingAnimateObject.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
				loadingAnimateObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.5f, 0.5f);
				UpdateLoadingAnimation();
			}
			curImageScript = gameObject.GetComponent<Image>();
		}

		/// <summary>
		/// Requests urlImage each frame while no sprite is shown and nothing is pending; if a
		/// failed fetch leaves the sprite null because defaultImage is unset, the request repeats
		/// on the next frame.
		/// </summary>
		void Update() {

			if(curImageScript.sprite == null && !isLoading && urlImage != null && urlImage.Length > 0) {
				SetImageUrl(urlImage);
			}
		}

		/// <summary>
		/// Unregisters the handler so a download finishing after destruction does not call into
		/// this component.
		/// </summary>
		void OnDestroy() {
			if(isLoading && Common.Managers.FileDownloadManager.instance != null) {
				Common.Managers.FileDownloadManager.instance.DeleteDelegate(loadingURL, DownloadHandler);
			}
		}

		protected void UpdateLoadingAnimation() {
			if(loadingAnimateObject) {
				loadingAnimateObject.SetActive(isLoading);
			}
		}

		public void SetImageUrl(string url) {

			if(curImageScript == null) {
				curImageScript = gameObject.GetComponent<Image>();
			}

			if(url == null || url.Length == 0) {
				if(curImageScript != null) {
					curImageScript.sprite = defaultImage;
				}
				return;
			}

			// Without a manager nothing is requested and isLoading stays false, so Update asks
			// again on later frames.
			if(Common.Managers.FileDownloadManager.instance != null) {
				isLoading = true;
				UpdateLoadingAnimation();

				loadingURL = url;
				Common.Managers.FileDownloadManager.instance.Download(url, DownloadHandler);
			}
		}

		
		protected void DownloadHandler(Common.Managers.FileDownloadManager manager, bool success, string uri, string localpath) {
			isLoading = false;
			UpdateLoadingAnimation();
			
			Sprite spriteToSet = defaultImage;
			
			if(curImageScript != null) {
				if(success == true) {
					try {
						Texture2D texture = LoadTexture(localpath);
						// An 8x8 texture counts as a failed decode here, as in LoadTexture, and
						// keeps the default sprite.
						if(texture != null && !(texture.width == 8 && texture.height == 8)) {
							spriteToSet = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));

						}
					} catch(Exception e) {
						Debug.Log(e.Message);
					}
				}
				curImageScript.sprite = spriteToSet;
				curImageScript.color = new Color(1, 1, 1);
			}
			
			OnDownloaded(success);
		}
		
		protected Texture2D LoadTexture(string path) {
			try {
				var fileData = File.ReadAllBytes(path);
				Texture2D tex = new Texture2D(1, 1);
				tex.LoadImage(fileData);
				if(tex.width == 8 && tex.height == 8) {
					throw new Exception();
				}
				return tex;
			} catch (Exception) {
				return null;
			}
		}
	}
}
