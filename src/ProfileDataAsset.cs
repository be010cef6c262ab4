using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MapPointProfile : Profile {
	///<summary>
	/// 지도표시 스트링
	///</summary>
	public int m_PointNameIndex;
	///<summary>
	/// 도시묘사
	///</summary>
	public int m_PointDescIndex;
	///<summary>
	///To boss
	///</summary>
	public int m_RunMeter = 1000;
	///<summary>
	///Boss part
	///</summary>
	public int m_BossIndex = 1000;
	///<summary>
	///Map position allocation
	///</summary>
	public Vector2 m_OnMapPoint = Vector2.zero;
	///<summary>
	///보스클리어시 쇠보상
	///</summary>
	public int m_RewardIron = 10;
	///<summary>
	///보스클리어시 밀보상
	///</summary>
	public int m_RewardWheat = 10;
	///<summary>
	///보스잡으면 업적 달성?
	///</summary>
	public string m_ArchievementIndex = string.Empty;
	public List<int> m_NextPoints = new List<int>();
	public List<float> m_NextPointsProbability = new List<float>();
}

public class ProfileDataAsset : ProfileDataAssetEssential {
	public List<UnitProfile> m_UnitProfiles;
	public Dictionary<int,UnitProfile> m_UnitProfileDicts;
	public List<WeaponProfile> m_WeaponProfiles;
	public Dictionary<int,WeaponProfile> m_WeaponProfileDicts;
	public List<GearProfile> m_GearProfile;
	public Dictionary<int,GearProfile> m_GearProfileDicts;
	public List<HeroProfile> m_HeroProfiles;
	public Dictionary<int,HeroProfile> m_HeroProfileDicts;
	public List<BlockColorProfile> m_BlockColorProfiles;
	public Dictionary<int,BlockColorProfile> m_BlockColorProfileDicts;
	public List<DelivererProfile> m_DelivererProfiles;
	public Dictionary<int,DelivererProfile> m_DelivererProfileDicts;
	public List<EffectProfile> m_EffectProfiles;
	public Dictionary<int,EffectProfile> m_EffectProfileDicts;
	public List<MapPointProfile> m_MapProfiles;
	public Dictionary<int,MapPointProfile> m_MapProfileDicts;

	public override void Init () {
		base.Init ();
		BuildDicts(m_UnitProfiles, out m_UnitProfileDicts);
		BuildDicts(m_WeaponProfiles, out m_WeaponProfileDicts);
		BuildDicts(m_GearProfile, out m_GearProfileDicts);
		BuildDicts(m_HeroProfiles, out m_HeroProfileDicts);
		BuildDicts(m_BlockColorProfiles, out m_BlockColorProfileDicts);
		BuildDicts(m_DelivererProfiles, out m_DelivererProfileDicts);
		BuildDicts(m_EffectProfiles, out m_EffectProfileDicts);
		BuildDicts(m_MapProfiles, out m_MapProfileDicts);
	}

	public int GetNextMapPoint(int index) {
		MapPointProfile profile;
		if (m_MapProfileDicts.TryGetValue(index, out profile)) {
			if (profile.m_NextPoints.Count == 0) return -1;
			int rand = UnityEngine.Random.Range(0, profile.m_NextPoints.Count);
			return profile.m_NextPoints[rand];
		}
		return -1;
	}

	public HeroProfile Hero(int index) {
		HeroProfile ret;
		if (m_HeroProfileDicts.TryGetValue(index, out ret)) {
			return ret;
		}
		Debug.LogError("No Hero Index: " + index);
		return null;
	}

	public GearProfile Gear(int index) {
		GearProfile ret;
		if (m_GearProfileDicts.TryGetValue(index, out ret)) {
			return ret;
		}
		Debug.LogError("No Gear Index: "  + index);
		return null;
	}

	public UnitProfile Unit(int index) {
		UnitProfile ret;
		if (m_UnitProfileDicts.TryGetValue(index, out ret)) {
			return ret;
		}
		Debug.LogError("No Unit Index: "  + index);
		return null;
	}

	public static ProfileDataAsset Current() {
		if (Application.isPlaying) {
			m_Current = Resources.Load<ProfileDataAsset>(m_RuntimeAssetPath);
			m_Current.Init();
		} else {
			#if UNITY_EDITOR
			m_Current = UnityEditor.AssetDatabase.LoadAssetAtPath(m_EditorAssetPath, typeof(ProfileDataAsset)) as ProfileDataAsset;
			#endif
		}
		return (m_Current as ProfileDataAsset);
	}
}
