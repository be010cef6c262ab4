/*
 * Profile data holding three shades of a block colour, each defaulting to white.
 */
using System;
using UnityEngine;


[Serializable]
public class BlockColorProfile : Profile
{
    public Color    m_DarkColor     = Color.white;
    public Color    m_MidColor      = Color.white;
    public Color    m_LightColor    = Color.white;
}
