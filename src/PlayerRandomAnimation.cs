/*
 * Plays a Spine character's entrance animation followed by a looping breathing idle, and hands
 * App.MgrTool.RandomMethod a callback that picks one of seven one-shot idle animations, some with
 * one of two voice clips, then queues the breathing loop after it.
 */
using UnityEngine;
using Spine.Unity;

public class PlayerRandomAnimation : MonoBehaviour {

    private SkeletonAnimation m_SkeletonAni;
    private int m_IdleIndex;
	
	void Start () 
    {
        m_SkeletonAni = GetComponent<SkeletonAnimation>();
        App.MgrAudio.Play("jump");

        // The entrance is set to play once, and huxi is queued on track 0 behind it to loop.
        m_SkeletonAni.AnimationName = "chuxian";
        m_SkeletonAni.loop = false;
        m_SkeletonAni.state.AddAnimation(0, "huxi", true, 1);
        
        App.MgrAudio.Play("playtime_loop_5", true);

        App.MgrTool.RandomMethod(gameObject, () =>
        {
            // Random.Range's int maximum is exclusive, so m_IdleIndex is 0 to 6, one of seven equally
            // likely idles.
            m_IdleIndex = Random.Range(0, 7);

            // Indexes 3 and 6 set an animation with no voice clip; the others pass two clip names
            // to PlayerAudio.
            if (m_IdleIndex == 0)
            {
                m_SkeletonAni.AnimationName = "huanhu2";
                m_SkeletonAni.loop = false;

                PlayerAudio("m_aha_1", "m_aha_3");
            }
            else if (m_IdleIndex == 1)
            {
                m_SkeletonAni.AnimationName = "huxikan1";
                m_SkeletonAni.loop = false;

                PlayerAudio("en_2", "en_3");
            }
            else if (m_IdleIndex == 2)
            {
                m_SkeletonAni.AnimationName = "huxikan2";
                m_SkeletonAni.loop = false;

                PlayerAudio("en_2", "en_3");
            }
            else if (m_IdleIndex == 3)
            {
                m_SkeletonAni.AnimationName = "huxizayan";
                m_SkeletonAni.loop = false;
            }
            else if (m_IdleIndex == 4)
            {
                m_SkeletonAni.AnimationName = "sikao";
                m_SkeletonAni.loop = false;

                PlayerAudio("er_1", "er_2");
            }
            else if (m_IdleIndex == 5)
            {
                m_SkeletonAni.AnimationName = "xiao";
                m_SkeletonAni.loop = false;

                PlayerAudio("m_aha_2", "m_aha_3");
            }
            else if (m_IdleIndex == 6)
            {
                m_SkeletonAni.AnimationName = "zhipai";
                m_SkeletonAni.loop = false;
            }

            // Setting AnimationName replaces what plays on track 0, so the looping huxi is queued
            // again behind the chosen one-shot to return to breathing.
            m_SkeletonAni.state.AddAnimation(0, "huxi", true, 0);

        }, 2f, 5f);
	}

    void PlayerAudio(string audioName1, string audioName2)
    {
        // Random.Range(0, 2) yields 0 or 1, giving each of the two clips an even chance.
        int index = Random.Range(0, 2);

        if (index == 0)
        {
            App.MgrAudio.Play(audioName1);
        }
        else if (index == 1)
        {
            App.MgrAudio.Play(audioName2);
        }
    }

    void PlayerAudio(string audioName)
    {
        App.MgrAudio.Play(audioName);
    }
}
