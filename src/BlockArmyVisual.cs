/*
 * Shows the soldiers standing on an Army block, one child object per summon, up to
 * GameConstants.MAX_ARMY_ON_BLOCK. SetBlock binds the block and, on first use by any instance,
 * builds the shared layout table. Each frame Update polls the block's summon count and calls
 * ModArmy when it changes. ModArmy spawns the missing children and re-lays out all of them with
 * the layout for the current child count. Reset destroys the children so a reused visual starts
 * empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlockArmyVisual : MonoBehaviour {

    public NGUIBlockVisual m_NGUIBlockVisual;
    
    /// <summary>
    /// Static, so it is shared by every instance and built only once. The key is the number of
    /// soldiers shown (1 to 6), and the list holds one local offset per soldier.
    /// </summary>
    protected static Dictionary<int, List<Vector3>> m_OnBlockPosition;

    protected int m_LastArmyCount;
    protected Block m_Block;
    protected BlockType m_LastBlockType = BlockType.Weapon;

    protected List<GameObject> m_Childs = new List<GameObject>();

    public void SetBlock(Block block)
    {
        m_Block = block;

        if (m_OnBlockPosition == null)
        {
            m_OnBlockPosition = new Dictionary<int, List<Vector3>>();

            m_OnBlockPosition.Add(1, new List<Vector3>());
            m_OnBlockPosition.Add(2, new List<Vector3>());
            m_OnBlockPosition.Add(3, new List<Vector3>());
            m_OnBlockPosition.Add(4, new List<Vector3>());
            m_OnBlockPosition.Add(5, new List<Vector3>());
            m_OnBlockPosition.Add(6, new List<Vector3>());
  
            m_OnBlockPosition[1].Add(Vector3.zero);
            
            //2
            m_OnBlockPosition[2].Add(new Vector3(-0.33f, -0.3f, -0.01f)); //leftBottom
            m_OnBlockPosition[2].Add(new Vector3( 0.33f, 0.50f, 0.00f)); //RightUp

            //3
            m_OnBlockPosition[3].Add(new Vector3( 0.00f, -0.3f, -0.02f) ); //BottomCenter
            m_OnBlockPosition[3].Add(new Vector3( 0.45f, 0.40f, -0.01f) ); //RightUp
            m_OnBlockPosition[3].Add(new Vector3(-0.45f, 0.50f,  0.00f) ); //leftUp
           
            //4
            m_OnBlockPosition[4].Add(new Vector3(-0.5f, -0.33f, -0.03f)); //leftbottom
            m_OnBlockPosition[4].Add(new Vector3( 0.35f, -0.2f, -0.02f)); //Rightbottom
            m_OnBlockPosition[4].Add(new Vector3(-0.45f,  0.60f, -0.01f)); //LeftUp
            m_OnBlockPosition[4].Add(new Vector3( 0.45f,  0.50f,  0.00f) ); // Rightup

            //5
            m_OnBlockPosition[5].Add(new Vector3(-0.5f, -0.40f, -0.04f) ); //Bottom left
            m_OnBlockPosition[5].Add(new Vector3( 0.5f, -0.40f, -0.03f)); // Bottom Right
            m_OnBlockPosition[5].Add(new Vector3(-0.4f,  0.30f, -0.02f) ); // Left Bottom
            m_OnBlockPosition[5].Add(new Vector3( 0.4f,  0.30f, -0.01f)); // Right Bottom
            m_OnBlockPosition[5].Add(new Vector3( 0.0f,  0.90f,  0.00f) ); // Top Center

            //6
            m_OnBlockPosition[6].Add(new Vector3(-0.5f, -0.40f, -0.04f) ); // Bottom Left
            m_OnBlockPosition[6].Add(new Vector3( 0.5f, -0.40f, -0.03f) ); // Bottom Right
            m_OnBlockPosition[6].Add(new Vector3(-0.4f,  0.30f, -0.02f) ); // Left Bottom
            m_OnBlockPosition[6].Add(new Vector3( 0.4f,  0.30f, -0.01f) ); // Right Bottom
            m_OnBlockPosition[6].Add(new Vector3(-0.5f,  0.90f,  0.00f) ); // Top left
            m_OnBlockPosition[6].Add(new Vector3(0.5f,  0.90f,  0.00f) ); // Top RIght

            // Converts the unit-sized offsets into local pixels and shifts them 14 to the right.
            // For example, (-0.33, -0.3, -0.01) becomes (-19, -30, -1). The dictionary's lists are
            // changed while its keys are enumerated, but the dictionary itself is not.
            foreach (int key in m_OnBlockPosition.Keys)
            {
                for (int i = 0; i < m_OnBlockPosition[key].Count; ++i)
                {
                    m_OnBlockPosition[key][i] *= 100.0f;
                    m_OnBlockPosition[key][i] += Vector3.right * 14.0f;
                }
            }
        }
    }
    
    void Update ()
    {
        if (m_Block == null)
            return;
        

        // Rebuilds only for Army blocks, and only when the summon count differs from the last one
        // handled.
        if(m_Block.Type == BlockType.Army && m_LastArmyCount != m_Block.m_SummonData.Count)
        {
            ModArmy();
            // The count is recorded even when ModArmy stopped early, so failed entries are not
            // retried until the count changes again.
            m_LastArmyCount = m_Block.m_SummonData.Count;
        }
	}

    /// <summary>
    /// Destroys every spawned soldier and zeroes the cached count, so the next Army update rebuilds
    /// from the first summon.
    /// </summary>
    public void Reset()
    {
        for(int i = 0; i < m_Childs.Count; i++)
                MonoBehaviour.Destroy(m_Childs[i]);
        m_Childs.Clear();
        m_LastArmyCount = 0;
    }

    void HideAll()
    {
        for (int i = 0; i < m_Childs.Count; i++)
            m_Childs[i].SetActive(false);
    }

    void ModArmy()
    {
        // Children are only ever added, never removed, and the total is capped at min(summon
        // count, MAX_ARMY_ON_BLOCK).
        if (m_Childs.Count < GameConstants.MAX_ARMY_ON_BLOCK)
        {
            int maxindex = Mathf.Min(m_Block.m_SummonData.Count , GameConstants.MAX_ARMY_ON_BLOCK);
            while (m_Childs.Count < maxindex)
            {
                // The next child to spawn always matches the summon entry at the same index.
                SummonData data = m_Block.m_SummonData[m_Childs.Count];
                GearProfile gearProfile;
                UnitProfile unitProfile;
                // The summon's gear gives a unit index, and the unit gives the prefab. If either
                // lookup fails, spawning stops at that entry and later entries are not shown.
                if (DataManagerEssential.Profiles.m_GearProfileDicts.TryGetValue(data.m_GearIndex, out gearProfile)
                    && DataManagerEssential.Profiles.m_UnitProfileDicts.TryGetValue(gearProfile.m_UnitIndex, out unitProfile))
                    {
                        GameObject child = NGUITools.AddChild(gameObject, unitProfile.m_OnBoardPrefab);
                        m_Childs.Add(child);

                        UISpriteAnimation _ani = child.GetComponent<UISpriteAnimation>();
                        if (_ani != null)
                        {
                            _ani.Play();
                        }
                    }
                else
                    break;

            }
        }

        // Every child is repositioned with the layout for the new total. Adding a fourth soldier
        // moves the first three from the 3-slot layout to the 4-slot one. The table only has keys
        // 1 to 6, so more than six children would fail the lookup.
        for (int i = 0; i < m_Childs.Count; i++)
        {
            m_Childs[i].transform.localPosition = m_OnBlockPosition[m_Childs.Count][i];
        }
    }
}
