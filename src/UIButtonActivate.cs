using UnityEngine;

/// <summary>
/// Simple NGUI example of how a button can change the active state of some elements.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
	/// <summary>
	/// Object to activate or deactivate.
	/// </summary>

	public GameObject target;

	/// <summary>
	/// If the targets are currently active, this button will deactivate them, and vice-versa.
	/// </summary>

	public bool state = true;

	void OnClick ()
	{
		// Always applies the fixed state rather than toggling. A null target makes the click do
		// nothing.
		if (target != null) NGUITools.SetActive(target, state);
	}
}
