/*
 * Upgradable buff of one type whose grade maps to a multiplier. The multiplier table and the icon
 * names are cached in static dictionaries shared by all instances.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalBuff
{
    public GlobalBuffType   m_Type;
    private int             m_Grade;

    /// <summary>
    /// Maps grade to multiplier and is filled lazily; one table serves every buff type because the
    /// formula depends only on the grade.
    /// </summary>
    private static Dictionary<int, float>   m_Values    = new Dictionary<int, float>();
    private static Dictionary<GlobalBuffType, string>   m_Sprites   = new Dictionary<GlobalBuffType, string>();

    public GlobalBuff( GlobalBuffType type )
    {
        m_Type  = type;
        m_Grade = 0;
    }


    /// <summary>
    /// Each type's icon name is resolved once and cached; types outside the four listed cache
    /// string.Empty.
    /// </summary>
    public string GetSpriteName()
    {
        if( m_Sprites.ContainsKey( m_Type ) == false )
        {
            string  spriteName  = string.Empty;

            switch( m_Type )
            {
            case GlobalBuffType.Melee:          spriteName  =   "Icon_Sword_128"; break;
            case GlobalBuffType.Projectile:     spriteName  =   "Icon_Arrows_128"; break;
            case GlobalBuffType.Defence:        spriteName  =   "Icon_Shield_128"; break;
            case GlobalBuffType.HitPoint:       spriteName  =   "Icon_Leafs_128"; break;
            }

            m_Sprites.Add( m_Type, spriteName );
        }

        return m_Sprites[ m_Type ];
    }


    public void AddGrade()
    {
        m_Grade ++;
    }

    /// <summary>
    /// Grade g gives 1 + 0.1 × (1 + 2 + … + g): grade 0 is 1.0, grade 1 is 1.1, grade 2 is 1.3 and
    /// grade 3 is 1.6. Looking up a missing grade also fills every missing lower grade.
    /// </summary>
    public float GetMultiplier()
    {
        if( m_Values.ContainsKey( 0 ) == false )
        {
            m_Values.Add( 0, 1 );
        }

        if( m_Values.ContainsKey( m_Grade ) == false )
        {
            float increment   = 0;

            for( int i = 1; i <= m_Grade; ++i )
            {
                increment   += i;

                if( m_Values.ContainsKey( i ) == false )
                {
                    m_Values.Add( i, ( 1 + increment * 0.1f ) );
                }
            }
        }

        return m_Values[ m_Grade ];
    }
    /// <summary>
    /// Gain over the previous grade, for example 1.3 − 1.1 = 0.2 at grade 2; GetMultiplier runs
    /// first so that the lower entry exists.
    /// </summary>
    public float GetMargin()
    {
        if( m_Grade == 0 )
        {
            return 0;
        }

        float cVal  = GetMultiplier();
        float pVal  = m_Values[ m_Grade - 1 ];

        return( cVal - pVal );
    }
}
