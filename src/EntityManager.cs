/*
 * Creates, pools, updates and removes the puzzle and battle entities: blocks, puzzle slots, battle
 * objects, deliverers and effects. Each Create method builds a logic object, takes a GameObject
 * from a queue keyed by visual type and profile index in the inherited m_ObjectPool (instantiating
 * the prefab when the queue is empty), initializes both and adds the object to a tracked list; the
 * Return methods park visuals back in those queues. Update first drops objects in their
 * ReadyToRemove state, then ticks puzzle objects and, during battle, advances m_CurrentTick, ticks
 * battle entities and drains queued spawns. Per-owner search lists cache valid targets and also
 * refresh the hit-point sums behind PowerRatio.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using System.Linq;

public class EntityManager : EntityManagerEssential
{
	[Header("States(Helper)")]
	public List<string> m_FlowStates;
	public List<string> m_BoardStates;
	public List<string> m_BattleStates;
	public List<string> m_HeroStates;
	public List<string> m_MyStates;
	public List<string> m_EnemyStates;

	/// <summary>
	/// Tick at which each owner's search list was last rebuilt; owners 1 and 2 are the ones Update
	/// refreshes.
	/// </summary>
	protected Dictionary<int, int> m_SearchLastTick = new Dictionary<int, int>();
	/// <summary>
	/// Per owner, the battle objects that passed IsValidTarget at the last rebuild.
	/// </summary>
	protected Dictionary<int, List<BattleObject>> m_SearchList = new Dictionary<int, List<BattleObject>>();

	/// <summary>
	/// Blocks share one prefab, so a single queue serves as their pool.
	/// </summary>
	protected Queue<NGUIBlockVisual> m_BlockVisualPool = new Queue<NGUIBlockVisual>();

	protected List<Block> m_Blocks = new List<Block>();
	protected List<PuzzleSlot> m_PuzzleSlots = new List<PuzzleSlot>();
	protected List<DelivererObject> m_Deliverers = new List<DelivererObject>();
	protected List<BattleObject> m_BattleObjects = new List<BattleObject>();
	protected List<EffectObject> m_Effects = new List<EffectObject>();

	/// <summary>
	/// Set when the boss profile spawns; cleared in Update once the boss reaches its ReadyToRemove
	/// state.
	/// </summary>
	protected BattleObject m_BossObject = null;

	protected int m_CurrentTick;
	public int CurrentTick { get { return m_CurrentTick; } }
	/// <summary>
	/// Per owner, the summed hit points of non-hero units at the last search rebuild.
	/// </summary>
	protected Dictionary<int, float> m_SumHitPoint = new Dictionary<int, float>();

	/// <summary>
	/// Lazily registers the BattleVisual entry in the shared pool; the inner key is the unit
	/// profile index.
	/// </summary>
	protected Dictionary<int, Queue<GameObject>> BattleVisualPool
	{
		get
		{
			Type type = typeof(BattleVisual);
			if (!m_ObjectPool.ContainsKey(type))
			{
				m_ObjectPool.Add(type, new Dictionary<int, Queue<GameObject>>());
			}

			return m_ObjectPool[type];
		}
	}
	protected Dictionary<int, Queue<GameObject>> DelivererVisualPool
	{
		get
		{
			Type type = typeof(DelivererVisual);
			if (!m_ObjectPool.ContainsKey(type))
			{
				m_ObjectPool.Add(type, new Dictionary<int, Queue<GameObject>>());
			}

			return m_ObjectPool[type];
		}
	}
	protected Dictionary<int, Queue<GameObject>> EffectVisualPool
	{
		get
		{
			Type type = typeof(EffectVisual);
			if (!m_ObjectPool.ContainsKey(type))
			{
				m_ObjectPool.Add(type, new Dictionary<int, Queue<GameObject>>());
			}

			return m_ObjectPool[type];
		}
	}

	/// <summary>
	/// Adding 1 to each side avoids division by zero and gives 0.5 before any sums exist; e.g. sums
	/// 99 and 299 give 100 / (100 + 300) = 0.25.
	/// </summary>
	public float PowerRatio
	{
		get
		{
			float myScore = 1f;
			float enemyScore = 1f;
			if (m_SumHitPoint.ContainsKey(1))
				myScore = m_SumHitPoint[1] + 1f;
			if (m_SumHitPoint.ContainsKey(2))
				enemyScore = m_SumHitPoint[2] + 1f;
			return myScore / (myScore + enemyScore);
		}
	}

	public bool IsBossAlive
	{
		get
		{
			return (m_BossObject != null);
		}
	}

	public float BossHPRatio
	{
		get
		{
			if (m_BossObject == null)
				return 0f;
			return m_BossObject.m_HitPoint/m_BossObject.m_MaxHitPoint;
		}
	}

	/// <summary>
	/// Picks one of the first three colors, then a Farmer block with probability
	/// FARMER_BLOCK_RATIO, otherwise a Weapon block indexed by a random saved gear.
	/// </summary>
	public Block CreateBlock(int x, int y)
	{
		int colorRange = 3;

		BlockColor color = (BlockColor)(UnityEngine.Random.Range(0, colorRange));
		BlockType type = BlockType.Empty;
		int index = 1;
		float rand = UnityEngine.Random.Range(0f, 1f);
		if (rand < GameConstants.FARMER_BLOCK_RATIO)
		{
			type = BlockType.Farmer;
			index = 1;
		}
		else
		{
			type = BlockType.Weapon;
			index = Manager.Puzzle.GetWeaponIndex();
		}

		return CreateBlock(x, y, color, type, index);
	}

	/// <summary>
	/// When the pool is empty it grows by one visual, parented to the puzzle board and deactivated
	/// until dequeued and activated below; block.Init runs last, after position, visual, color,
	/// type and index are set.
	/// </summary>
	public Block CreateBlock(int x, int y, BlockColor color, BlockType type, int index = 1)
	{
		Block block = new Block();

		if (m_BlockVisualPool.Count == 0)
		{
			GameObject go = NGUITools.AddChild(Manager.Puzzle.m_PuzzleBoard.gameObject, Manager.Puzzle.m_BlockVisualPrefab);
			NGUIBlockVisual bv = go.GetComponent<NGUIBlockVisual>();
			m_BlockVisualPool.Enqueue(bv);
			bv.gameObject.SetActive(false);
		}

		block.Position = new Vector2(x, y);
		block.m_Visual = m_BlockVisualPool.Dequeue();
		block.m_Visual.Init(block, Manager.Puzzle.m_PuzzleBoard);
		block.m_Visual.gameObject.SetActive(true);
		block.Color = color;
		block.Type = type;
		block.Index = index;
		block.Init();

		m_Blocks.Add(block);

		return block;
	}

	public PuzzleSlot CreatePuzzleSlot(int x, int y)
	{
		PuzzleSlot slot = new PuzzleSlot();

		slot.m_ReservedBlock = null;
		slot.x = x;
		slot.y = y;
		slot.Init();

		m_PuzzleSlots.Add(slot);

		return slot;
	}

	public BattleObject CreateHeroObject(int heroIndex, BattleOwner owner, float x, float y)
	{
		return CreateHeroObject(heroIndex, owner, new Vector2(x, y));
	}

	/// <summary>
	/// A hero without a save record gets upgrade levels of 0; an unknown hero index logs and
	/// returns null.
	/// </summary>
	public BattleObject CreateHeroObject(int heroIndex, BattleOwner owner, Vector2 pos)
	{
		HeroProfile heroProfile;
		if (DataManagerEssential.Profiles.m_HeroProfileDicts.TryGetValue(heroIndex, out heroProfile))
		{
			HeroSaveRecord heroRecord;
			int hpLv = 0, strLv = 0, conLv = 0;
			if (DataManagerEssential.Saves.m_Heroes.TryGetValue(heroIndex, out heroRecord))
			{
				hpLv = heroRecord.GetUpgradeLv(UpgradeType.HeroHitPoint);
				strLv = heroRecord.GetUpgradeLv(UpgradeType.HeroStrength);
				conLv = heroRecord.GetUpgradeLv(UpgradeType.HeroConstitution);
			}

			return CreateBattleObject(heroProfile.m_UnitIndex, owner, pos, hpLv, strLv, conLv);
		}

		UnityEngine.Debug.Log(string.Format("There is No HeroId {0}.", heroIndex));
		return null;
	}

	public BattleObject CreateBattleObject(int profId, BattleOwner owner, float x=0f, float y=0f, int hpLv=0, int strLv=0, int conLv=0)
	{
		return CreateBattleObject(profId, (int)owner, new Vector2(x, y), hpLv, strLv, conLv);
	}

	public BattleObject CreateBattleObject(int profId, BattleOwner owner, Vector2 pos, int hpLv=0, int strLv=0, int conLv=0)
	{
		return CreateBattleObject(profId, (int)owner, pos, hpLv, strLv, conLv);
	}

	/// <summary>
	/// Owner is an int here so queued spawns and both public overloads share this path.
	/// </summary>
	BattleObject CreateBattleObject(int profId, int owner, Vector2 pos, int hpLv = 0, int strLv = 0, int conLv = 0)
	{
		UnitProfile unitProfile;
		if (DataManagerEssential.Profiles.m_UnitProfileDicts.TryGetValue(profId, out unitProfile))
		{
			BattleObject battleObject = new BattleObject();

			if (!BattleVisualPool.ContainsKey(unitProfile.m_Index))
			{
				BattleVisualPool.Add(unitProfile.m_Index, new Queue<GameObject>());
			}
			if (BattleVisualPool[unitProfile.m_Index].Count == 0)
			{
				BattleVisualPool[unitProfile.m_Index].Enqueue(GameObject.Instantiate(unitProfile.m_Prefab));
			}

			GameObject go = BattleVisualPool[unitProfile.m_Index].Dequeue();
			BattleVisual battleVisual = go.GetComponent<BattleVisual>();
			if (battleVisual == null)
			{
				battleVisual = go.AddComponent<BattleVisual>();
			}
			battleObject.Visual = battleVisual;

			SpriteRenderer renderer = battleVisual.GetComponent<SpriteRenderer>();
			// Random variation splits into four equal bands: blue-, red- or green-leaning tints or
			// white; e.g. rand 0.3 with constant 0.8 gives (1, 0.8, 0.8).
			if (unitProfile.m_ColorRandomVariation == true)
			{
				if (renderer != null)
				{
					float constant = UnityEngine.Random.Range(0.75f, 0.9f);
					float rand = UnityEngine.Random.Range(0f, 1f);
					if (rand < 0.25f)
					{
						renderer.color = new Color(constant, constant, 1f);
					}
					else if (rand < 0.5f)
					{
						renderer.color = new Color(1f, constant, constant);
					}
					else if (rand < 0.75f)
					{
						renderer.color = new Color(constant, 1f, constant);
					}
					else
					{
						renderer.color = Color.white;
					}
				}
			}
			else
			{
				if (renderer != null)
				{
					renderer.color = unitProfile.m_ForceTintColor;
				}
			}


			go.transform.SetParent(Manager.Battle.m_WorldRoot.transform);

			battleObject.m_ProfileIndex = unitProfile.m_Index;
			battleObject.m_Owner = owner;
			battleObject.Position = pos;
			// Max hit points grow linearly with level, e.g. 100 + 10 * 3 = 130; only owner 1 then
			// gets the global HitPoint buff multiplier, and current hit points start at that
			// buffed maximum.
			battleObject.m_MaxHitPoint = unitProfile.m_HitpointMax + unitProfile.m_HitpointBonus * hpLv;
			if (owner == 1)
			{
				GlobalBuff hpBuff = Manager.Battle.GetGlobalBuff(GlobalBuffType.HitPoint);
				battleObject.m_MaxHitPoint *= hpBuff.GetMultiplier();
			}
			battleObject.m_HitPoint = battleObject.m_MaxHitPoint;
			battleObject.m_Strength = unitProfile.m_Strength + unitProfile.m_StrengthBonus * strLv;
			battleObject.m_Constitution = unitProfile.m_Constitution + unitProfile.m_ConstitutionBonus * conLv;
			battleObject.m_MoveSpeed = unitProfile.m_MoveSpeed;
			battleObject.EquipWeapon(unitProfile.m_DefaultWeaponIndex);
			battleObject.m_CanMove = !unitProfile.m_IsBuilding;
			battleObject.m_CanAttack = unitProfile.m_CanAttack;
			battleObject.m_AggroMultiplier = unitProfile.m_AggroMultiplier;
			go.SetActive(true);
			battleObject.Init();

			m_BattleObjects.Add(battleObject);

			// Matches on the requested profile id; a later boss spawn replaces the tracked one.
			if (profId == GameConstants.ENEMY_BOSS_INDEX)
			{
				m_BossObject = battleObject;
			}
			return battleObject;
		}

		UnityEngine.Debug.Log(string.Format("There is No ProfId {0}.", profId));
		return null;
	}

	public DelivererObject CreateDeliverer(BattleObject attacker)
	{
		return CreateDeliverer(
			attacker.m_WeaponProfile.m_DelivererIndex,
			attacker.m_Owner,
			attacker.Position,
			attacker.GetDamage(),
			attacker.m_WeaponProfile.m_LaunchPoint,
			attacker.m_Target
			);
	}

	public DelivererObject CreateDeliverer(int profId, int owner, Vector2 pos, float damage, Vector2 launchPoint, BattleObject target)
	{
		// A missing target returns null before any visual is taken from the pool.
		if (target == null)
			return null;
		DelivererProfile dp;
		if (DataManagerEssential.Profiles.m_DelivererProfileDicts.TryGetValue(profId, out dp))
		{
			DelivererObject dlvr = new DelivererObject();

			if (!DelivererVisualPool.ContainsKey(dp.m_Index))
			{
				DelivererVisualPool.Add(dp.m_Index, new Queue<GameObject>());
			}
			if (DelivererVisualPool[dp.m_Index].Count == 0)
			{
				DelivererVisualPool[dp.m_Index].Enqueue(GameObject.Instantiate(dp.m_Prefab));
			}

			GameObject go = DelivererVisualPool[dp.m_Index].Dequeue();
			DelivererVisual deliverVisual = go.GetComponent<DelivererVisual>();
			if (deliverVisual == null)
			{
				dlvr.Visual = go.AddComponent<DelivererVisual>();
			}
			else
			{
				dlvr.Visual = deliverVisual;
			}
			go.transform.SetParent(Manager.Battle.m_WorldRoot.transform);

			dlvr.m_ProfileIndex = dp.m_Index;
			dlvr.m_Owner = owner;
			// The launch point's x offset points right for owner 1 and left otherwise; e.g. pos
			// (2, 0) with x 0.5 gives (2.5, 0) or (1.5, 0). Initial length is measured from this
			// offset position.
			dlvr.m_Position = (owner == 1) ? (pos + (Vector2.right * launchPoint.x)) : (pos + (Vector2.left * launchPoint.x));
			dlvr.m_MoveSpeed = dp.m_MoveSpeed;
			dlvr.m_DeliveringDamage = damage;
			dlvr.m_FlyHeight = dp.m_FlyHeight;
			dlvr.m_InitialHeight = launchPoint.y;
			dlvr.m_CurrentHeight = launchPoint.y;
			dlvr.m_InitialLength = Vector2.Distance(dlvr.m_Position, target.Position);
			dlvr.m_Target = target;
			// Keeps a snapshot of where the target stood at launch, alongside the live target
			// reference.
			dlvr.m_TargetPosition = target.Position;
			go.SetActive(true);
			dlvr.Init();
			m_Deliverers.Add(dlvr);

			return dlvr;
		}

		UnityEngine.Debug.Log(string.Format("There is No ProfId {0}.", profId));
		return null;
	}

	public EffectObject CreateEffect(int index, Vector2 pos)
	{
		EffectProfile ep;
		if (DataManagerEssential.Profiles.m_EffectProfileDicts.TryGetValue(index, out ep))
		{
			EffectObject effect = new EffectObject();

			if (!EffectVisualPool.ContainsKey(ep.m_Index))
			{
				EffectVisualPool.Add(ep.m_Index, new Queue<GameObject>());
			}
			if (EffectVisualPool[ep.m_Index].Count == 0)
			{
				EffectVisualPool[ep.m_Index].Enqueue(GameObject.Instantiate(ep.m_Prefab));
			}

			GameObject go = EffectVisualPool[ep.m_Index].Dequeue();
			EffectVisual effectVisual = go.GetComponent<EffectVisual>();
			if (effectVisual == null)
			{
				effect.Visual = go.AddComponent<EffectVisual>();
			}
			else
			{
				effect.Visual = effectVisual;
			}
			go.transform.SetParent(Manager.Battle.m_WorldRoot.transform);

			effect.ProfileIndex = ep.m_Index;
			effect.m_Position = pos;
			go.SetActive(true);
			effect.Init();

			m_Effects.Add(effect);

			return effect;
		}

		UnityEngine.Debug.Log(string.Format("There is No ProfId {0}.", index));
		return null;
	}

	/// <summary>
	/// Unlike the other Return methods, this only enqueues; it does not deactivate or move the
	/// visual.
	/// </summary>
	public void ReturnBlockVisual(NGUIBlockVisual visual)
	{
		m_BlockVisualPool.Enqueue(visual);
	}

	/// <summary>
	/// Index must be the profile index used at creation so the visual returns to the queue its
	/// Create method reads. The back reference is cleared and the object moved and deactivated
	/// before it is queued.
	/// </summary>
	public void ReturnCharacterVisual(int index, GameObject returnedObject)
	{
		BattleVisual cb = returnedObject.GetComponent<BattleVisual>();
		if (cb != null)
		{
			cb.m_Object = null;
		}

		returnedObject.transform.localPosition = new Vector3(0, 0, 100); // Move out of View

		if (!BattleVisualPool.ContainsKey(index))
		{
			BattleVisualPool.Add(index, new Queue<GameObject>());
		}

		returnedObject.SetActive(false);
		BattleVisualPool[index].Enqueue(returnedObject);
	}

	public void ReturnDelivererVisual(int index, GameObject returnedObject)
	{
		DelivererVisual dv = returnedObject.GetComponent<DelivererVisual>();
		if (dv != null)
		{
			dv.m_Object = null;
		}

		returnedObject.transform.localPosition = new Vector3(0, 0, 100); // Move out of View

		if (!DelivererVisualPool.ContainsKey(index))
		{
			DelivererVisualPool.Add(index, new Queue<GameObject>());
		}

		returnedObject.SetActive(false);
		DelivererVisualPool[index].Enqueue(returnedObject);
	}

	public void ReturnEffectVisual(int index, GameObject returnedObject)
	{
		EffectVisual ev = returnedObject.GetComponent<EffectVisual>();
		if (ev != null)
		{
			ev.m_Object = null;
		}

		returnedObject.transform.localPosition = new Vector3(0, 0, 100); // Move out of View

		if (!EffectVisualPool.ContainsKey(index))
		{
			EffectVisualPool.Add(index, new Queue<GameObject>());
		}

		returnedObject.SetActive(false);
		EffectVisualPool[index].Enqueue(returnedObject);
	}

	/// <summary>
	/// The first call per owner seeds the last tick to one below the current tick, so a rebuild
	/// always happens then; afterwards it rebuilds at most once per tick unless force is set.
	/// </summary>
	public void BuildSearchList(int owner, bool force = false)
	{
		if (!m_SearchLastTick.ContainsKey(owner))
		{
			m_SearchLastTick.Add(owner, m_CurrentTick - 1);
		}
		if (m_SearchLastTick[owner] < m_CurrentTick || force)
		{
			if (!m_SearchList.ContainsKey(owner))
			{
				m_SearchList.Add(owner, m_BattleObjects.FindAll(obj => obj.m_Owner == owner && obj.IsValidTarget));
				// The hit-point sum entry is created together with the search list;
				// InitBattleEntity clears both.
				m_SumHitPoint.Add(owner, 0f);
			}
			else
			{
				m_SearchList[owner] = m_BattleObjects.FindAll(obj => obj.m_Owner == owner && obj.IsValidTarget);
				// Only rebuilds after the first report owner 1's alive count to the puzzle.
				if (owner == 1)
				{
					Manager.Puzzle.UpdateAliveCount(m_SearchList[owner].Count);
				}
			}
			m_SearchLastTick[owner] = m_CurrentTick;

			float sum = 0;
			for (int index = 0; index < m_SearchList[owner].Count; index++)
			{
				if (m_SearchList[owner][index].m_IsHero)
					continue;
				sum += m_SearchList[owner][index].m_HitPoint;
			}

			if (owner == 1)
			{
				// MaxArmy is set to the current count of valid owner-1 targets, heroes included.
				Manager.Battle.MaxArmy = m_SearchList[owner].Count;
			}


			m_SumHitPoint[owner] = sum;
		}
	}

	public List<BattleObject> GetBattleObjectsByOwner(BattleOwner owner, bool needCopy = false)
	{
		return GetBattleObjectsByOwner((int)owner, needCopy);
	}

	/// <summary>
	/// Without needCopy the caller gets the cached list itself, so changes to it are seen by other
	/// callers until the next rebuild.
	/// </summary>
	public List<BattleObject> GetBattleObjectsByOwner(int owner, bool needCopy = false)
	{
		BuildSearchList(owner);
		if (needCopy)
		{
			return new List<BattleObject>(m_SearchList[owner]);
		}
		return m_SearchList[owner];
	}

	/// <summary>
	/// Builds the list only if none exists, otherwise uses the cached one. Doubling the y
	/// difference makes the area an ellipse half as tall: a unit 1 above the center counts as
	/// distance 2.
	/// </summary>
	public List<BattleObject> GetBattleObjectInCircle(BattleOwner owner, Vector2 center, float radius)
	{
		if (!m_SearchList.ContainsKey((int)owner))
			BuildSearchList((int)owner);
		return m_SearchList[(int)owner].FindAll(obj =>
				{
					Vector2 diff = center - obj.Position;
					diff.y *= 2f;
					return (Vector2.SqrMagnitude(diff) < radius * radius);
				}
		);
	}


	/// <summary>
	/// Blocks, deliverers and battle objects are put into their ReadyToRemove state before the
	/// lists are cleared. Tick, spawn queue and search caches reset, while effects, the boss
	/// reference and pooled visuals are left as they are.
	/// </summary>
	public void InitBattleEntity()
	{
		foreach (var obj in m_Blocks)
		{
			obj.SetState(typeof(BlockState_ReadyToRemove), false);
		}

		foreach (var obj in m_Deliverers)
		{
			obj.SetState(typeof(DelivererObjectState_ReadyToRemove), false);
		}

		foreach (var obj in m_BattleObjects)
		{
			obj.SetState(typeof(BattleObjectState_ReadyToRemove), false);
		}

		m_PuzzleSlots.Clear();
		m_Blocks.Clear();

		m_Deliverers.Clear();
		m_BattleObjects.Clear();
		m_SearchList.Clear();

		m_CurrentTick = 0;
		m_CreateQueue.Clear();
		m_SearchLastTick.Clear();
		m_SumHitPoint.Clear();
	}

	#region UpdateFunctionCall
	void Update()
	{
		// Removal runs before any OnUpdate, so objects that reached ReadyToRemove last frame are
		// not ticked again.
		m_Blocks.RemoveAll(obj => obj.CurrentState() == typeof(BlockState_ReadyToRemove));
		m_BattleObjects.RemoveAll(obj => obj.CurrentState() == typeof(BattleObjectState_ReadyToRemove));
		m_Deliverers.RemoveAll(obj => obj.CurrentState() == typeof(DelivererObjectState_ReadyToRemove));
		m_Effects.RemoveAll(obj => obj.CurrentState() == typeof(EffectObjectState_ReadyToRemove));

		if (m_BossObject != null && m_BossObject.CurrentState() == typeof(BattleObjectState_ReadyToRemove))
		{
			m_BossObject = null;
		}


		if (Manager.Battle == null)
		{
			return;
		}

		if (Manager.Battle.CanPuzzleProgress)
		{
			foreach (var obj in m_PuzzleSlots)
			{
				obj.OnUpdate();
			}

			foreach (var obj in m_Blocks)
			{
				obj.OnUpdate();
			}
		}

		if (Manager.Battle.CanBattleProgress)
		{
			// The tick advances only while battle progresses, so search staleness counts battle
			// frames.
			++m_CurrentTick;

			foreach (var obj in m_Effects)
			{
				obj.OnUpdate();
			}
			foreach (var obj in m_Deliverers)
			{
				obj.OnUpdate();
			}

			foreach (var obj in m_BattleObjects)
			{
				obj.OnUpdate();
			}

			// Spawns queued during this frame's updates are created now but first ticked next
			// frame.
			while (m_CreateQueue.Count > 0)
			{
				CreateQueueItem queue = m_CreateQueue.Dequeue();
				CreateBattleObject(queue.m_ProfId, queue.m_Owner, queue.m_Pos, queue.m_HitPointLv, queue.m_StrLv);
			}

			int lastTick = 0;
			if (m_SearchLastTick.TryGetValue(1, out lastTick))
			{
				// A list older than 15 ticks is rebuilt, e.g. last 10 and current 26; owners never
				// built before are skipped.
				if (lastTick < m_CurrentTick - 15)
				{
					BuildSearchList(1);
				}
			}
			if (m_SearchLastTick.TryGetValue(2, out lastTick))
			{
				if (lastTick < m_CurrentTick - 15)
				{
					BuildSearchList(2);
				}
			}
		}
	}
	#endregion

	protected Queue<CreateQueueItem> m_CreateQueue = new Queue<CreateQueueItem>();
	public void AddCreateQueue(int profId, int owner, Vector2 pos, int hpLv, int strLv)
	{
		m_CreateQueue.Enqueue(new CreateQueueItem(profId, owner, pos, hpLv, strLv));
	}
}

/// <summary>
/// A deferred battle object spawn: profile, owner, position, and hit point and strength levels.
/// </summary>
public struct CreateQueueItem
{
	public int m_ProfId;
	public int m_Owner;
	public Vector2 m_Pos;
	public int m_HitPointLv;
	public int m_StrLv;

	public CreateQueueItem(int profId, int owner, Vector2 pos, int hpLv, int strLv)
	{
		m_ProfId = profId;
		m_Owner = owner;
		m_Pos = pos;
		m_HitPointLv = hpLv;
		m_StrLv = strLv;
	}
}
