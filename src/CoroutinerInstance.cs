/*
 * Runs the given coroutine as a nested one, then destroys its own GameObject, so each host removes
 * itself when done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CoroutinerInstance : MonoBehaviour {

  public Coroutine ProcessWork(IEnumerator iterationResult) {
    return StartCoroutine(DestroyWhenComplete(iterationResult));
  }

  public IEnumerator DestroyWhenComplete(IEnumerator iterationResult) {
    yield return StartCoroutine(iterationResult);
    Destroy(gameObject);
  }
}
