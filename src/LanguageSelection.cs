using UnityEngine;

/// <summary>
/// Fills the attached popup list with the known languages and switches the language when the selection changes.
/// </summary>

[RequireComponent(typeof(UIPopupList))]
[AddComponentMenu("NGUI/Interaction/Language Selection")]
public class LanguageSelection : MonoBehaviour
{
	/// <summary>
	/// Filled in Awake, so the items exist before any Start runs.
	/// </summary>
	UIPopupList mList;

	void Awake ()
	{
		mList = GetComponent<UIPopupList>();
		Refresh();
	}

	void Start ()
	{
		// Reads UIPopupList.current rather than mList, taking the value from whichever popup
		// raised onChange.
		EventDelegate.Add(mList.onChange, delegate() { Localization.language = UIPopupList.current.value; } );
	}

	/// <summary>
	/// Refresh the drop-down items based on possible language choices.
	/// </summary>

	public void Refresh ()
	{
		if (mList != null && Localization.knownLanguages != null)
		{
			mList.items.Clear();

			for (int i = 0, imax = Localization.knownLanguages.Length; i < imax; ++i)
				mList.items.Add(Localization.knownLanguages[i]);

			mList.value = Localization.language;
		}
	}
}
