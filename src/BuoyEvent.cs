/*
 * Makes the object bob by 0.2 units. After a 2 s delay, FloatingEvent runs every m_Time seconds
 * and starts a linear iTween move that lasts the same m_Time, so each move starts as the previous
 * one ends.
 */
using UnityEngine;
using System.Collections;

public class BuoyEvent : MonoBehaviour 
{

	private Transform m_Transform;
	private int m_Phase;
	private float m_Time = 1;

	// Use this for initialization
	void Start()
	{
		m_Transform = this.transform;

		InvokeRepeating("FloatingEvent",2,m_Time);
	}

	void FloatingEvent()
	{
		// Hidden ticks return before m_Phase advances, so they change neither the height nor the
		// phase, and the down/up pairing holds when the object is seen again.
		if( m_Transform.renderer.isVisible == false)
		{
			return;
		}

		// m_Phase alternates 1, 0, 1, ..., so the first move goes down and the next goes up, back to
		// the same height.
		m_Phase++;
		m_Phase %= 2;
		if(m_Phase == 0)
		{
			Vector3 target = new Vector3(m_Transform.position.x,
			                             m_Transform.position.y + 0.2f,
			                             m_Transform.position.z);

			Hashtable hashtable = new Hashtable();
			hashtable.Add("time",m_Time);
			hashtable.Add("position",target);
			hashtable.Add("easetype", "linear");

			iTween.MoveTo(m_Transform.gameObject , hashtable );
		}
		else if( m_Phase == 1)
		{
			Vector3 target = new Vector3(m_Transform.position.x,
			                             m_Transform.position.y - 0.2f,
			                             m_Transform.position.z);
			
			Hashtable hashtable = new Hashtable();
			hashtable.Add("time",m_Time);
			hashtable.Add("position",target);
			hashtable.Add("easetype", "linear");
			
			iTween.MoveTo(m_Transform.gameObject , hashtable );
		}
	}
}
