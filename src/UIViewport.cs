using UnityEngine;

/// <summary>
/// Attaching this to a child of your UI will make a copy of the specified camera, and will ensure that it's rect in screen
/// coordinates matches the specified target. This makes is useful for taking world coordinates from some object, and then
/// overlaying a UI camera on top  precisely over the world coordinates. Viewport is always centered.
/// </summary>

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		mCam = GetComponent<Camera>();
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			// Only topLeft's active state turns this camera on or off.
			if (topLeft.gameObject.activeInHierarchy)
			{
				Vector3 topLeftScreen = sourceCamera.WorldToScreenPoint(topLeft.position);
				Vector3 bottomRightScreen = sourceCamera.WorldToScreenPoint(bottomRight.position);
				// Screen y grows upward, so bottomRight gives the rect's lower edge. For example,
				// on an 800x800 screen, corners at (200,600) and (600,200) give the viewport rect
				// (0.25, 0.25, 0.5, 0.5).
				Rect rect = new Rect(topLeftScreen.x / Screen.width, bottomRightScreen.y / Screen.height, (bottomRightScreen.x - topLeftScreen.x) / Screen.width, (topLeftScreen.y - bottomRightScreen.y) / Screen.height);

				// Calculate the orthographic size such that this object's scale is preserved
				float orthographicSize = fullSize * rect.height;

				// Cache the camera's properties
				if (rect != mCam.rect) mCam.rect = rect;
				// The ortho size scales with the rect's height fraction. For example, with
				// fullSize 1 and height 0.5, the size is 0.5.
				if (mCam.orthographicSize != orthographicSize) mCam.orthographicSize = orthographicSize;

				// Enable the camera
				mCam.enabled = true;
			}
			else mCam.enabled = false;
		}
	}
}
