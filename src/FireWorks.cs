/*
 * Shows a firework effect when an object tagged _Tag enters the trigger. Half a second later it
 * plays one of three sounds, and it hides the effect after its particle lifetime plus one second.
 */
using UnityEngine;
using System.Collections;

public class FireWorks : MonoBehaviour
{
	public GameObject _FireWorks = null;	// 烟火.	
	public string _Tag = string.Empty;		// 标签.
	
	private ParticleSystem m_FireWorksPS = null;
	private bool m_Play = true;				// 播放标识.
	
	void Start()
	{
		_FireWorks.SetActive( false );
		m_FireWorksPS = _FireWorks.GetComponent<ParticleSystem>();
	}
	
	private void OnTriggerEnter2D( Collider2D other )
    {
		// m_Play blocks retriggering until IE_PlayEnd has hidden the effect and set the flag back
		// to true.
		if( other.tag == _Tag && m_Play )
        {
			_FireWorks.SetActive( true );
			m_Play = false;
			StartCoroutine( IE_PlayEnd() );
			
			// 播放烟火爆炸的音效.
			App.MgrTool.YieldMethod( 0.5f, FireAudio );
		}
	}
	
	IEnumerator IE_PlayEnd()
    {
		yield return new WaitForSeconds( m_FireWorksPS.startLifetime + 1f );
		_FireWorks.SetActive( false );
		m_Play = true;
	}

	// 随机烟火点燃的音效.
	private void FireAudio()
    {
	    // Integer Random.Range excludes 3, so index is 0, 1 or 2, with one sound for each.
	    int index = Random.Range( 0, 3 );
		if( index == 0 )
        {
			App.MgrAudio.MultPlay( "fireworks_1", 1f, 1f );
		}
		else if( index == 1 )
        {
			App.MgrAudio.MultPlay( "fireworks_2", 1f, 1f );
		}
		else if( index == 2 )
        {
			App.MgrAudio.MultPlay( "fireworks_3", 1f, 1f );
		}
	}
}
