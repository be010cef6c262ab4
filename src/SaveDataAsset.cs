/*
 * Holds the player's persistent progress: hero and gear records with per-upgrade levels, resource
 * totals, stage clears, best run distance, a starter-pack flag and the last battle result. Init
 * loads each part from its own ES2 tag of one save file, then AdjustSaveFileToProfile fills in
 * whatever the profile data defines but the save lacks. Buying and upgrading go through the
 * records and SpendResource, which report to analytics and notify Manager.Battle when it exists.
 * Save writes every part back, with hero and gear records stored as JSON strings inside ES2
 * dictionaries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

[System.Serializable]
public class BattleResult: SaveRecord {
	public float m_ProgressMeter;
	public int m_MaxAliveCount;
	public int m_SpawnCount;
	public float m_ElapsedTime;
	public bool m_Doubled;

	/// <summary>
	/// Gains start at 0.25 and are floored when read. A result that never raises them pays nothing
	/// even when doubled: 0.25 doubled is 0.5, which floors to 0.
	/// </summary>
	public float m_IronGain = 0.25f;
	public float m_WheatGain = 0.25f;
	public List<int> m_ClearedBoss = new List<int>();

	/// <summary>
	/// Doubling is applied before flooring. A gain of 2.7 gives 5 when doubled (FloorToInt(5.4))
	/// and 2 when not, so a doubled payout can exceed twice the plain payout by one.
	/// </summary>
	public int ResultIron {
		get { 
			if (m_Doubled) {
				return Mathf.FloorToInt(m_IronGain * 2);
			} else {
				return Mathf.FloorToInt(m_IronGain);
			}
		}
	}

	public int ResultWheat {
		get {
			if (m_Doubled) {
				return Mathf.FloorToInt(m_WheatGain * 2);
			} else {
				return Mathf.FloorToInt(m_WheatGain);
			}
		}
	}

	public float ShowMeter {
		get {
			return m_ProgressMeter;
		}
	}
}


[System.Serializable]
public class GearSaveRecord : SaveRecord {
	public bool m_Purchased = false;
	public int m_BattleCount = 0;
	/// <summary>
	/// Maps an UpgradeType cast to int onto its level; a missing key means level 0.
	/// </summary>
	public Dictionary<int, int> m_UpgradeStates = new Dictionary<int, int>();

	public void PurchaseGear() {
		m_Purchased = true;
	}

	/// <summary>
	/// Reading a level also stores a 0 entry for a missing type. Lookups therefore grow the
	/// dictionary, and SaveDataAsset.Save writes those entries out.
	/// </summary>
	public int GetUpgradeLv(UpgradeType type){
		int key = (int)type;
		if (!m_UpgradeStates.ContainsKey(key)) {
			m_UpgradeStates.Add (key, 0);
		}
		return m_UpgradeStates[key];
	}

	/// <summary>
	/// Gear upgrades are paid in Iron. The cost comes from the current level, so the first upgrade
	/// costs UpgradeCostFormula(0). The cost is set even when the answer is false.
	/// </summary>
	public bool CanUpgrade(UpgradeType type, out int cost) {
		int grade = GetUpgradeLv(type);
		cost = GameFormula.UpgradeCostFormula(grade);
		if (DataManagerEssential.Saves.Iron >= cost) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Spends the cost, raises the level by exactly one and lets an active battle refresh its
	/// resource display. When Iron is short it returns false and changes nothing.
	/// </summary>
	public bool DoUpgrade(UpgradeType type) {
		int cost;
		if (CanUpgrade(type, out cost)) {
			if (!m_UpgradeStates.ContainsKey((int)type)) {
				m_UpgradeStates.Add ((int)type, 0);
			}
			DataManagerEssential.Saves.SpendResource(ResourceCode.Iron, cost);
			m_UpgradeStates[(int)type] ++;
			if (Manager.Battle != null) {
				Manager.Battle.ResourceValueChanged();
			}
			return true;
		}
		return false;
	}

	public int GetGrade(int key) {
		if (!m_UpgradeStates.ContainsKey(key)) {
			m_UpgradeStates.Add(key, 0);
		}
		return m_UpgradeStates[key];
	}
}

[System.Serializable]
public class HeroSaveRecord : SaveRecord {
	public bool m_Recruited = false;
	public int m_BattleCount = 0;
	public Dictionary<int, int> m_UpgradeStates = new Dictionary<int, int>();

	public void ApplyRecruit() {
		m_Recruited = true;
	}

	public int GetUpgradeLv(UpgradeType type){
		int key = (int)type;
		if (!m_UpgradeStates.ContainsKey(key)) {
			m_UpgradeStates.Add (key, 0);
		}
		return m_UpgradeStates[key];
	}

	/// <summary>
	/// Heroes follow the same pattern as gear, but their upgrades are paid in Glory rather than
	/// Iron.
	/// </summary>
	public bool CanUpgrade(UpgradeType type, out int cost) {
		int grade = GetUpgradeLv(type);
		cost = GameFormula.UpgradeCostFormula(grade);
		if (DataManagerEssential.Saves.Glory >= cost) {
			return true;
		}
		return false;
	}

	public bool DoUpgrade(UpgradeType type) {
		int key = (int)type;
		int cost;
		if (CanUpgrade(type, out cost)) {
			if (!m_UpgradeStates.ContainsKey((int)type)) {
				m_UpgradeStates.Add (key, 0);
			}
			DataManagerEssential.Saves.SpendResource(ResourceCode.Glory, cost);
			m_UpgradeStates[key] ++;
			if (Manager.Battle != null) {
				Manager.Battle.ResourceValueChanged();
			}
			return true;
		}
		return false;
	}

	public int GetGrade(int key) {
		if (!m_UpgradeStates.ContainsKey(key)) {
			m_UpgradeStates.Add(key, 0);
		}
		return m_UpgradeStates[key];
	}
}

public class SaveDataAsset : ISaveDataAsset
{
	/// <summary>
	/// Each part is stored under this file name plus a tag suffix. In Init, ES2.Exists on the bare
	/// name decides whether any loading is attempted.
	/// </summary>
	const string SAVEFILENAME = "inventory.save"; 
	const string HERO_TAG = "?tag=Heroes"; 
	const string GEAR_TAG = "?tag=Gears"; 
	const string RESULT_TAG = "?tag=Result"; 
	const string STARTERPACK_TAG = "?tag=Starter";
	const string RESOURCES_TAG = "?tag=Resources";
	const string STAGES_TAG = "?tag=Stages";
	const string DISTANCE_TAG = "?tag=Distance";

	public BattleResult m_BattleResult;
	public Dictionary<int, HeroSaveRecord> m_Heroes;
	public Dictionary<int, GearSaveRecord> m_Gears;
	/// <summary>
	/// Best run distance. Besides loading, only the RecordDistance setter raises it.
	/// </summary>
	public int m_RecordDistance = 0;

	/// <summary>
	/// 0 means the starter pack has not been granted; any other value means it has.
	/// </summary>
	public int m_StarterPackApplied = 0;
	private bool m_HasUnprocessedResult = false;
	public bool HasUnprocessedResult { get { return m_HasUnprocessedResult; } }
	public int RecordDistance {
		get { return m_RecordDistance; }
		// Values that do not exceed the current record are ignored, so the field only grows. A new
		// record is submitted to the run leaderboard only while the game service is connected.
		set { 
			if (m_RecordDistance < value) {
				m_RecordDistance = value;
				if (UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED) {
					UM_GameServiceManager.Instance.SubmitScore(GameConstants.RUN_LEADERBOARD, m_RecordDistance);
				}
			}
		}
	}

	// int1 == ResourceCode
	public Dictionary<int, int> m_ResourcesStorage = new Dictionary<int, int>();
	// bool1 == StageCleared
	public Dictionary<int, bool> m_StagesClears = new Dictionary<int, bool>();
	/// <summary>
	/// Derived map state per stage index. RefreshStageStatus rebuilds it from the stage clears, and
	/// Save does not write it.
	/// </summary>
	public Dictionary<int, int> m_StageStatus = new Dictionary<int, int>();
	//0 = 미개척지, 1 = 탐험가능한 Node, 2 == 최종스테이지클리어 Node



	public void Init() {
		// Every tagged part is read before AdjustSaveFileToProfile runs, so defaults are filled
		// around the loaded data instead of overwriting it. Heroes and gears merge into any
		// existing dictionaries and keep entries already present; the other parts are replaced
		// outright.
		UM_InAppPurchaseManager.Instance.Init();
		if (ES2.Exists(SAVEFILENAME)) {
			try {
				if (ES2.Exists(SAVEFILENAME + HERO_TAG)) {
					if (m_Heroes == null) {
						m_Heroes = new Dictionary<int, HeroSaveRecord>();
					}
					// Each record is a JSON string keyed by index, matching how Save writes them.
					Dictionary<int, string> heroesDict =  ES2.LoadDictionary<int, string>(SAVEFILENAME + HERO_TAG);
					foreach (KeyValuePair<int, string> keyPair in heroesDict) {
						if (!m_Heroes.ContainsKey(keyPair.Key)) {
							m_Heroes.Add(keyPair.Key, Newtonsoft.Json.JsonConvert.DeserializeObject<HeroSaveRecord>(keyPair.Value));
						}
					}
				}
				if (ES2.Exists(SAVEFILENAME + GEAR_TAG)) {
					if (m_Gears == null) {
						m_Gears = new Dictionary<int, GearSaveRecord>();
					}
					Dictionary<int, string> gearDict =  ES2.LoadDictionary<int, string>(SAVEFILENAME + GEAR_TAG);
					foreach (KeyValuePair<int, string> keyPair in gearDict) {
						if (!m_Gears.ContainsKey(keyPair.Key)) {
							m_Gears.Add(keyPair.Key, Newtonsoft.Json.JsonConvert.DeserializeObject<GearSaveRecord>(keyPair.Value));
						}
					}
				}
				if (ES2.Exists(SAVEFILENAME + RESULT_TAG)) {
					string result = ES2.Load<string>(SAVEFILENAME + RESULT_TAG);
					// Save writes an empty string when there is no result, so this check turns it
					// back into a null m_BattleResult.
					if (!string.IsNullOrEmpty(result)) {
						m_BattleResult = Newtonsoft.Json.JsonConvert.DeserializeObject<BattleResult>(result);
					}
				}
				if (ES2.Exists(SAVEFILENAME + STARTERPACK_TAG)) {
					m_StarterPackApplied = ES2.Load<int>(SAVEFILENAME + STARTERPACK_TAG);
				} else {
					m_StarterPackApplied = 0;
				}
				if (ES2.Exists(SAVEFILENAME + RESOURCES_TAG)) {
					m_ResourcesStorage = ES2.LoadDictionary<int, int>(SAVEFILENAME + RESOURCES_TAG);
				} else {
					m_ResourcesStorage = new Dictionary<int, int>();
				}
				if (ES2.Exists(SAVEFILENAME + STAGES_TAG)) {
					m_StagesClears = ES2.LoadDictionary<int, bool>(SAVEFILENAME + STAGES_TAG);
				} else {
					m_StagesClears = new Dictionary<int, bool>();
				}
				if (ES2.Exists(SAVEFILENAME + DISTANCE_TAG)) {
					m_RecordDistance = ES2.Load<int>(SAVEFILENAME + DISTANCE_TAG);
				} else {
					m_RecordDistance = 0;
				}
			} catch (ES2InvalidDataException e) {
				// 데이터가 null인 상태에서 새로운 데이터를 집어넣을려고 할때 발생
				Debug.Log(e.ToString());
				// On invalid data the base file is deleted and defaults are filled in. Parts read
				// before the exception keep their loaded values.
				ES2.Delete(SAVEFILENAME);
				AdjustSaveFileToProfile();
			} 
		}

		// This runs on every path, including a missing save file. A first launch therefore gets
		// zero resources, records for every profile and free items unlocked.
		AdjustSaveFileToProfile();
		// A result that survives loading counts as unprocessed until ClearResult resets the flag.
		m_HasUnprocessedResult = m_BattleResult != null;
	}

	public void CheckStarterPack() {
		if (UM_InAppPurchaseManager.Instance == null) {
			return;
		}
		// m_StarterPackApplied guards against a second grant. Random.Range with int bounds returns
		// 1 to 99, which is never zero, so the grant happens once per save.
		if (UM_InAppPurchaseManager.Instance.IsProductPurchased("StarterPack") && m_StarterPackApplied == 0) {
			AddResource(ResourceCode.Glory, 1000);
			AddResource(ResourceCode.Iron, 2500);
			m_StarterPackApplied = UnityEngine.Random.Range(1, 100);
		}
	}

	public void ProcessResult() {
		if (m_BattleResult != null) {
			int battleIndex = m_BattleResult.m_Index;
			int iron = m_BattleResult.ResultIron;
			int wheat = m_BattleResult.ResultWheat;
			bool doubled = false;
			bool adRemoved = false;
			doubled = m_BattleResult.m_Doubled;
			adRemoved = ManagerEssential.IsAdRemoved;
			AddResource(ResourceCode.Iron, iron);
			AddResource(ResourceCode.Glory, wheat);
			// m_ElapsedTime is a float, so the division is floating point. For example, 30 spawns
			// over 60 seconds gives 0.5 per second, which is sent below as 30 per minute. A zero
			// time yields -1, which becomes -60 in the per-minute event.
			float spawnFreq = m_BattleResult.m_ElapsedTime == 0 ? -1 : (
				m_BattleResult.m_SpawnCount / m_BattleResult.m_ElapsedTime);
			Debug.Log(string.Format("SpawnPerSec = {0:#0.00}", spawnFreq));
			Analytics.CustomEvent("Battle_Result", new Dictionary<string, object> {
				{"BattleSeq", battleIndex},
				{"HeroIndex", Manager.Battle.SelectedHero},
				{"ProgressMeter", m_BattleResult.ShowMeter},
				{"MaxArmyCount", m_BattleResult.m_MaxAliveCount},
				{"Iron", iron},
				{"Glory", wheat},
				{"Doubled", doubled},
				{"AdRemoved", adRemoved},
				{"SpawnPerSec", spawnFreq}
			});
			GoogleAnalytics.Client.SendEventHit(GameConstants.GA_CATEGORY_GAME, "BattleResult", "SpawnPerMin", (int)(spawnFreq * 60), false);
			// Goes through the setter, so the distance is kept only if it beats the record.
			RecordDistance = (int)m_BattleResult.ShowMeter;
		}
	}

	public void ClearResult() {
		// The result is replaced with an empty one rather than null; only the flag is reset.
		m_BattleResult = new BattleResult();
		m_HasUnprocessedResult = false;
	}

	public void CreateNewBattleResult(int index) {
		m_BattleResult = new BattleResult();
		m_BattleResult.m_Index = index;
	}

	/// <summary>
	/// Reconciles the save with the profile data without removing anything. Missing resource codes
	/// start at 0, and every map point, hero and gear gets an entry.
	/// </summary>
	public void AdjustSaveFileToProfile() {
		if (m_Heroes == null) {
			m_Heroes = new Dictionary<int, HeroSaveRecord>();
		}
		if (m_Gears == null) {
			m_Gears = new Dictionary<int, GearSaveRecord>();
		}
		if (m_ResourcesStorage == null) {
			m_ResourcesStorage = new Dictionary<int, int>();
		}
		if (m_StagesClears == null) {
			m_StagesClears = new Dictionary<int, bool>();
		}
		foreach (ResourceCode code in System.Enum.GetValues(typeof(ResourceCode))) {
			if (!m_ResourcesStorage.ContainsKey((int)code)) {
				m_ResourcesStorage.Add((int)code, 0);
			}
		}
		foreach (MapPointProfile mapPointProfile in DataManagerEssential.Profiles.m_MapProfileDicts.Values) {
			if (!m_StagesClears.ContainsKey(mapPointProfile.m_Index)) {
				m_StagesClears.Add(mapPointProfile.m_Index, false);
			}
			// Stages with no run distance count as cleared. This is reapplied on every call, so
			// such a stage cannot remain uncleared.
			if (mapPointProfile.m_RunMeter == 0) {
				m_StagesClears[mapPointProfile.m_Index] = true;
			}
		}
		foreach (HeroProfile heroProfile in DataManagerEssential.Profiles.m_HeroProfileDicts.Values) {
			if (!m_Heroes.ContainsKey(heroProfile.m_Index)) {
				m_Heroes.Add(heroProfile.m_Index, new HeroSaveRecord());
			}
			// Free heroes, and free gear below, are unlocked automatically on every adjustment.
			if (heroProfile.m_IronCost == 0) {
				HeroSaveRecord save = m_Heroes[heroProfile.m_Index];
				save.ApplyRecruit();
			}
		}
		foreach (GearProfile gearProfile in DataManagerEssential.Profiles.m_GearProfileDicts.Values) {
			if (!m_Gears.ContainsKey(gearProfile.m_Index)) {
				m_Gears.Add(gearProfile.m_Index, new GearSaveRecord());
			}
			if (gearProfile.m_IronCost == 0) {
				m_Gears[gearProfile.m_Index].PurchaseGear();
			}
		}
		CheckStarterPack();
	}

	public void Save(){
		// Adjusting first guarantees that the dictionaries exist and cover the current profile
		// data before they are written.
		AdjustSaveFileToProfile();
		Dictionary<int, string> heroesDict =  new Dictionary<int, string>();
		foreach (KeyValuePair<int, HeroSaveRecord> pair in m_Heroes) {
			heroesDict.Add(pair.Key, Newtonsoft.Json.JsonConvert.SerializeObject(pair.Value));
		}
		ES2.Save(heroesDict, SAVEFILENAME + HERO_TAG);
		Dictionary<int, string> gearsDict =  new Dictionary<int, string>();
		foreach (KeyValuePair<int, GearSaveRecord> pair in m_Gears) {
			gearsDict.Add(pair.Key, Newtonsoft.Json.JsonConvert.SerializeObject(pair.Value));
		}
		ES2.Save(gearsDict, SAVEFILENAME + GEAR_TAG);
		ES2.Save(m_StarterPackApplied, SAVEFILENAME + STARTERPACK_TAG);
		ES2.Save(m_ResourcesStorage, SAVEFILENAME + RESOURCES_TAG);
		ES2.Save(m_StagesClears, SAVEFILENAME + STAGES_TAG);
		ES2.Save(m_RecordDistance, SAVEFILENAME + DISTANCE_TAG);
		// A null result is saved as an empty string, which Init reads back as no result.
		string s = string.Empty;
		if (m_BattleResult != null) {
			s = Newtonsoft.Json.JsonConvert.SerializeObject(m_BattleResult);
		}
		ES2.Save(s, SAVEFILENAME + RESULT_TAG);

		int playCount = PlayerPrefs.GetInt("StoryModePlayCount", 0);
		Analytics.CustomEvent("Game_Save", new Dictionary<string, object> {
			{"Iron", Iron},
			{"Wheat", Glory},
			{"BattleCount", playCount}
		});
	}

	/// <summary>
	/// Both getters index the storage directly. AdjustSaveFileToProfile ensures a key exists for
	/// every ResourceCode.
	/// </summary>
	public int Iron { get { return m_ResourcesStorage[(int)ResourceCode.Iron]; } }
	public int Glory { get { return m_ResourcesStorage[(int)ResourceCode.Glory]; } }

	public bool HasHero(int index) {
		HeroSaveRecord ret;
		if (m_Heroes.TryGetValue(index, out ret)) {
			return ret.m_Recruited;
		}
		return false;
	}

	public bool HasGear(int index) {
		GearSaveRecord ret;
		if (m_Gears.TryGetValue(index, out ret)) {
			return ret.m_Purchased;
		}
		return false;
	}

	public bool CanBuyHero(int index) {
		HeroProfile profile;
		if (DataManagerEssential.Profiles.m_HeroProfileDicts.TryGetValue(index, out profile)) {
			// Compares Glory with the profile's m_IronCost; BuyHero then spends that same amount
			// of Glory.
			return Glory >= profile.m_IronCost;
		}
		return false;
	}

	public bool CanBuyGear(int index) {
		GearProfile profile;
		if (DataManagerEssential.Profiles.m_GearProfileDicts.TryGetValue(index, out profile)) {
			return Iron >= profile.m_IronCost;
		}
		return false;
	}

	/// <summary>
	/// Status only moves up: a cleared stage becomes 2, and each of its next points becomes 1 if it
	/// was 0. If stage 1 is cleared with next points 2 and 3, the map becomes 1:2, 2:1, 3:1. If 2
	/// or 3 is also cleared, its own pass sets it to 2, and a 2 is never lowered back to 1.
	/// </summary>
	public void RefreshStageStatus() {
		foreach (MapPointProfile profile in DataManagerEssential.Profiles.m_MapProfileDicts.Values) {
			if (!m_StageStatus.ContainsKey(profile.m_Index)) {
				m_StageStatus.Add(profile.m_Index, 0);
			}
			if (IsStageCleared(profile.m_Index)) {
				m_StageStatus[profile.m_Index] = 2;
				for (int i = 0; i < profile.m_NextPoints.Count; i++) {
					if (!m_StageStatus.ContainsKey(profile.m_NextPoints[i])) {
						m_StageStatus.Add(profile.m_NextPoints[i], 1);
					} else if (m_StageStatus[profile.m_NextPoints[i]] == 0) {
						m_StageStatus[profile.m_NextPoints[i]] = 1;
					}
				}
			}
		}
	}

	//0 = undiscovered, 1 = can select, 2 == final stage cleared
	public int StageStatus(int index) {
		// Unknown indices read as 0. Values exist only after RefreshStageStatus has run.
		int result = 0;
		if (m_StageStatus.TryGetValue(index, out result)) {
			return result;
		}
		return 0;
	}

	public bool IsStageCleared(int index) {
		bool stageCleared = false;
		if (m_StagesClears.TryGetValue(index, out stageCleared)) {
			return stageCleared;
		}
		return false;
	}

	/// <summary>
	/// Needs a current m_BattleResult, because the cleared stage is appended to its boss list;
	/// CreateNewBattleResult provides one. The wheat reward goes to Manager.Battle.Glory rather
	/// than to the stored resources. The achievement unlocks only when the profile names one.
	/// </summary>
	public void StageClear(int index) {
		if (m_StagesClears.ContainsKey(index)) {
			m_StagesClears[index] = true;
		} else {
			m_StagesClears.Add(index, true);
		}
		m_BattleResult.m_ClearedBoss.Add(index);
		MapPointProfile profile;
		if (DataManagerEssential.Profiles.m_MapProfileDicts.TryGetValue(index, out profile)) {
			if (!string.IsNullOrEmpty(profile.m_ArchievementIndex)) {
				UM_GameServiceManager.Instance.UnlockAchievement(profile.m_ArchievementIndex);
			}
			Manager.Battle.Glory += profile.m_RewardWheat;
		}
	}

	public bool CanUpgradeHero(int heroIndex, UpgradeType type) {
		if (m_Heroes.ContainsKey(heroIndex)) {
			HeroSaveRecord record = m_Heroes[heroIndex];
			int cost;
			return record.CanUpgrade(type, out cost);
		}
		return false;
	}

	public bool DoUpgradeHero(int heroIndex, UpgradeType type) {
		if (m_Heroes.ContainsKey(heroIndex)) {
			HeroSaveRecord record = m_Heroes[heroIndex];
			bool result = record.DoUpgrade(type);
			if (result) {
				// The value reported to analytics is the level after the upgrade.
				HeroProfile profile = DataManagerEssential.Profiles.Hero(heroIndex);
				GoogleAnalytics.Client.SendEventHit(GameConstants.GA_CATEGORY_UPGRADE, profile.m_Name, type.ToString(), record.GetUpgradeLv(type), false);
			}
			return result;
		}
		return false;
	}

	public bool CanUpgradeGear(int gearIndex, UpgradeType type) {
		if (m_Gears.ContainsKey(gearIndex)) {
			GearSaveRecord record = m_Gears[gearIndex];
			int cost;
			return record.CanUpgrade(type, out cost);
		}
		return false;
	}

	public bool DoUpgradeGear(int gearIndex, UpgradeType type) {
		if (m_Gears.ContainsKey(gearIndex)) {
			GearSaveRecord record = m_Gears[gearIndex];
			bool result = record.DoUpgrade(type);
			if (result) {
				GearProfile profile = DataManagerEssential.Profiles.Gear(gearIndex);
				GoogleAnalytics.Client.SendEventHit(GameConstants.GA_CATEGORY_UPGRADE, profile.m_Name, type.ToString(), record.GetUpgradeLv(type), false);
			}
			return result;
		}
		return false;
	}

	public Dictionary<int, int> GetGearUpgradeState(int gearIndex) {
		if (m_Gears.ContainsKey(gearIndex)) {
			return m_Gears[gearIndex].m_UpgradeStates;
		}
		return new Dictionary<int, int>();
	}

	public Dictionary<int, int> GetHeroUpgradeState(int heroIndex) {
		if (m_Heroes.ContainsKey(heroIndex)) {
			return m_Heroes[heroIndex].m_UpgradeStates;
		}
		return new Dictionary<int, int>();
	}

	public bool BuyHero(int index) {
		// A record is created even when the purchase then fails, so the save keeps an unrecruited
		// entry for the index.
		if (!m_Heroes.ContainsKey(index)) {
			HeroSaveRecord save = new HeroSaveRecord {
				m_Index = index,
				m_BattleCount = 0,
				m_Recruited = false,
				m_UpgradeStates = new Dictionary<int, int>()
			};
			m_Heroes.Add(index, save);
		}
		HeroProfile profile;
		if (CanBuyHero(index) && DataManagerEssential.Profiles.m_HeroProfileDicts.TryGetValue(index, out profile)) {
			// Glory is spent only after CanBuyHero has confirmed the balance, and before the
			// record is marked recruited.
			SpendResource(ResourceCode.Glory, profile.m_IronCost);
			m_Heroes[index].ApplyRecruit();
			GoogleAnalytics.Client.SendEventHit(GameConstants.GA_CATEGORY_UPGRADE, profile.m_Name, "Unlock", -1, false);
			if (UM_GameServiceManager.HasInstance && !string.IsNullOrEmpty(profile.m_ArchivementName)) {
				UM_GameServiceManager.Instance.UnlockAchievement(profile.m_ArchivementName);
			}
			if (Manager.Battle != null) {
				Manager.Battle.ResourceValueChanged();
			}
			return true;
		}
		return false;
	}

	public bool BuyGear(int index) {
		if (!m_Gears.ContainsKey(index)) {
			GearSaveRecord save = new GearSaveRecord {
				m_Index = index,
				m_BattleCount = 0,
				m_Purchased = false,
				m_UpgradeStates = new Dictionary<int, int>()
			};
			m_Gears.Add(index, save);
		}
		GearProfile profile;
		if (CanBuyGear(index) && DataManagerEssential.Profiles.m_GearProfileDicts.TryGetValue(index, out profile)) {
			SpendResource(ResourceCode.Iron, profile.m_IronCost);
			m_Gears[index].PurchaseGear();
			GoogleAnalytics.Client.SendEventHit(GameConstants.GA_CATEGORY_UPGRADE, profile.m_Name, "Unlock", -1, false);
			if (UM_GameServiceManager.HasInstance && !string.IsNullOrEmpty(profile.m_ArchivementName)) {
				UM_GameServiceManager.Instance.UnlockAchievement(profile.m_ArchivementName);
			}
			if (Manager.Battle != null) {
				Manager.Battle.ResourceValueChanged();
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Fractional amounts are floored, not rounded: 2.9 adds 2, and -2.5 adds -3.
	/// </summary>
	public void AddResource(ResourceCode code, float amount) {
		AddResource(code, Mathf.FloorToInt(amount));
	}

	public void AddResource(ResourceCode code, int amount) {
		if (!m_ResourcesStorage.ContainsKey((int)code)) {
			m_ResourcesStorage.Add((int)code, 0);
		}
		m_ResourcesStorage[(int)code] += amount;
		GoogleAnalytics.Client.SendEventHit(GameConstants.GA_CATEGORY_RESOURCE, "AddResource", code.ToString(), amount, false);
		if (Manager.Battle != null) {
			Manager.Battle.ResourceValueChanged();
		}
	}

	public void SpendResource(ResourceCode code, float amount) {
		SpendResource(code, Mathf.FloorToInt(amount));
	}

	public void SpendResource(ResourceCode code, int amount) {
		if (!m_ResourcesStorage.ContainsKey((int)code)) {
			m_ResourcesStorage.Add((int)code, 0);
		}
		// There is no balance check here. BuyHero, BuyGear and the record DoUpgrade methods check
		// affordability before they call this.
		m_ResourcesStorage[(int)code] -= amount;
		GoogleAnalytics.Client.SendEventHit(GameConstants.GA_CATEGORY_RESOURCE, "SpendResource", code.ToString(), amount, false);
		if (Manager.Battle != null) {
			Manager.Battle.ResourceValueChanged();
		}
	}

	/// <summary>
	/// Returns only the purchased gear indices, in the order the dictionary enumerates its keys.
	/// </summary>
	public List<int> GetGearIndices() {
		List<int> ret = new List<int>();
		foreach (int index in m_Gears.Keys) {
			if (HasGear(index)) {
				ret.Add(index);
			}
		}
		return ret;
	}


}
