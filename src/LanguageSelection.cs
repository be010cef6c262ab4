using UnityEngine;

/// <summary>
/// If you have a language selection popup somewhere, hook its OnChange function to this one.
/// This script will save the selection and re-select it when the game starts.
/// </summary>

[RequireComponent(typeof(UIPopupList))]
[AddComponentMenu("NGUI/Interaction/Language Selection")]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;

	void Awake() 
	{
		mList = GetComponent<UIPopupList>();
		Refresh();
	}

	/// <summary>
	/// When the popup list's selection changes store this selection as the new language.
	/// </summary>

	void Start()
	{
		EventDelegate.Add(mList.onChange, delegate ()
		{
			Localization.language = UIPopupList.current.value;
		});
	}

	/// <summary>
	/// Rebuild the popup list of languages based off the loaded dictionary.
	/// </summary>

	public void Refresh ()
	{
		if (mList != null && Localization.knownLanguages != null)
		{
			mList.Clear();
			for (int i = 0, imax = Localization.knownLanguages.Length; i < imax; ++i)
				mList.items.Add(Localization.knownLanguages[i]);
			mList.value = Localization.language;
		}
	}
}
