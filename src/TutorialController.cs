/*
 * Steps through tutorial pages set up in the inspector. A Start method or ProceedTutorial picks
 * the current TutorialInfo by its m_Index. UpdateTutorialContents then shows the matching content
 * panel, title and board mask hole for that page. Update keeps the hole at the stored position
 * every frame, and TutorialInfo holds the data for each page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialController : MonoBehaviour 
{
	private const int FIRST_TUTORIAL_START_INDEX = 0;
	private const int GRAVE_TUTORIAL_START_INDEX = 100;
	
    public UILocalizedLabel m_CommandLabel;
    public GameObject m_MaskHole;

    private Vector2 m_HolePosition = new Vector2(1.0f, 0.0f);

    public GameObject m_TutorialPopup;

	// 현재 인덱스
	private TutorialInfo m_CurrentTutorialInfo;

    private TutorialContentsController m_ActiveContents;

    // Tutorial Informations
    [SerializeField]
	private List<TutorialInfo> m_TutorialInformations;

    [SerializeField]
    private List<TutorialContentsController> m_TutorialContents;

    public int Index
    {
        get
        {
            // -1 means no page is current, as after ResetTutorial.
            if (m_CurrentTutorialInfo == null)
                return -1;


            return m_CurrentTutorialInfo.m_Index;
        }
    }

	public void ResetTutorial()
	{
		m_CurrentTutorialInfo = null;
	}
	
    public void StartFirstTutorial()
    {
        m_CurrentTutorialInfo = m_TutorialInformations.Find(obj => obj.m_Index == FIRST_TUTORIAL_START_INDEX);

        UpdateTutorialContents();
    }
	
	public void StartGraveTutorial()
	{
		m_CurrentTutorialInfo = m_TutorialInformations.Find(obj => obj.m_Index == GRAVE_TUTORIAL_START_INDEX);

        UpdateTutorialContents();
    }	

    public void UpdateTutorialContents()
    {
        // The panel chosen is the one at position sprite count minus two, so a page with 3 sprite
        // names shows panel 1. If none matches, m_ActiveContents keeps the panel it held before. A
        // current page must be set before this runs.
        int ncount = m_CurrentTutorialInfo.m_SpriteNames.Count - 2;

        for (int i = 0; i < m_TutorialContents.Count; ++i)
        {
            if (ncount == i)
            {
                m_TutorialContents[i].gameObject.SetActive(true);
                m_ActiveContents = m_TutorialContents[i];
            }
            else
            {
                m_TutorialContents[i].gameObject.SetActive(false);
            }
        }

        m_CommandLabel.SetKey(m_CurrentTutorialInfo.m_TitleTextKey);

        m_HolePosition = m_CurrentTutorialInfo.m_BoardHolePosition;

        // The hole is placed in board tile units, offset two columns left and 390 down, so a hole
        // at (2, 0) lands at (0, -390).
        m_MaskHole.transform.localPosition = new Vector3((m_HolePosition.x - 2f) * GameConstants.TILE_WIDTH, -390f + m_HolePosition.y * GameConstants.TILE_HEIGHT, 0f);

        m_ActiveContents.SetContents(m_CurrentTutorialInfo.m_SpriteNames, m_CurrentTutorialInfo.m_ShowBlockSprite,
                                        m_CurrentTutorialInfo.m_DescriptionKey);
    }

	public bool ProceedTutorial()
	{
		int nextIndex = -1;
        // With no current page, proceeding starts at page 0, the same page StartFirstTutorial
        // uses.
        if (m_CurrentTutorialInfo == null)
            nextIndex = 0;
        else
		    nextIndex = m_CurrentTutorialInfo.m_NextIndex;

        // A next index below -1 ends the tutorial here. -1 goes on to the lookup, which returns
        // false unless some page uses -1 as its index.
        if (nextIndex < -1)
            return false;

		m_CurrentTutorialInfo = m_TutorialInformations.Find(obj => obj.m_Index == nextIndex);

        if (m_CurrentTutorialInfo == null)
        {
            return false;
        }

        UpdateTutorialContents();
       
        return true;
	}

    void Update()
    {
        m_MaskHole.transform.localPosition = new Vector3((m_HolePosition.x - 2f) * GameConstants.TILE_WIDTH, -390f + m_HolePosition.y * GameConstants.TILE_HEIGHT, 0f);
    }
}

[Serializable]
public class TutorialInfo
{
    // Index
    public int m_Index;
    public int m_NextIndex;

    public string m_TitleTextKey;

    // Sprite Names
    public List<string> m_SpriteNames;

    public List<bool> m_ShowBlockSprite;

    public Vector2 m_BoardHolePosition;

    // total Description 
    public string m_DescriptionKey;
}
