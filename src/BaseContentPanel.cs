/*
 * Base for UI panels that refresh themselves. It calls UpdateData every 600 seconds of real time
 * and on resume from background. It also tracks spawned objects and sprites so that ClearData can
 * release them.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseContentPanel : MonoBehaviour {

  protected float lastUpdateTimeSinceStartup = 0;

  void OnApplicationPause(bool pauseStatus) {
    // The 10-second guard skips resume calls that come in the first seconds of the run.
    if (!pauseStatus && Time.realtimeSinceStartup > 10) {
      Debug.Log("RESTORE FROM BACKGROUND for " + gameObject.name);
      UpdateData();
      lastUpdateTimeSinceStartup = Time.realtimeSinceStartup;
    }
  }

  void Update() {
    // The timestamp starts at 0, so the first periodic refresh fires once real time passes 600
    // seconds.
    if (Time.realtimeSinceStartup - lastUpdateTimeSinceStartup > 600) {
      UpdateData();
      lastUpdateTimeSinceStartup = Time.realtimeSinceStartup;
    }
  }

  public virtual void UpdateData() {
    lastUpdateTimeSinceStartup = Time.realtimeSinceStartup;
  }

  private List<GameObject> _dynGameObjects = new List<GameObject>();
  private List<Sprite> _dynSprites = new List<Sprite>();

  public virtual void ClearData() {
    lastUpdateTimeSinceStartup = Time.realtimeSinceStartup;

    foreach (GameObject go in _dynGameObjects) {
      Destroy(go);
    }
    _dynGameObjects.Clear();

    foreach (Sprite sprite in _dynSprites) {
      Resources.UnloadAsset(sprite);
    }
    _dynSprites.Clear();
  }

  protected void AddDynObject(GameObject go) {
    _dynGameObjects.Add(go);
  }

  protected void AddDynSprite(Sprite sprite) {
    _dynSprites.Add(sprite);
  }
}
