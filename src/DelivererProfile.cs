/*
 * Profile data for a projectile: sprite, travel speed and arc height.
 */
using System;
using UnityEngine;


[Serializable]
public class DelivererProfile : Profile
{
    public Sprite   m_DelivererSprite;
    public float    m_MoveSpeed     = 5;
    public float    m_FlyHeight     = 2;
}
