/*
 * Runs the puzzle board's phases: StartPrepare deactivates the board and shows the prepare-march
 * object, StartMarch hides it and initializes the board. Each frame, once managers are initialized
 * and the battle is neither preparing nor blocking puzzle progress, it advances the panic timer
 * and shows queued notifications one at a time. EntityManager's search rebuilds call
 * UpdateAliveCount, which queues a warning when exactly one ally remains and otherwise clears
 * pending ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PuzzleManager : MonoBehaviour {
	public PuzzleBoard m_PuzzleBoard;
	public GameObject m_BlockVisualPrefab;
	public Animation m_PuzzleNotiAnim;
	public UILocalizedLabel m_PuzzleNotiLabel;
	public GameObject m_PrepareMarch;

	private float m_PanicAlpha = 0f;
	
	private bool m_IsOnPanicMode = false;

	public Queue<PuzzleNotificationType> m_NotificationQueue = new Queue<PuzzleNotificationType>();

	public void AddNotification(PuzzleNotificationType type)
	{
		m_NotificationQueue.Enqueue(type);
	}


	public void Init()
	{
		StartPrepare();
	}

	public void StartPrepare()
	{
		m_IsOnPanicMode = false;
		m_PuzzleBoard.m_ColorAnim.Play("Deactivated");
		m_PuzzleBoard.SetPrepare();
		m_PrepareMarch.SetActive(true);
	}

	public void StartMarch()
	{
		m_IsOnPanicMode = false;
		m_PrepareMarch.SetActive(false);
		m_PuzzleBoard.Init();
		m_PuzzleBoard.m_ColorAnim.Play("Activated");
	}


	/// <summary>
	/// Returns a random saved gear index, or 1 when the saved list is empty.
	/// </summary>
	public int GetWeaponIndex()
	{
		List<int> gearIndices = DataManagerEssential.Saves.GetGearIndices();

		int rand = Random.Range(0, gearIndices.Count);

		if (gearIndices == null || gearIndices.Count == 0)
		{
			return 1;
		}

		return gearIndices[rand];
	}

	/// <summary>
	/// The alpha resets only when panic turns on, so repeated true calls keep the current phase.
	/// </summary>
	public void SetPanicMode(bool mode)
	{
		if (!m_IsOnPanicMode && mode)
			m_PanicAlpha = 0f;
		m_IsOnPanicMode = mode;
	}

	public bool IsPanic { get { return m_IsOnPanicMode; } }

	/// <summary>
	/// PingPong folds accumulated seconds into 0..1, e.g. 1.3 seconds gives 0.7.
	/// </summary>
	public float PanicAlpha { get { return Mathf.PingPong(m_PanicAlpha, 1f); } }

	void Update ()
	{
		if (!ManagerEssential.IsInitialized())
			return;

		if (Manager.Battle.m_IsPreparing)
			return;

		if (!Manager.Battle.CanPuzzleProgress)
			return;

		if (m_IsOnPanicMode)
			m_PanicAlpha += Time.deltaTime;


		// A new notification starts only after the previous Appear animation has finished.
		if (!m_PuzzleNotiAnim.isPlaying && m_NotificationQueue.Count > 0)
		{
			PuzzleNotificationType type = m_NotificationQueue.Dequeue();

			string localText = string.Empty;
			switch (type)
			{
			case PuzzleNotificationType.NoAllyOnField:
				localText = "TEXT_WARNING_NOSOLDIER";
				break;
			case PuzzleNotificationType.FlagManAttacked:
				localText = "TEXT_WARNING_NOSOLDIER";
				break;
			default:
				localText = string.Empty;
				break;
			}

			m_PuzzleNotiLabel.SetKey(localText);
			m_PuzzleNotiAnim.Play("Appear");
		}
	}

	public void UpdateAliveCount(int count)
	{
		if (count == 1)
		{
			AddNotification(PuzzleNotificationType.NoAllyOnField);
		}
		else
		{
			m_NotificationQueue.Clear ();
		}
	}

	public void PressAt(int x, int y)
	{
		m_PuzzleBoard.PressAt(x, y);
	}

	public void PressAt(Vector2 pos)
	{
		m_PuzzleBoard.PressAt(pos);
	}
}
