/*
 * Serializable data for one tutorial step: localization keys, icon sprites, quest type and target,
 * plus the index that links it to the next step.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TutorialSandboxInfo
{
    public int m_Index;
    public int m_NextIndex;

    public string m_TitleTextKey;
    public string m_QuestTextKey;

    public string m_DescriptionKey;
    public string m_CompletedKey;

    public List<string> m_SpriteNames;

    public bool m_ToShowPair;

    public int m_QuestType;
    public int m_TargetCount;
}
