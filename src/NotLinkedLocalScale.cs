/*
 * Sets this object's local scale to Vector3.one while the parent's x scale is positive, otherwise
 * to Global.oneRev; OnEnable reapplies it only after Start has cached the parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotLinkedLocalScale : MonoBehaviour
{
	private Transform trfParent;

	private void Start()
	{
		trfParent = transform.parent;
		transform.localScale = trfParent.localScale.x > 0f ? Vector3.one : Global.oneRev;
	}

	private void OnEnable()
	{
		if(trfParent != null)		transform.localScale = trfParent.localScale.x > 0f ? Vector3.one : Global.oneRev;
	}
}
