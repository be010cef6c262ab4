/*
 * Animates one defeated-boss icon sliding into a row inside a scroll panel. SetIndex takes a slot
 * from a static counter shared by all icons, fills the name and boss sprite from the map and unit
 * profiles, and parks the icon far to the right. Update then eases it toward its slot each frame.
 * The counter only grows here, so whoever builds a fresh row must reset it first.
 */
using UnityEngine;

public class DeadBossIcon : MonoBehaviour
{
    private int m_ThisCount = 0;
    /// <summary>
    /// Next free slot, shared by every instance; each SetIndex call takes the current value and
    /// then increments it.
    /// </summary>
    public static int m_BossIconCount = 0;
    
    [SerializeField]
    private UISprite m_BossSprite;
    [SerializeField]
    private UILocalizedLabel m_NameLabel;
    [SerializeField]
    private GameObject m_CrossSprite;

    private bool m_ScrollViewUpdated = false;
    
    private Vector3 m_TargetPosition = Vector3.zero;

    public void SetIndex(int mapIndex)
    {
        m_ScrollViewUpdated = false;

        m_ThisCount = m_BossIconCount;
        // Slots are spaced 150 apart starting at -350, so slot 0 lands at x -350 and slot 3 at
        // 100. The start x below is far to the right: slot 2 starts at 2500 and aims for -50.
        m_TargetPosition = new Vector3(m_ThisCount * 150 - 350, 0);
        
        this.transform.localPosition = new Vector3((m_ThisCount) * 1000 + 500, 0);

        MapPointProfile profile;
        if(DataManagerEssential.Profiles.m_MapProfileDicts.TryGetValue(mapIndex, out profile))
        {
            m_NameLabel.SetKey(profile.m_PointNameIndex);

            UnitProfile bossProfile = DataManagerEssential.Profiles.Unit(profile.m_BossIndex);
            if((null != bossProfile))
            {
                m_BossSprite.spriteName = bossProfile.m_SpriteName;
                m_BossSprite.MakePixelPerfect();
            }
        }

        m_BossIconCount++;
    }

    void Update()
    {
        if(!this.gameObject.activeSelf)
        {
            return;    
        }

        if(this.transform.localPosition == m_TargetPosition)
            return;

        // Moves 20% of the remaining gap per frame, so from 2500 toward -50 the first step is
        // -510. Once a step would be under half a unit, the icon snaps into place, shows the cross
        // and asks the parent scroll view to refresh once per SetIndex.
        float offset = (m_TargetPosition.x - this.transform.localPosition.x) * 0.2f;
        if(Mathf.Abs(offset) < 0.5f)
        {
            if(!m_ScrollViewUpdated)
            {
                UIScrollView scrollView = this.transform.parent.GetComponent<UIScrollView>();   
                if(null != scrollView)
                    scrollView.UpdatePosition();
            }
            m_ScrollViewUpdated = true;

            this.transform.localPosition = m_TargetPosition;
            m_CrossSprite.SetActive(true);
        }
        else
        {
            this.transform.localPosition += Vector3.right * offset;
        }
    }
}
