/*
 * Plays a random chain sound from a callback given to App.MgrTool.RandomMethod, but only while the
 * bulldozer is inside this trigger and _Visible's renderer is visible.
 */
using UnityEngine;

public class JointAudio : MonoBehaviour 
{
	public GameObject	_Visible;
	
	private bool		m_Open;
	
	private void Start()
	{
		Collider2DEvent.Get(gameObject).Event_TriggerStay2D += delegate(GameObject go, Collider2D other)
		{
			if(other.CompareTag("Bulldozer") && _Visible.renderer.isVisible == true)
			{
				m_Open = true;
			}
		};
		
		Collider2DEvent.Get(gameObject).Event_TriggerExit2D += delegate(GameObject go, Collider2D other)
		{
			// Leaving clears m_Open at once, whether or not _Visible is visible.
			if(other.CompareTag("Bulldozer"))
			{
				m_Open = false;
			}
		};
		
		App.MgrTool.RandomMethod(gameObject, delegate()
		{
			if(m_Open){
				int i = Random.Range(0, 2);		
				
				if(i == 0)
					App.MgrAudio.MultPlay("chain_2", 1f, 1f);			
				else if(i == 1)
					App.MgrAudio.MultPlay("chain_1", 1f, 1f);
			}
		}, 1f, 2f);
	}
}
