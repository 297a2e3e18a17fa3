/*
 * Drives a two-step lock button that guards loading the next level. The first click shows the
 * unlocked sprite and starts a 2-second timer that locks it again; a click while unlocked loads
 * _NextLevel. The _Lock setter animates between the two sprites, and m_PressLock ignores presses
 * and clicks for 0.5 seconds after each click.
 */
using System.Collections;
using UnityEngine;

public class Home : MonoBehaviour
{
    public GameObject _LockSprite;
    public GameObject _UnlockSprite;
    public string _NextLevel = "Title";

    private bool m_PressLock = false;
    private bool m_Lock = true;

    /// <summary>
    /// Only the setter runs the tweens; writing m_Lock directly would change the state without
    /// updating the sprites.
    /// </summary>
    public bool _Lock
    {
        get { return m_Lock; }
        set
        {
            m_Lock = value;
            if (m_Lock)
            {
                TweenScale.Begin(_LockSprite, 0.3f, new Vector3(1, 1, 1));
                TweenAlpha.Begin(_LockSprite, 0.3f, 1);
                TweenScale.Begin(_UnlockSprite, 0.3f, Vector3.zero);
                TweenAlpha.Begin(_UnlockSprite, 0.3f, 0);
                App.MgrTool.TweenShake(_LockSprite, 0.3f);
            }
            else
            {
                _UnlockSprite.SetActive(true);
                TweenScale.Begin(_UnlockSprite, 0.3f, new Vector3(1, 1, 1));
                TweenAlpha.Begin(_UnlockSprite, 0.3f, 1);
                TweenScale.Begin(_LockSprite, 0.3f, Vector3.zero);
                TweenAlpha.Begin(_LockSprite, 0.3f, 0);
                App.MgrTool.TweenShake(_UnlockSprite, 0.3f);
            }
        }
    }

    void Start()
    {
        // The unlocked sprite starts at zero scale so it can appear by tweening up from nothing.
        _UnlockSprite.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Press scales the visible sprite to 1.2 and release scales it back to 1.
    /// </summary>
    void OnPress(bool isDown)
    {
        if (m_PressLock) return;
        if (isDown)
        {
            App.MgrAudio.Play("button_press");
            if (_Lock)
            {
                TweenScale.Begin(_LockSprite, 0.2f, new Vector3(1.2f, 1.2f, 1.2f));
            }
            else
            {
                TweenScale.Begin(_UnlockSprite, 0.2f, new Vector3(1.2f, 1.2f, 1.2f));
            }
        }
        else
        {
            if (_Lock)
            {
                TweenScale.Begin(_LockSprite, 0.2f, new Vector3(1f, 1f, 1f));
            }
            else
            {
                TweenScale.Begin(_UnlockSprite, 0.2f, new Vector3(1f, 1f, 1f));
            }
        }
    }

    void OnClick()
    {
        if (m_PressLock) return;
        m_PressLock = true;
        // The tool's delayed call clears the flag, so a second tap within 0.5 seconds is dropped.
        App.MgrTool.YieldMethod(0.5f, () => { m_PressLock = false; });
        if (_Lock)
        {
            _Lock = false;
            // The coroutine sets _Lock back to true after 2 seconds, so the confirming click must
            // come within that window.
            StartCoroutine(IE_ReLock());
        }
        else
        {
            App.MgrAudio.Play("button_confirm");
            App.MgrLevel.Load(_NextLevel, 0.3f, LoadType.LoadingCacheStreamFadeAsync);
            TweenScale.Begin(_UnlockSprite, 0.2f, new Vector3(1f, 1f, 1f));
        }
    }

    IEnumerator IE_ReLock()
    {
        yield return new WaitForSeconds(2f);
        _Lock = true;
    }
}
