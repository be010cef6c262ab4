/*
 * Builds a map of selectable points from the map profile table and shows the details of the
 * selected point. Init creates one child button per profile key and routes clicks through
 * OnMapPointClicked to SelectMapPoint, which fills the name, description, distance and reward
 * labels. UpdateRecord shows the record distance and hides every point whose stage status is 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapController : MonoBehaviour 
{
	[SerializeField] GameObject m_MapPointPrefab;
	[SerializeField] GameObject m_MapParent;
	[SerializeField] UILocalizedLabel m_NameLabel;
	[SerializeField] UILocalizedLabel m_DescLabel;
	[SerializeField] UILabel m_DistanceLabel;
	[SerializeField] GameObject m_RewardWidget;
	[SerializeField] UILabel m_RewardLabel;
	[SerializeField] UILabel m_DistanceRecordLabel;

	List<MapPoint> m_MapPoints = new List<MapPoint>();
	/// <summary>
	/// Static, so the selection outlives this controller. The value must be a key of
	/// m_MapProfileDicts, or the dictionary indexer in SelectMapPoint throws.
	/// </summary>
	public static int m_SelectedMapPoint = 1;

	void Start()
	{
		if (ManagerEssential.IsInitialized()==false){
			return;
		}
		Init();
	}

	public void Init()
	{
		// Init map points.
		foreach(int key in DataManagerEssential.Profiles.m_MapProfileDicts.Keys){
			GameObject go = NGUITools.AddChild(m_MapParent,m_MapPointPrefab);
			MapPoint mapPoint = go.GetComponent<MapPoint>();
			mapPoint.Init(key);
			// The click handler is bound by method name, so renaming OnMapPointClicked breaks the
			// buttons.
			mapPoint.GetComponent<UIButton>().onClick.Add (new EventDelegate(this,"OnMapPointClicked"));
			m_MapPoints.Add(mapPoint);
		}

		SelectMapPoint (m_SelectedMapPoint);

		// Stage statuses are refreshed before UpdateRecord reads them.
		DataManagerEssential.Saves.RefreshStageStatus();
		UpdateRecord ();
	}

	public void OnMapPointClicked()
	{
		// The clicked button comes from UIButton.current, which NGUI sets during its click
		// callback.
		MapPoint mapPoint = UIButton.current.GetComponent<MapPoint> ();
		if (mapPoint == null) {
			return;
		}
		SelectMapPoint (mapPoint.Index);
	}

	public void SelectMapPoint(int index)
	{
		MapPointProfile mapPointProfile = DataManagerEssential.Profiles.m_MapProfileDicts[index];
		m_NameLabel.SetKey(mapPointProfile.m_PointNameIndex);
		m_DescLabel.SetKey(mapPointProfile.m_PointDescIndex);
		m_DistanceLabel.text = string.Format(GameConstants.STRING_FORMAT_PROGRESS_METER,mapPointProfile.m_RunMeter);
		m_RewardWidget.SetActive(mapPointProfile.m_RewardWheat>0);
		m_RewardLabel.text = string.Format (GameConstants.STRING_FORMAT_SIMPLE_NUMBER, mapPointProfile.m_RewardWheat);
		m_SelectedMapPoint = index;
	}

	public void UpdateRecord()
	{
		bool isAllComplete = false;
		m_DistanceRecordLabel.text = string.Format(GameConstants.STRING_FORMAT_PROGRESS_METER, DataManagerEssential.Saves.RecordDistance);
		for (int i=0;i<m_MapPoints.Count;i++){
			int pointStatus = DataManagerEssential.Saves.StageStatus(m_MapPoints[i].Index);
			if (isAllComplete==true){
				m_MapPoints[i].gameObject.SetActive(true);
				m_MapPoints[i].SetPointStatus(pointStatus);
			}else
			if (pointStatus==0){
				m_MapPoints[i].gameObject.SetActive(false);
			}else{
				m_MapPoints[i].gameObject.SetActive(true);
				m_MapPoints[i].SetPointStatus(pointStatus);
			}
		}
	}
}
