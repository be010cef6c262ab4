/*
 * Shows one gear in an upgrade list. When the gear is not owned, the box shows its price at height
 * 250 and buys the gear on click. When it is owned, the box shows strength and HP upgrade buttons
 * at height 340. Registered boxes share a static list in Start order, and each frame a box stacks
 * itself below the boxes registered before it.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitUpgradeBox : MonoBehaviour {

	// 이 박스는 이 장비를 나타냅니다.
	public int m_GearIndex;
	
	private GearProfile m_GearProfile;
	
	[SerializeField]
	protected UIButton m_Button;
	
	[SerializeField]
	protected UIWidget m_ThisWidget;
	
	[SerializeField]
	protected UIWidget m_PriceWidget;
	
	[SerializeField]
	protected UILabel m_PriceLabel;
	
	// 비활성화 된 경우 이걸 표시
	[SerializeField]
	protected UIWidget m_ActiveWidget;

	[SerializeField]
	protected UILocalizedLabel m_ActiveLabel;
	
	// 유닛 모습을 표시하는 부분
	[SerializeField]
	protected UISprite m_UnitPortrait;
	
	[SerializeField]
	private UISpriteAnimation m_UnitIconAnimation;

	[SerializeField]
	protected UILocalizedLabel m_SoldierNameLabel;
	
	[SerializeField]
	protected UILocalizedLabel m_SoldierDescriptionLabel;
	
	[SerializeField]
	protected GearUpgradeButton m_StrUpgrade;
	
	[SerializeField]
	protected GearUpgradeButton m_HPUpgrade;
	
	private int countIndex = -1;
	
	/// <summary>
	/// Holds each registered box in Start order; RecalculatePosition reads the heights of the
	/// entries before a box.
	/// </summary>
	private static List<UnitUpgradeBox> m_Lists = new List<UnitUpgradeBox>();
	
	// 클릭할 수 있는 강화가 이 박스에 몇개가 남아 있는지를 알려주는 변수
	public int IsClickable {
		get {
			// Owned gear counts its available upgrades, from 0 to 2; gear not yet owned counts 1
			// if it can be bought, else 0.
			bool res = DataManagerEssential.Saves.HasGear(m_GearIndex);
			if(res) {
				int clickable = 0;
				
				if(m_HPUpgrade.IsAvailable) {
					++clickable;
				}
				
				if(m_StrUpgrade.IsAvailable) {
					++clickable;
				}
				
				return clickable;
			} else {
				
				// 아직 없는 장비입니다.
				if(DataManagerEssential.Saves.CanBuyGear(m_GearIndex)) {
					// 구입 가능하면 1 반환
					return 1;
				}
			}
			
			// 구입 불가능하면 0 반환
			return 0;
		}
	}
	
	void Start() {
		// Without initialized managers the box is never registered, so countIndex stays -1 and
		// RecalculatePosition leaves it at y = 300.
		if(!ManagerEssential.IsInitialized()) {
			return;
		}
		
		countIndex = m_Lists.Count;
		m_Lists.Add(this);
	}
	
	void OnDestroy() {
		m_Lists.Remove(this);
	}
	
	public void SetIndex(int gearIndex) {
		m_GearIndex = gearIndex;
		
		m_GearProfile = DataManagerEssential.Profiles.Gear(m_GearIndex);
		// An unknown gear leaves the box unchanged, and UpdateChanges is skipped, since its price
		// branch reads m_GearProfile.
		if(m_GearProfile == null) {
			return;
		}
		
		m_UnitIconAnimation.namePrefix = m_GearProfile.m_SpriteName;
		m_UnitPortrait.spriteName = m_GearProfile.m_SpriteName + "1";
		m_UnitPortrait.MakePixelPerfect();

		m_UnitIconAnimation.Play();

		m_SoldierNameLabel.SetKey(m_GearProfile.m_NameTextIndex);
		m_SoldierDescriptionLabel.SetKey(m_GearProfile.m_DescriptionTextIndex);
		
		UpdateChanges();
	}
	
	public void UpdateChanges() {
		bool res = DataManagerEssential.Saves.HasGear(m_GearIndex);
		if(res) {
			// 있으면
			m_PriceWidget.gameObject.SetActive(false);
			m_ActiveWidget.gameObject.SetActive(true);
			
			m_StrUpgrade.gameObject.SetActive(true);
			m_HPUpgrade.gameObject.SetActive(true);
			
			m_StrUpgrade.SetIndex(m_GearIndex);
			m_HPUpgrade.SetIndex(m_GearIndex);
			
			// 박스 크기 변경
			m_ThisWidget.height = 340;
		} else {
			// 아직 구입 안되임
			m_PriceWidget.gameObject.SetActive(true);
			m_ActiveWidget.gameObject.SetActive(false);
			
			m_PriceLabel.text = string.Format(GameConstants.STRING_FORMAT_RESOURCE, m_GearProfile.m_IronCost);
			
			m_StrUpgrade.gameObject.SetActive(false);
			m_HPUpgrade.gameObject.SetActive(false);
			
			// 가격만 표시
			m_ThisWidget.height = 250;
		}
	}
	
	public void RecalculatePosition() {
		float y = 300f;
		// For example, if the first earlier box is owned and the second is not, a third box lands
		// at 300 - 340 - 250 = -290, at x = -20.
		for(int i=0; i<countIndex; ++i) {
			y -= m_Lists[i].m_ThisWidget.height;
		}
		
		transform.localPosition = new Vector3(-20, y, 0);
	}
	
	public void OnClickButton() {
		bool hasGear = DataManagerEssential.Saves.HasGear(m_GearIndex);
		// Clicks on owned gear do nothing here.
		if(!hasGear) {
			// 구입시도
			if(DataManagerEssential.Saves.BuyGear(m_GearIndex)) {
				UpdateChanges();
			} else {
				Manager.Battle.ShowWarningPopup("TEXT_NOT_ENOUGH_IRON");
			}
		}
	}
	
	void Update() {
		RecalculatePosition();
	}
}
