using UnityEngine;

/// <summary>
/// Back button of a scene; the scene sets what it does in EndSceneFunc.
/// </summary>
public class BackBtn : MonoBehaviour
{
	public System.Action EndSceneFunc;

	void OnMouseUp()
	{
		SoundScript.GetInstance().Play("click");
		if (EndSceneFunc != null)
		{
			EndSceneFunc();
		}
	}
}
