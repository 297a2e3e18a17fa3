/*
 * Counts stones that fall into a trigger and, after six, tips a crane to dump them. Each entering
 * stone is moved to _ColliderLayer, given gravity and starts a coroutine that adds to the count
 * after 3 s. The sixth makes the skip dynamic and rotates the crane 30 degrees negatively about z
 * over 5 s, and _Rest is raised 5 s later. Rest returns the crane, skip and sling to the pose
 * saved in Start and clears the count.
 */
using UnityEngine;
using System.Collections;

public class ChangeColliderLayer : MonoBehaviour {

	public int _ColliderLayer;
	public GameObject _Crane;
	public GameObject _Skip;
	public GameObject _Sling;
	[HideInInspector] public bool _Rest;

    private int m_StoneNum;
    private Vector3 m_SkipPos;
    private Vector3 m_SlingPos;
    private Quaternion m_SkipRot;
    private Quaternion m_SlingRot;

	void Start() {
        _Skip.rigidbody2D.isKinematic = true;
        m_SkipPos = _Skip.transform.localPosition;
        m_SkipRot = _Skip.transform.localRotation;
        m_SlingPos = _Sling.transform.localPosition;
        m_SlingRot = _Sling.transform.localRotation;
	}

	void OnTriggerEnter2D (Collider2D other){
		if(other.tag == "Stone"){
            other.gameObject.layer = _ColliderLayer;
            other.rigidbody2D.gravityScale = 1;
            StartCoroutine(IE_StartRot());	
            App.MgrAudio.Play("drag_rocks_1",false,1f,1f);
		}
	}

	IEnumerator IE_StartRot(){
        yield return new WaitForSeconds(3);       
        // The count rises 3 s after each entry, so stones that enter together all register after
        // the delay.
        m_StoneNum++;
        if (m_StoneNum >= 6)
        {
            // The count restarts at zero here, so further stones begin a new batch of six.
            m_StoneNum = 0;           
            _Skip.rigidbody2D.isKinematic = false;
            Hashtable hash = new Hashtable();
            hash.Add("x", 0);
            hash.Add("y,", 0);
            hash.Add("z", -30);
            hash.Add("time", 5);
            hash.Add("easeType", iTween.EaseType.linear);
            iTween.RotateAdd(_Crane, hash);
            App.MgrAudio.Play("machines-gears_up", false, 1f, 1f);
            yield return new WaitForSeconds(5);
            _Rest = true;
        }
	}

    public void Rest()
    {
        _Crane.transform.localRotation = Quaternion.identity;
        _Skip.rigidbody2D.isKinematic = true;
        _Skip.transform.localPosition = m_SkipPos;
        _Skip.transform.localRotation = m_SkipRot;
        _Sling.transform.localPosition = m_SlingPos;
        _Sling.transform.localRotation = m_SlingRot;
        _Rest         = false;
        m_StoneNum    = 0;
    }
}
