/*
 * Builds one stage marker on the map from its map profile: position, name, animated boss, a
 * connector and one line sprite toward each next stage. SetPointStatus later recolors the marker
 * and shows or hides its lines. Update keeps the check mark on the currently selected point. Init
 * also resets the slot counter that DeadBossIcon shares across its instances.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapPoint : MonoBehaviour
{
    [SerializeField]
    private GameObject m_CheckObject;
    
    [SerializeField]
    protected UILabel m_NameLabel;
    [SerializeField]
    protected UISprite m_PointSprite;
    [SerializeField]
    protected UISprite m_BossSprite;
    [SerializeField]
    private UISpriteAnimation m_BossAnimation;
    [SerializeField]
    protected UISprite m_Connector;
    [SerializeField]
    protected List<UISprite> m_Line;

    private int m_Index;
    private MapPointProfile m_Profile;

    public int Index
    {
        get { return m_Index; }
    }

    public MapPointProfile Profile
    {
        get { return m_Profile; }
    }

    public void Init(int index)
    {
        m_Index = index;
        // Resets the DeadBossIcon slot counter, so the next row of icons starts at slot 0.
        DeadBossIcon.m_BossIconCount = 0;

        // All lines are hidden first; only those whose next point resolves are turned back on
        // below.
        for(int i = 0; i < m_Line.Count; i++)
        {
            m_Line[i].gameObject.SetActive(false);
        }

        if(DataManagerEssential.Profiles.m_MapProfileDicts.TryGetValue(index, out m_Profile))
        {
            this.transform.localPosition = m_Profile.m_OnMapPoint;

            string bossName = DataManagerEssential.Profiles.GetString(m_Profile.m_PointNameIndex);
            if(null != m_NameLabel)
            m_NameLabel.text = bossName;

            UnitProfile bossProfile = DataManagerEssential.Profiles.Unit(m_Profile.m_BossIndex);
            if(null != bossProfile)
            {
                m_BossAnimation.namePrefix = bossProfile.m_SpriteName;
                m_BossAnimation.Play();
            }

            // The connector shows only when the profile's run meter is nonzero.
            if(m_Profile.m_RunMeter == 0)
            {
                m_Connector.gameObject.SetActive(false);
            }
            else
            {
                m_Connector.gameObject.SetActive(true);
            }

            for(int i = 0; i < m_Profile.m_NextPoints.Count; i++)
            {
                MapPointProfile nextProfile;
                if(DataManagerEssential.Profiles.m_MapProfileDicts.TryGetValue(m_Profile.m_NextPoints[i], out nextProfile))
                {                  
                    Vector2 dirVector = nextProfile.m_OnMapPoint - m_Profile.m_OnMapPoint;
                    float rotation = Mathf.Atan2(dirVector.y, dirVector.x) * Mathf.Rad2Deg;
                    float distance = Mathf.Sqrt(dirVector.x * dirVector.x + dirVector.y * dirVector.y);

                    m_Line[i].width = (int)distance;
                    m_Line[i].transform.localPosition = dirVector * 0.5f;
                    m_Line[i].transform.localRotation = Quaternion.Euler(0, 0, rotation);
                    m_Line[i].gameObject.SetActive(true);
                }
            }

            // The point with index 1 never shows its boss sprite.
            if(index == 1)
            {
                m_BossSprite.gameObject.SetActive(false);
            }
        }
    }

    public void SetPointStatus(int status)
    {
        bool isCleared = false;
        if(isCleared)
        {
            m_BossAnimation.Play();
            m_BossSprite.gameObject.SetActive(true);
            m_PointSprite.color = Color.white;

            for(int i = 0; i < m_Profile.m_NextPoints.Count; i++)
            {
                m_Line[i].gameObject.SetActive(true);
            }
        }
        else
        {
            // Status 1 plays the boss, darkens the point to black and hides every line. Any other
            // status pauses and hides the boss, keeps the point white and shows the line for each
            // next point.
            if(status == 1)
            {
                m_BossAnimation.Play();
                m_PointSprite.color = Color.black;

                for(int i = 0; i < m_Line.Count; i++)
                {
                    m_Line[i].gameObject.SetActive(false);
                }
            }
            else
            {
                m_BossAnimation.Pause();
                m_BossSprite.gameObject.SetActive(false);
                m_PointSprite.color = Color.white;

                for(int i = 0; i < m_Profile.m_NextPoints.Count; i++)
                {
                    m_Line[i].gameObject.SetActive(true);
                }
            }
        }
    }

    void Update()
    {
        // Only the point whose index matches the map's selected index shows its check object.
        m_CheckObject.SetActive(MapController.m_SelectedMapPoint == m_Index);
    }
}
