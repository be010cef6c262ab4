/*
 * Profile data with birth, death and idle timings for an effect.
 */
using System;
using UnityEngine;


[Serializable]
public class EffectProfile : Profile
{
    public float   m_BirthTime;
    public float   m_DeathTime;
    public float   m_IdleTime      = 0.5F;
}
