/*
 * Rebuilds the mode popup with tutorial and story entries taken from profile strings, selecting
 * story by default. Once the last stage has been cleared, it also adds and selects infinite mode
 * and turns story mode off.
 */
using UnityEngine;

public class GameModeSelector : MonoBehaviour
{
    [SerializeField]
    private UIPopupList m_PopupList;

    /// <summary>
    /// Rebuilding the list here refreshes the entry texts from the profile strings.
    /// </summary>
    public void OnLocalize()
    {
        this.ResetModeSelector();
    }

    public void ResetModeSelector()
    {
        this.m_PopupList.items.Clear();
        this.m_PopupList.AddItem(DataManagerEssential.Profiles.GetString(GameConstants.TEXT_TUTORIAL_MODE));
        this.m_PopupList.AddItem(DataManagerEssential.Profiles.GetString(GameConstants.TEXT_STORY_MODE));
        this.m_PopupList.value = DataManagerEssential.Profiles.GetString(GameConstants.TEXT_STORY_MODE);
        if (Manager.Battle.LastStageCleared)
        {
            Manager.Battle.StoryMode = false;
            this.m_PopupList.AddItem(DataManagerEssential.Profiles.GetString(GameConstants.TEXT_INFINITE_MODE));
            this.m_PopupList.value = DataManagerEssential.Profiles.GetString(GameConstants.TEXT_INFINITE_MODE);
        }
    }
}
