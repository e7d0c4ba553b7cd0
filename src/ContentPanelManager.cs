/*
 * On Start, finds the BaseContentPanel on ContentPanel and asks it to refresh once. If either one
 * is missing, nothing happens.
 */
using UnityEngine;

public class ContentPanelManager : MonoBehaviour 
{
	public GameObject ContentChild;
	public GameObject ContentPanel;

    protected BaseContentPanel ContentPanelScript;

	void Start () 
	{
		if (ContentPanel != null)
          ContentPanelScript = ContentPanel.GetComponent<BaseContentPanel>();

        if (ContentPanelScript != null)
        {
            ContentPanelScript.UpdateData();
        }
	}
	
    void OnDestroy()
    {
    }
}
