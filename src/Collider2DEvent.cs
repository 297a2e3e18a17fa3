/*
 * Forwards Unity's 2D collision and trigger callbacks on this GameObject to six public delegate
 * fields, so other scripts can subscribe without writing their own MonoBehaviour. Each callback
 * invokes its delegate only when something is subscribed, and it passes this GameObject along with
 * the contact data.
 */
using UnityEngine; 

/// <summary>
/// Event delegate listener. Should only be used on the same object that has the appropriate Trigger in order to work.
/// </summary>

[AddComponentMenu ("Norvalia/Collider2DListener")]
public class Collider2DEvent : MonoBehaviour
{
	public delegate void Collider2DDelegate(GameObject go,Collision2D other);
	public delegate void Trigger2DDelegate(GameObject go,Collider2D other);

	public Collider2DDelegate Event_ColliderEnter2D;
	public Collider2DDelegate Event_ColliderStay2D;
	public Collider2DDelegate Event_ColliderExit2D;
	public Trigger2DDelegate Event_TriggerEnter2D;
	public Trigger2DDelegate Event_TriggerStay2D;
	public Trigger2DDelegate Event_TriggerExit2D;

	void OnCollisionEnter2D(Collision2D other){
		if(Event_ColliderEnter2D!=null)
			Event_ColliderEnter2D(gameObject,other);
	}
	void OnCollisionStay2D(Collision2D other){
		if(Event_ColliderStay2D!=null)
			Event_ColliderStay2D(gameObject,other);
	}
	void OnCollisionExit2D(Collision2D other){
		if(Event_ColliderExit2D!=null)
			Event_ColliderExit2D(gameObject,other);
	}
	void OnTriggerEnter2D(Collider2D other){
		if(Event_TriggerEnter2D!=null)
			Event_TriggerEnter2D(gameObject,other);
	}
	void OnTriggerStay2D(Collider2D other){
		if(Event_TriggerStay2D!=null)
			Event_TriggerStay2D(gameObject,other);
	}
	void OnTriggerExit2D(Collider2D other){
		if(Event_TriggerExit2D!=null)
			Event_TriggerExit2D(gameObject,other);
	}

	/// <summary>
	/// Returns the listener already on go, or adds one. Repeated calls therefore reuse a single
	/// component and keep earlier subscriptions instead of stacking duplicates.
	/// </summary>
	static public Collider2DEvent Get (GameObject go)
	{
		Collider2DEvent listener = go.GetComponent<Collider2DEvent>();
		if (listener == null) listener = go.AddComponent<Collider2DEvent>();
		return listener;
	}
}
