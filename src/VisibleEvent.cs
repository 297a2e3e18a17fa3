/*
 * Forwards Unity's became-visible and became-invisible callbacks to two Action fields; callers
 * subscribe through Get, which reuses or adds the component.
 */
using UnityEngine;
using System; 

[AddComponentMenu ("Norvalia/VisibleEvent")]
public class VisibleEvent : MonoBehaviour
{
	public System.Action Event_BecameVisible;
	public System.Action Event_BecameInvisible;
	//使用默认方法监听事件
	// Will automatically get added.
	static public VisibleEvent Get(GameObject go)
	{
		VisibleEvent listener = go.GetComponent<VisibleEvent>();
		if (listener == null) listener = go.AddComponent<VisibleEvent>();
		return listener;
	}
	void OnBecameVisible(){
		if(Event_BecameVisible!=null)
			Event_BecameVisible();
	}
	void OnBecameInvisible(){
		if(Event_BecameInvisible!=null)
			Event_BecameInvisible();
	}
	void OnApplicationQuit ()
	{
		enabled = false;
	}
}
