using System;
using System.Collections.Generic;
using UnityEngine;

public static class Utils
{
	/// <summary>
	/// The component, or an exception naming the object and the type when it is missing.
	/// </summary>
	public static T GetComponentChecked<T>(this Component component)
	{
		T result = component.GetComponent<T>();
		if (result == null)
		{
			throw new Exception(string.Format("{0} has no {1}", component.gameObject.name, typeof(T).Name));
		}
		return result;
	}

	/// <summary>
	/// The child with this name, or an exception naming both when it is missing.
	/// </summary>
	public static Transform FindChildChecked(Component parent, string name)
	{
		Transform child = parent.transform.Find(name);
		if (child == null)
		{
			throw new Exception(string.Format("{0} has no child {1}", parent.gameObject.name, name));
		}
		return child;
	}

	/// <summary>
	/// Components of the object and its children that implement T.
	/// </summary>
	public static IEnumerable<T> GetChildInterfaces<T>(GameObject obj)
	{
		return obj.GetComponentsInChildren<T>();
	}

	/// <summary>
	/// Whether the mouse is over this object's 2D collider.
	/// </summary>
	public static bool CheckHitThisCollider(MonoBehaviour behaviour)
	{
		Collider2D collider = behaviour.GetComponent<Collider2D>();
		return collider != null && collider.OverlapPoint(Input.mousePosition);
	}
}
