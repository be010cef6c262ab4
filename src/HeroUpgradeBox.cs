/*
 * Draws one hero card in a vertical list and handles buying or selecting that hero. SetIndex loads
 * the profile and sets the portrait and texts. UpdateChanges then switches between the owned
 * layout (three upgrade buttons, 440 high) and the unowned layout (lock text or price, 250 high).
 * Each card registers in a static list in Start order. Every frame, each card re-stacks itself
 * below the cards registered before it and syncs its ready label and animation with the selected
 * hero.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroUpgradeBox : MonoBehaviour
{
    /// <summary>
    /// Passed to GetString as the index of the unlock sentence; the required stage's name is
    /// inserted into it at {0}.
    /// </summary>
    private const int UNLOCK_TEXT_FORMAT = 64;

    /// <summary>
    /// Cards in registration order; RecalculatePosition reads the heights of earlier entries from
    /// this list.
    /// </summary>
    private static List<HeroUpgradeBox> m_Lists = new List<HeroUpgradeBox>();

    public int m_HeroIndex = 0;
    private HeroProfile m_HeroProfile = null;

    [SerializeField]
    protected UIButton m_Button;
    [SerializeField]
    protected UIWidget m_ThisWidget;

    [SerializeField]
    protected UIWidget m_PriceWidget;
    [SerializeField]
    protected UILabel m_PriceLabel;

    [SerializeField]
    protected UIWidget m_ActiveWidget;
    [SerializeField]
    protected UILocalizedLabel m_ActiveLabel;

    [SerializeField]
    private UIWidget m_LockedWidget;
    [SerializeField]
    private UILabel m_LockedLabel;
    
    [SerializeField]
    protected UISprite m_UnitPortrait;
    [SerializeField]
    private UISpriteAnimation m_UnitIconAnimation;
    [SerializeField]
    protected UILocalizedLabel m_SoldierNameLabel;
    [SerializeField]
    protected UILocalizedLabel m_SoldierDescriptionLabel;

    [SerializeField]
    protected UpgradeButton m_StrUpgrade;
    [SerializeField]
    protected UpgradeButton m_HPUpgrade;
    [SerializeField]
    protected UpgradeButton m_RegenUpgrade;

    [SerializeField]
    private UIToggle m_SelectedToggle;

    /// <summary>
    /// Counts the actions the player can take now. For an owned hero it is the number of affordable
    /// upgrades (0 to 3); otherwise it is 1 if the hero is unlocked and can be bought, else 0.
    /// </summary>
    public int IsClickable
    {
        get 
        {
            bool hasHero = DataManagerEssential.Saves.HasHero(m_HeroIndex);
            if(hasHero)
            {
                int count = 0;
                if(m_HPUpgrade.IsAvailable) count++;
                if(m_StrUpgrade.IsAvailable) count++;
                if(m_RegenUpgrade.IsAvailable) count++;
                
                return count;
            }
            else
            {
                // A negative required stage means there is no requirement; otherwise the hero
                // stays locked until that stage's status reaches Cleared.
                if(m_HeroProfile.m_RequireStageClear >= 0 &&
                   DataManagerEssential.Saves.StageStatus(m_HeroProfile.m_RequireStageClear) < (int)StageStatus.Cleared)
                {
                    return 0;
                }
                
                if(DataManagerEssential.Saves.CanBuyHero(m_HeroProfile.m_Index))
                    return 1;
                else
                    return 0;
            }
        }
    }

    /// <summary>
    /// This card's position in m_Lists, set in Start. It stays -1 if the managers were not
    /// initialized, which places the card at the top.
    /// </summary>
    private int countIndex = -1;

    void Start()
    {
        if(!ManagerEssential.IsInitialized())
        {
            return;
        }
        
        // Taken before Add, so it equals this card's index in the list.
        countIndex = m_Lists.Count;
        m_Lists.Add(this);
        
        if(Manager.Battle.SelectedHero == m_HeroIndex)
        {
            m_SelectedToggle.value = true;
        }
    }
    
    void OnDestroy()
    {
        m_Lists.Remove(this);
    }

    public void SetIndex(int heroIndex)
    {
        m_HeroIndex = heroIndex;
        
        m_HeroProfile = DataManagerEssential.Profiles.Hero(m_HeroIndex);
        // Without a profile, the visual setup and UpdateChanges are skipped entirely.
        if(null == m_HeroProfile)
        {
            return;
        }
        
        m_UnitIconAnimation.namePrefix = m_HeroProfile.m_SpriteName;
        // The portrait uses the animation's sprite prefix with "1" appended, so it shows a fixed
        // frame.
        m_UnitPortrait.spriteName = m_HeroProfile.m_SpriteName + "1";
        m_UnitPortrait.MakePixelPerfect();
        
        m_SoldierNameLabel.SetKey(m_HeroProfile.m_NameTextIndex);
        m_SoldierDescriptionLabel.SetKey(m_HeroProfile.m_DescriptionTextIndex);
        
        UpdateChanges();
    }
    
    public void UpdateChanges()
    {
        bool hasHero = DataManagerEssential.Saves.HasHero(m_HeroIndex);
        
        if(hasHero)
        {
            m_PriceWidget.gameObject.SetActive(false);
            m_LockedWidget.gameObject.SetActive(false);

            m_ActiveWidget.gameObject.SetActive(true);
            m_ActiveLabel.SetKey((m_HeroIndex == Manager.Battle.SelectedHero) ? "TEXT_HERO_READY" : "TEXT_HERO_RESTING");

            m_StrUpgrade.gameObject.SetActive(true);
            m_HPUpgrade.gameObject.SetActive(true);
            m_RegenUpgrade.gameObject.SetActive(true);

            m_StrUpgrade.SetIndex(m_HeroIndex);
            m_HPUpgrade.SetIndex(m_HeroIndex);
            m_RegenUpgrade.SetIndex(m_HeroIndex);

            // These heights feed RecalculatePosition for the cards below, so changing a layout
            // moves every later card.
            m_ThisWidget.height = 440;
        }
        else
        {
            if(m_HeroProfile.m_RequireStageClear >= 0 &&
               DataManagerEssential.Saves.StageStatus(m_HeroProfile.m_RequireStageClear) < (int)StageStatus.Cleared)
            {
                m_LockedWidget.gameObject.SetActive(true);
                m_PriceWidget.gameObject.SetActive(false);

                MapPointProfile pointProfile = null;
                if(DataManagerEssential.Profiles.m_MapProfileDicts.TryGetValue(m_HeroProfile.m_RequireStageClear, out pointProfile))
                {
                    string sentence = DataManagerEssential.Profiles.GetString(UNLOCK_TEXT_FORMAT);
                    string bossName = DataManagerEssential.Profiles.GetString(pointProfile.m_PointNameIndex);

                    // The localized sentence is a format string, and the required stage's name
                    // fills its {0}.
                    m_LockedLabel.text = string.Format(sentence, bossName);
                }
            }
            else
            {
                m_LockedWidget.gameObject.SetActive(false);
                m_PriceWidget.gameObject.SetActive(true);

                m_PriceLabel.text = string.Format(GameConstants.STRING_FORMAT_RESOURCE, m_HeroProfile.m_IronCost);
            }

            m_ActiveWidget.gameObject.SetActive(false);

            m_StrUpgrade.gameObject.SetActive(false);
            m_HPUpgrade.gameObject.SetActive(false);
            m_RegenUpgrade.gameObject.SetActive(false);

            m_ThisWidget.height = 250;
        }
    }

    public void RecalculatePosition()
    {
        // Stacks downward from y 300 by the heights of all earlier cards: after an owned card
        // (440) and an unowned one (250), the third card sits at -390.
        float heightPos = 300f;
        for(int i = 0; i < countIndex; i++)
        {
            heightPos -= m_Lists[i].m_ThisWidget.height;
        }
        this.transform.localPosition = new Vector3(-20, heightPos, 0);
    }

    /// <summary>
    /// An owned hero is simply selected. Otherwise a purchase is tried: on success the hero is
    /// selected and its toggle turned on, and on failure a warning popup shows. Either way
    /// UpdateChanges redraws the card, which switches its layout and height after a purchase.
    /// </summary>
    public void OnClickButton()
    {
        bool hasHero = DataManagerEssential.Saves.HasHero(m_HeroIndex);
        if(hasHero)
        {
            Manager.Battle.SelectedHero = m_HeroIndex;
            m_ActiveLabel.SetKey((m_HeroIndex == Manager.Battle.SelectedHero) ? "TEXT_HERO_READY" : "TEXT_HERO_RESTING");
        }
        else
        {
            if(DataManagerEssential.Saves.BuyHero(m_HeroIndex))
            {
                Manager.Battle.SelectedHero = m_HeroIndex;
                m_SelectedToggle.value = true;

                m_ActiveLabel.SetKey((m_HeroIndex == Manager.Battle.SelectedHero) ? "TEXT_HERO_READY" : "TEXT_HERO_RESTING");
            }
            else
            {
                Manager.Battle.ShowWarningPopup("TEXT_NOT_ENOUGH_GLORY");
            }
            
            UpdateChanges();
        }
    }

    void Update()
    {
        // Positions are recomputed every frame because any card above may change height after a
        // purchase.
        RecalculatePosition();

        // Overrides the label every frame, so only the selected hero reads ready and plays its
        // animation.
        if(m_HeroIndex == Manager.Battle.SelectedHero)
        {
            m_ActiveLabel.SetKey("TEXT_HERO_READY");
            m_UnitIconAnimation.Play();
        }
        else
        {
            m_ActiveLabel.SetKey("TEXT_HERO_RESTING");
            m_UnitIconAnimation.Pause();
        }
    }
}
