/*
 * Lets code without a MonoBehaviour run a coroutine by creating a temporary host object per call.
 * The returned Coroutine can be yielded on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Coroutiner {
  public static Coroutine StartCoroutine(IEnumerator iterationResult) {
    GameObject coroutineObject = new GameObject("Coroutiner");
    CoroutinerInstance instance = coroutineObject.AddComponent(typeof(CoroutinerInstance)) as CoroutinerInstance;
    return instance.ProcessWork(iterationResult);
  }
}
