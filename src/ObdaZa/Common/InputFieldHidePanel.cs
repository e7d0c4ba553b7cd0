/*
 * Covers the sibling InputField with a stretched panel from Resources whenever its text changes
 * and hides it again when editing ends; the panel starts hidden and fills this object because its
 * offsets are zeroed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObdaZa.Common {
	public class InputFieldHidePanel : MonoBehaviour {

		private GameObject hidePanel;
	
		void Start () {
			hidePanel = Instantiate(Resources.Load<GameObject>("Prefabs/Common/InputFieldHidePanel"));
			hidePanel.transform.SetParent(gameObject.transform);
			hidePanel.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
			hidePanel.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
			hidePanel.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
			hidePanel.SetActive(false);

			InputField inputField = gameObject.GetComponent<InputField>();
			inputField.onEndEdit.AddListener( delegate(string a) { EditEnd(); });
			inputField.onValueChange.AddListener( delegate(string a) { ValueChanged(); } );
		}

		public void ValueChanged() {
			hidePanel.SetActive(true);
		}

		public void EditEnd() {
			hidePanel.SetActive(false);
		}
	}
}
