/*
 * Makes an object follow the first touch, or the held left mouse button, across the screen. When
 * neither is pressed, it runs the onRelease delegates.
 */
using System.Collections.Generic;
using UnityEngine;

public class DragElement : MonoBehaviour {
	[System.NonSerialized]
	public List<EventDelegate> onRelease = new List<EventDelegate>();

	private UIPanel panel;

    void OnEnable()
    {
        Update ();
    }

	public void Update()
	{
		if (panel == null)
		{
			panel = GetComponentInParent<UIPanel>();
		}

		Vector3 position = Vector3.zero;
		if (Input.touches.Length > 0)
		{
			position = Input.touches[0].position;
		}
		else if (Input.GetMouseButton(0))
		{
			position = Input.mousePosition;
		}
		else
		{
            // Runs every frame for as long as nothing is pressed and the component stays enabled.
            EventDelegate.Execute(onRelease);
			return;
		}

		// Converts pixels to 0..1 viewport coordinates, clamped so the object stays on screen. For
		// example, x = -10 on a 1920-wide screen becomes 0.
		Vector3 newPosition = new Vector3(Mathf.Clamp01(position.x / Screen.width),
			Mathf.Clamp01(position.y / Screen.height), 0);

		transform.position = UICamera.currentCamera.ViewportToWorldPoint(newPosition);
	}
}
