/*
 * Overlay that shows a title and subtitle over the on-screen keyboard, driven by the CommonEvents
 * show and hide events it subscribes to in Start and drops in OnDestroy; it is shown and hidden by
 * scaling its RectTransform to 1 or 0 rather than deactivating it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Common {
	public class InputOverlay : MonoBehaviour {
		
		public GameObject titleObject;
		public GameObject subTitleObject;

		/// <summary>
		/// Static, so with several overlays the one started last is the one scaled.
		/// </summary>
		static protected RectTransform RTransform;


		protected bool visible = false;
		
		
		// Use this for initialization
		void Start () {
			RTransform = gameObject.GetComponent<RectTransform>();
			CommonEvents.ShowKeyboardWithOverlay += OnShowKeyboardWithOverlay;
			CommonEvents.HideKeyboardWithOverlay += OnHideKeyboardWithOverlay;
		}
		
		void OnDestroy() {
			CommonEvents.ShowKeyboardWithOverlay -= OnShowKeyboardWithOverlay;
			CommonEvents.HideKeyboardWithOverlay -= OnHideKeyboardWithOverlay;
		}
		
		
		void OnShowKeyboardWithOverlay(string title, string subtitle) {
			titleObject.GetComponent<Text>().text = title;
			subTitleObject.GetComponent<Text>().text = subtitle;
			visible = true;
			RTransform.localScale = new Vector3(1,1,1);

		}

		void OnHideKeyboardWithOverlay() {
			visible = false;
			RTransform.localScale = new Vector3(0, 0, 0);
		}

		
		// Update is called once per frame
		void Update () {
			
		}
	}
}
