/*
 * Drives a title screen: it shows Chinese or English art based on the system language, starts
 * music and spins the wheel objects each frame. On the first press of the button it plays a sound,
 * shakes the button and loads _LevelName one second later.
 */
using UnityEngine;

public class Title : MonoBehaviour {

    public GameObject _Button;
    public GameObject _English;
    public GameObject _Chinese;
    public Animator _TwoAni;

    public string _LevelName;
    public GameObject[] _Wheels;

    private bool m_OnPress = false;
	
	void Start () 
    {
        if (Application.systemLanguage == SystemLanguage.Chinese)
        {
            _Chinese.SetActive(true);
            _English.SetActive(false);
        }
        else
        {
            _Chinese.SetActive(false);
            _English.SetActive(true);
        }

        App.MgrAudio.Play("playtime_loop_1_2", true);

        UIEventListener.Get(_Button).onPress += (go, down) =>
        {
            if (down)
            {
                // m_OnPress is never reset, so further presses during the one-second wait start no
                // second load.
                if (m_OnPress == false)
                {
                    m_OnPress = true;

                    App.MgrAudio.Play("digger_2_indexplay");

                    App.MgrTool.TweenShake(_Button, 0);

                    App.MgrTool.YieldMethod(1f, () =>
                    {
                        App.MgrLevel.Load(_LevelName, 0, LoadType.LoadingCacheStreamFadeAsync);
                    });
                }
            }
        };
	}

    void Update()
    {
        for (int i = 0; i < _Wheels.Length; i++)
        {
            // Rotates two degrees per frame, so the spin speed follows the frame rate.
            _Wheels[i].transform.Rotate(Vector3.forward, -2);      
        }
    }

    public void TwoAni()
    {
        _TwoAni.Play("Two");
    }
}
