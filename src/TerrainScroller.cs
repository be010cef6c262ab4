/*
 * Places one terrain segment and its parallax layers from the battle's run distance each frame,
 * once the managers are initialised.
 */
using UnityEngine;

public class TerrainScroller : MonoBehaviour
{
    #region Member Variable	

    public GameObject   m_FarBg;
    public GameObject   m_NearBg;
    public GameObject   m_MainBg;
    public int          m_Sequence;

    private float   m_Progress;

    private const int   TERRAIN_COUNT   = 7;
    private const float START_GAP       = 9.3f;

    private float   m_Length    = 9.2f;
    private float   m_NearSpeed = 2;
    private float   m_FarSpeed  = 0.5f;
    #endregion


    #region UnityFunc Function

    private void Update()
    {
        if( ManagerEssential.IsInitialized() == false )
        {
            return;
        }

        // Segments are staggered by m_Sequence × length / 7, so each jumps forward at a different
        // distance. For sequence 0 at run distance 0 this gives -3, which places the segment at x
        // = -18.3.
        int currentSequence    = Mathf.FloorToInt( ( Manager.Battle.RunMeter - m_Sequence * m_Length / TERRAIN_COUNT ) / ( m_Length * 1f ) ) + m_Sequence - TERRAIN_COUNT + 4;

        transform.localPosition = Vector3.right * ( currentSequence * m_Length + START_GAP );

        m_Progress          = Manager.Battle.RunMeter;

        // Reduces the run distance to at most m_Length; an exact multiple stays at m_Length
        // because the test is strict.
        while( m_Progress > m_Length )
        {
            m_Progress -= m_Length;
        }

        // The near layer scrolls through its length twice per segment: progress 3.45 gives ratio
        // 0.75 and shifts the layer 6.9 to the left.
        float   ratio     = m_Progress * m_NearSpeed / m_Length;

        while( ratio > 1 )
        {
            ratio -= 1;
        }

        m_NearBg.transform.localPosition    = Vector3.left * ratio * m_Length;

        float   farRatio    = m_Progress * m_FarSpeed / m_Length;
        // The far layer moves at half the speed of the run distance and in the opposite direction:
        // progress 3.45 puts it 1.725 to the right.
        m_FarBg.transform.localPosition     = Vector3.right * farRatio * m_Length;
    }
    #endregion
}
