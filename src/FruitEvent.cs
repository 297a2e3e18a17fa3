/*
 * Holds a group of fruits frozen as triggers until a Tools object reaches this trigger from the
 * left, then lets them fall under physics with dust and a vacuum sound. Fruits leaving the trigger
 * are counted, and the fifth shows a prop through _InitProp. When the tool leaves after all fruits
 * are out, the trigger is disabled. Rest restores the frozen fruits to the pose Init saved and
 * re-rolls the prop.
 */
using UnityEngine;

public class FruitEvent : MonoBehaviour {

	public GameObject[] _Fruits;
	public Animator _DustAni;
	public InitProp _InitProp;
	[HideInInspector] public Collider2D _Trigger;
	private Collider2D[] m_FruitCos;

	private Vector3[] m_RestPos;
	private Quaternion[] m_RestRot;

	private int m_FruitNum = 0;
	// Use this for initialization
	void Start () {
		Init ();
		//碰撞进入
		Collider2DEvent.Get(gameObject).Event_TriggerEnter2D += (go, other) =>
		{
			//相应碰撞者
			if(other.tag == "Tools"){
                // Only a tool left of this object's position releases the fruits; a tool on the
                // right only stops coroutines.
                if (other.transform.position.x < transform.position.x)
                {
                    AudioEvent();
                    for (int i = 0; i < _Fruits.Length; i++)
                    {
                        _Fruits[i].rigidbody2D.isKinematic = false;
                        m_FruitCos[i].isTrigger = false;
                        _DustAni.Play("Dust_Start");
                        App.MgrAudio.Play("vacuum_loop",true,1f,1f);
                    }
                }
                StopAllCoroutines();
			}
		};
		Collider2DEvent.Get(gameObject).Event_TriggerExit2D += (go, other) =>
		{
			if (other.tag == "Fruit")
			{			
				m_FruitNum++;	
				// Fires once, on exactly the fifth fruit exit, whatever _Fruits.Length is.
				if(m_FruitNum == 5)
				{
					_InitProp.ShowProp();
				}
			}
			if(other.tag == "Tools")
			{
				if(App.MgrAudio.IsPlaying("vacuum_loop"))
				{
					_DustAni.Play("Dust_End");	
					App.MgrAudio.Stop("vacuum_loop");
				}
				// The count resets only here, after all fruits have left and the tool exits.
				if(m_FruitNum >= _Fruits.Length)
				{
					_Trigger.enabled = false;
					m_FruitNum = 0;
				}				
			}
		};
	}

	public void Rest(){
		_Trigger.enabled = true;
		_InitProp.RandomInitProp ();
        for (int i = 0; i < _Fruits.Length; i++)
        {           
            _Fruits[i].SetActive(true);
            m_FruitCos[i] = _Fruits[i].GetComponent<Collider2D>();
            m_FruitCos[i].isTrigger = true;
            _Fruits[i].rigidbody2D.isKinematic = true;                        
            _Fruits[i].transform.localPosition = m_RestPos[i];
            _Fruits[i].transform.localRotation = m_RestRot[i];	
        }
	}

	private void Init(){
		// Rest and the release loop index these arrays by fruit, so they must match _Fruits in
		// length and order.
		m_FruitCos = new Collider2D[_Fruits.Length];
		m_RestPos = new Vector3[_Fruits.Length];
		m_RestRot = new Quaternion[_Fruits.Length];
		_Trigger = GetComponent<Collider2D> ();
		_Trigger.enabled = true;
		for (int i = 0; i < _Fruits.Length; i++) {
			m_FruitCos [i] = _Fruits [i].GetComponent<Collider2D> ();
			m_FruitCos [i].isTrigger = true;
			_Fruits [i].rigidbody2D.isKinematic = true;		
			m_RestPos [i] = _Fruits [i].transform.localPosition;
			m_RestRot [i] = _Fruits [i].transform.localRotation;
		}
	}

	private void AudioEvent(){
		// Range(0, 3) gives 0, 1 or 2, one clip for each.
		int soundIndex = UnityEngine.Random.Range (0, 3);
		if (soundIndex == 0) {
			App.MgrAudio.Play ("drag_fruit_3",false,1f,1f);
		} else if (soundIndex == 1) {
		    App.MgrAudio.Play ("drag_fruit_2",false,1f,1f);
		} else if (soundIndex == 2) {
			App.MgrAudio.Play ("drag_fruit_1",false,1f,1f);
		}

	}
}
