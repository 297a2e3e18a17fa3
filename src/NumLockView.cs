/*
 * Guards an action behind a random sum with three answer buttons, and runs the handler given to
 * Init only on the right answer. A wrong press shakes the view and destroys it after 0.6 seconds.
 * A right release moves the answer to the question spot, calls the handler after 0.5 seconds and
 * destroys the view after 0.6. Close destroys it without calling the handler.
 */
using System.Collections;
using UnityEngine;

public class NumLockView : MonoBehaviour
{
    public GameObject _Close;
    public UILabel _AddNum1;
    public UILabel _AddNum2;
    public Transform _QuePos;
    public GameObject _HiEn;
    public GameObject _HiCn;
    public GameObject[] _Anses;
    public UILabel[] _AnsNums;

    System.Action m_PassedHandle;

    int m_TrueAnsID;
    Animator m_Anim;


    void Start()
    {
        InitData();

        if (Application.systemLanguage == SystemLanguage.Chinese)
        {
            _HiCn.SetActive(true);
            _HiEn.SetActive(false);
        }
        else
        {
            _HiCn.SetActive(false);
            _HiEn.SetActive(true);
        }

        m_Anim = GetComponent<Animator>();

        UIEventListener.Get(_Close).onPress += (go, isDown) =>
        {
            if (isDown)
            {
                Destroy(gameObject);
            }
        };
        foreach (var item in _Anses)
        {
            UIEventListener.Get(item).onPress += OnAnsPress;
        }
    }

    void InitData()
    {
        // Integer Random.Range excludes its max, so numA is 10–20 and numB is 1–10, giving a right
        // answer of 11–30.
        int numA = Random.Range(10, 21);
        int numB = Random.Range(1, 11);

        int ans1 = numA + numB;
        // Wrong answers differ from the right one by -5 to 5 but never by 0, and the second never
        // repeats the first's offset, so all three values differ: 15+7 = 22 with offsets 3 and -2
        // gives 22, 25 and 20.
        int ans2Offset = RandomExcept(-5, 6, 0);
        int ans2 = ans1 + ans2Offset;
        int ans3 = ans1 + RandomExcept(-5, 6, 0, ans2Offset);

        m_TrueAnsID = Random.Range(0, 3);
        int id2 = RandomExcept(0, 3, m_TrueAnsID);
        // With three labels the indices 0, 1 and 2 sum to 3, so the third is what remains: right 0
        // and id2 2 give id3 1. This needs exactly three entries.
        int id3 = _AnsNums.Length - m_TrueAnsID - id2;

        _AddNum1.text = numA.ToString();
        _AddNum2.text = numB.ToString();

        _AnsNums[m_TrueAnsID].text = ans1.ToString();
        _AnsNums[id2].text = ans2.ToString();
        _AnsNums[id3].text = ans3.ToString();
    }

    void OnAnsPress(GameObject go, bool isDown)
    {
        if (isDown)
        {
            TweenPress(go);
            // The check uses _Anses while the labels live in _AnsNums, so both arrays must be in
            // the same order.
            if (go != _Anses[m_TrueAnsID])
            {
                m_Anim.Play("Shake");
                Destroy(gameObject, 0.6f);
            }
        }
        else
        {
            if (go == _Anses[m_TrueAnsID])
            {
                TweenPosition.Begin(go, 0.3f, _QuePos.localPosition);
                if (m_PassedHandle != null)
                {
                    // The handler runs after 0.5 seconds, before the 0.6-second destroy, which
                    // would stop this object's coroutines.
                    YieldMethod(() => m_PassedHandle(), 0.5f);
                }
                Destroy(gameObject, 0.6f);
            }
        }
    }

    public void YieldMethod(System.Action method, float yieldTime)
    {
        StartCoroutine(IE_YieldMethod(method, yieldTime));
    }

    IEnumerator IE_YieldMethod(System.Action method, float yieldTime)
    {
        yield return new WaitForSeconds(yieldTime);
        if (method != null)
        {
            method();
        }
    }

    /// <summary>
    /// Scales to `to` times the current size and, 0.1 seconds later, tweens back to the starting
    /// size.
    /// </summary>
    public void TweenPress(GameObject go, float duration = 0.2f, float to = 1.2f)
    {
        Vector3 startScale = go.transform.localScale;
        TweenScale.Begin(go, duration, startScale * to);
        YieldMethod(() => TweenScale.Begin(go, duration, startScale), 0.1f);
    }


    /// <summary>
    /// Draws again until the value differs from except; max is exclusive.
    /// </summary>
    int RandomExcept(int min, int max, int except)
    {
        int rand = Random.Range(min, max);
        if (rand == except)
        {
            return RandomExcept(min, max, except);
        }
        return rand;
    }

    int RandomExcept(int min, int max, int except1, int except2)
    {
        int rand = Random.Range(min, max);
        if (rand == except1 || rand == except2)
        {
            return RandomExcept(min, max, except1, except2);
        }
        return rand;
    }

    /// <summary>
    /// Must be called before a right answer, or nothing runs on success.
    /// </summary>
    public void Init(System.Action _passedHandle)
    {
        m_PassedHandle = _passedHandle;
    }
}
