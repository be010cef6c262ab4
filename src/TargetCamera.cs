/*
 * An orbit camera rig whose transform is the pivot. Each frame, the keyboard axes pan the pivot
 * relative to the current heading, Q and E turn the heading in 60-degree steps, and the scroll
 * wheel changes the distance. SetPosition then places every listed camera around the pivot and
 * aims it there.
 */
using UnityEngine;
using System.Collections.Generic;
public class TargetCamera : MonoBehaviour
{
	public List<Camera> m_Cameras;

	public float m_Rotation;
    public int m_PanDirection;
	private float m_PanTarget;
    public TargetCameraType m_CameraType;
	void Start ()
	{
		m_PanTarget = m_Rotation;
	}

	public void SetPosition( Vector3 location )
	{
		transform.localPosition = location;
		if( m_Cameras != null )
		{
			for( int i = 0; i < m_Cameras.Count; ++i )
			{
				Vector3 newPos = Vector3.zero;
				switch (m_CameraType)
				{ 
					case TargetCameraType.Zup:
						// Zup places the camera on a sphere of radius m_Dist, with m_Rotation as
						// the heading and m_ViewRotation as the elevation; Yup puts it straight
						// back on -z.
						newPos.x = Mathf.Cos( m_Rotation * Mathf.Deg2Rad ) * Mathf.Cos( m_ViewRotation * Mathf.Deg2Rad ) * m_Dist;
						newPos.y = Mathf.Sin( m_Rotation * Mathf.Deg2Rad ) * Mathf.Cos( m_ViewRotation * Mathf.Deg2Rad ) * m_Dist;
						newPos.z = Mathf.Sin( m_ViewRotation * Mathf.Deg2Rad ) * m_Dist;
						break;
					case TargetCameraType.Yup:
						newPos.z = -m_Dist;
						break;
				}
				// These are local positions, so the cameras orbit the pivot only as children of
				// this transform.
				m_Cameras[i].transform.localPosition = newPos;
				m_Cameras[i].transform.LookAt( transform.position );
			}
		}
	}

	public float m_Dist = 10f;
	public float m_ViewRotation = 25f;
	
	void Update()
	{
		float inputX = Input.GetAxis( "Horizontal" );
		float inputY = -Input.GetAxis( "Vertical" );
		float inputScroll = Input.GetAxis( "Mouse ScrollWheel" );

		if ( Input.GetKeyDown( KeyCode.Q ) )
		{
			// A new step is added only once the previous turn has finished, so presses during a
			// turn do not stack.
			if( m_Rotation == m_PanTarget )
				m_PanTarget -= 60f;
			if( m_PanDirection == 0 )
				m_PanDirection = -1;
		}
		if ( Input.GetKeyUp( KeyCode.Q ) )
        {
			if( m_PanDirection == -1 ) 
            {
				m_PanDirection = 0;
			}
		}
		if ( Input.GetKeyDown( KeyCode.E ) ) 
		{
			if( m_Rotation == m_PanTarget )
				m_PanTarget += 60f;
			if( m_PanDirection == 0 )
				m_PanDirection = 1;
		}
        if (Input.GetKeyUp(KeyCode.E))
        {
			if( m_PanDirection == 1 ) 
            {
				m_PanDirection = 0;
			}
		}

        m_Dist -= inputScroll;
		float targetGap = m_PanTarget - m_Rotation;
		// Moves 20% of the remaining gap per frame and snaps once that share is under a degree. A
		// 60-degree turn moves 12, then 9.6, and finishes when the gap drops below 5.
		m_Rotation += Mathf.Abs( targetGap * 0.2f ) < 1f ? targetGap : targetGap * 0.2f;

		Vector3 newPos = transform.localPosition;
		switch (m_CameraType)
		{ 
			case TargetCameraType.Yup:
				newPos.x -= Mathf.Sin( m_Rotation * Mathf.Deg2Rad ) * inputY - Mathf.Cos( m_Rotation * Mathf.Deg2Rad ) * inputX;
				newPos.y -= Mathf.Sin( m_Rotation * Mathf.Deg2Rad ) * inputX + Mathf.Cos( m_Rotation * Mathf.Deg2Rad ) * inputY;
				break;
			case TargetCameraType.Zup:
				newPos.x += Mathf.Sin( m_Rotation * Mathf.Deg2Rad ) * inputY - Mathf.Cos( m_Rotation * Mathf.Deg2Rad ) * inputX;
				newPos.z += Mathf.Sin( m_Rotation * Mathf.Deg2Rad ) * inputX + Mathf.Cos( m_Rotation * Mathf.Deg2Rad ) * inputY;
				break;
		}
		SetPosition( newPos );
	}
}
