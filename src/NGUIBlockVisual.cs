/*
 * Draws one block using NGUI sprites. Init binds the block and board. Block's setters call
 * UpdateColor, UpdateType and UpdateIcon to restyle the sprites. Each frame Update redraws the
 * connectors when the connection code changes, moves the sprite when the position flag is raised,
 * shrinks it during BlockState_Process, highlights full Ingot, Camp and Army blocks, and eases the
 * widget height toward its target. ReturnObject detaches the block, resets the army children and
 * hands the visual back to the entity manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class NGUIBlockVisual : MonoBehaviour {

    /// <summary>
    /// Copied from the block's state strings every frame.
    /// </summary>
    public List<string> m_States;

    /// <summary>
    /// Read by index in JoinUpdate: 0 right, 1 top, 2 right and top, 3 right and bottom, 4 left and
    /// top, 5 left and bottom, 6 the diagonal flag. At least seven entries are needed.
    /// </summary>
    public List<GameObject> m_Connectors;
    public UIWidget m_Widget;

    public List<Sprite> m_IngotSprites;
    public List<Sprite> m_CampSprites;

    public UISprite m_IconSprite;
    public UISprite m_GhostIconSprite;
  
    public List<UISprite> m_DarkObjects;
    public List<UISprite> m_MidObjects;
    public List<UISprite> m_LightObjects;

    public BlockArmyVisual m_ArmyVisual;
    public UISprite m_BlockTopColor;

    public GameObject m_BlockGuard;

    protected float m_Scale = 1.0f;
    protected float m_TargetHeight = 10.0f;
    protected float m_Height = 10.0f;
    /// <summary>
    /// Reading returns the current eased height. Writing only sets the target, clamped to at least
    /// 5, and Update eases toward it.
    /// </summary>
    public float Height
    {
        get
        {
            return m_Height;
        }

        set
        {
            float height = Mathf.Max(value, 5.0f);
            m_TargetHeight = height;
        }
    }

    /// <summary>
    /// -1 matches no real code (CheckConnectivity yields 0 to 31), so it forces a redraw on the
    /// next JoinUpdate.
    /// </summary>
    protected int m_LastConnectCode = -1;

    protected Block m_Block;
    protected PuzzleBoard m_Parent;

    protected int x;
    protected int y;

    BlockColorProfile m_ColorProfile;



    public void ResetConnector()
    {
        m_LastConnectCode = -1;
    }

    void Awake()
    {
        HideAllConnectors();
    }

    /// <summary>
    /// Only the target height is reset here, so a reused visual eases from its previous height to
    /// 10. The army view starts hidden, and UpdateType shows it for Army blocks.
    /// </summary>
    public void Init(Block block, PuzzleBoard board)
    {
        m_Block = block;
        m_Parent = board;

        HideAllConnectors();
        

        m_Scale = 1.0f;

        m_LastConnectCode = -1;
        
        m_ArmyVisual.SetBlock(block);
        transform.localPosition = DrawPosition();
        transform.localScale = Vector3.one * m_Scale;
        m_ArmyVisual.gameObject.SetActive(false);

        Height = 10.0f;
    }

    public void HideAllConnectors()
    {
        for (int i = 0; i < m_Connectors.Count; ++i)
        {
            if (m_Connectors[i] == null)
                continue;
            m_Connectors[i].SetActive(false);
        }
    }

    public void JoinUpdate()
    {
        if (m_LastConnectCode != m_Block.m_ConnectionCode)
        {
            m_LastConnectCode = m_Block.m_ConnectionCode;
            // Code 0 hides everything. Any other code sets all seven connectors explicitly.
            if (m_LastConnectCode == 0)
                HideAllConnectors();
            else
            {
                bool rightTopConnect = (m_LastConnectCode & 0x10) == 0x10;
                bool bottomConnect = (m_LastConnectCode & 8) == 8;
                bool topConnect = (m_LastConnectCode & 4) == 4;
                bool rightConnect = (m_LastConnectCode & 2) == 2;
                bool leftConnect = (m_LastConnectCode & 1) == 1;


                m_Connectors[0].SetActive(rightConnect);
                m_Connectors[1].SetActive(topConnect);
                // For example, code 22 (right, top, diagonal) shows connectors 0, 1, 2 and 6 and
                // hides 3, 4 and 5.
                m_Connectors[2].gameObject.SetActive(rightConnect && topConnect);
                m_Connectors[3].gameObject.SetActive(rightConnect && bottomConnect);
                m_Connectors[4].gameObject.SetActive(leftConnect && topConnect);
                m_Connectors[5].gameObject.SetActive(leftConnect && bottomConnect);
                m_Connectors[6].SetActive(rightTopConnect);
                
            }
        }
    }

    public void UpdateColor()
    {
        // The colour enum value is the profile key. If the lookup fails, the sprites keep their
        // current colours.
        int index = (int)m_Block.Color;
        
        if (DataManagerEssential.Profiles.m_BlockColorProfileDicts.TryGetValue(index, out m_ColorProfile))
        {
            for (int i = 0; i < m_DarkObjects.Count; ++i)
                if (m_DarkObjects[i] != null)
                    m_DarkObjects[i].color = m_ColorProfile.m_DarkColor;

            for (int i = 0; i < m_MidObjects.Count; ++i)
                if (m_MidObjects[i] != null)
                    m_MidObjects[i].color = m_ColorProfile.m_MidColor;

            for (int i = 0; i < m_LightObjects.Count; ++i)
                if (m_LightObjects[i] != null)
                    m_LightObjects[i].color = m_ColorProfile.m_LightColor;
        }
    }

    public void UpdateType()
    {
        // Resets the icon's alpha, then sets visibility and target height per type. Weapon,
        // Farmer, Ingot and Camp keep their current icon, which comes from UpdateIcon. Types
        // without a Height line keep their previous target.
        m_IconSprite.alpha = 1.0f;
        m_GhostIconSprite.alpha = 0.0f;
        switch(m_Block.Type)
        {
            case BlockType.Army:
                m_IconSprite.gameObject.SetActive(true);
                m_ArmyVisual.gameObject.SetActive(true);
                ChangeIcon("ArmyFlag");
                Height = 25.0f;
                break;
            case BlockType.Weapon:
                m_IconSprite.gameObject.SetActive(true);
                break;
            case BlockType.Ingot:
            case BlockType.Camp:
                m_IconSprite.gameObject.SetActive(true);
                Height = 25.0f;
                break;
            case BlockType.Farmer:
                m_IconSprite.gameObject.SetActive(true);
                break;
            case BlockType.Grave:
                Height = 5.0f;
                m_IconSprite.gameObject.SetActive(true);
                m_ArmyVisual.gameObject.SetActive(false);
                ChangeIcon("Grave");
                break;
            case BlockType.Boss:
                Height = 30.0f;
                m_IconSprite.gameObject.SetActive(true);
                ChangeIcon("BlockBoss");
                break;
            case BlockType.Empty:
                m_IconSprite.gameObject.SetActive(false);
                break;

        }
    }

    protected void ChangeIcon(string iconName)
    {
        m_IconSprite.spriteName = iconName;
        m_IconSprite.MakePixelPerfect();
    }

    public void Pressed()
    {
        Manager.Puzzle.PressAt(m_Block.Position);
    }

    public void UpdateIcon()
    {
        int index = m_Block.Index;
        // Maps the index to a sprite suffix from 1 to 5. For example, index 0 or 1 gives Ingot_1,
        // index 3 gives Ingot_3, and index 9 gives Ingot_5.
        int clamp = Mathf.Clamp(index-1, 0, 4);

        switch(m_Block.Type)
        {
            case BlockType.Weapon:
                // A weapon with index 0 or less, or with no gear profile, shows the Anvil icon.
                if (index > 0)
                {
                    GearProfile gearProfile = DataManagerEssential.Profiles.Gear(index);
                    if (gearProfile != null)
                    {
                        ChangeIcon(gearProfile.m_SpriteName);
                        break;
                    }
                }
                ChangeIcon("Anvil");
                break;
            case BlockType.Ingot:
                ChangeIcon("Ingot_" + (clamp + 1));
                break;
            case BlockType.Camp:
                ChangeIcon("Wheat_" + (clamp + 1));
                break;
            case BlockType.Farmer:
                ChangeIcon("Man");
                break;
        }
    }

    void Update()
    {
        if (m_Block == null)
            return; 
        if(m_Block != null)
            m_States = m_Block.StateString;
        
        // Connectors are refreshed before the position redraw on every frame that has a bound
        // block.
        JoinUpdate();

        if (m_Block.IsPositionChanged)
        {
            transform.localPosition = DrawPosition();
            // Clearing the flag after redrawing means later frames skip the redraw until
            // Block.Position changes again.
            m_Block.IsPositionChanged = false;
        }

        if(m_Block.CurrentState(0) == typeof(BlockState_Process))
        {
            // The shrink is per frame, so its speed depends on frame rate; the scale is applied
            // further down.
            m_Scale -= 0.05f;

            
        }

        switch (m_Block.Type)
        {
            case BlockType.Ingot:
            case BlockType.Camp:
                // An index of 5 or more is the highest level UpdateIcon distinguishes. Such blocks
                // take the board's activated alpha on their top colour and a taller target height.
                if (m_Block.Index >= 5)
                {
                    Color c = m_BlockTopColor.color;
                    c.a = Manager.Puzzle.m_PuzzleBoard.m_ActivatedAlpha;
                    m_BlockTopColor.color = c;

                    Height = 40.0f;
                }
                break;
            case BlockType.Army:
                if (m_Block.m_SummonData.Count >= GameConstants.MAX_ARMY_ON_BLOCK)
                {
                    Color c = m_BlockTopColor.color;
                    c.a = Manager.Puzzle.m_PuzzleBoard.m_ActivatedAlpha;
                    m_BlockTopColor.color = c;
                    
                    Height = 40.0f;
                }
                break;
            case BlockType.Weapon:
            case BlockType.Farmer:
                break;
        }

        transform.localScale = Vector3.one * m_Scale;

        if (m_Height != m_TargetHeight)
        {
            // Each frame closes 20% of the remaining gap and snaps once the step is under 0.03.
            // For example, going from 10 to 25 steps to 13, then 15.4, and snaps when the gap
            // drops below 0.15.
            float sub = (m_TargetHeight - m_Height) * 0.2f;

            if (sub < 0.03f && sub > -0.03f)
                m_Height = m_TargetHeight;
            else
                m_Height += sub;

            // The widget's height is a base of 170 plus the truncated eased height.
            m_Widget.height = 170 + (int)m_Height;
            m_Widget.UpdateAnchors();
        }
        
    }


    public Vector3 DrawPosition()
    {
       // Column 2 maps to x 0, and rows start 50 units up. For example, cell (0,1) draws at
       // (-2·TILE_WIDTH, 50+TILE_HEIGHT, 0).
       return new Vector3((m_Block.Position.x - 2.0f) * GameConstants.TILE_WIDTH , 50.0f + GameConstants.TILE_HEIGHT * m_Block.Position.y , 0.0f);
    }

    public void ReturnObject()
    {
        // Clearing the block first makes Update return early from now on.
        m_Block = null;
        gameObject.SetActive(false);
        m_ArmyVisual.Reset();
        
        ManagerEssential.Entity.ReturnBlockVisual(this);
    }
}
