/*
 * Shakes the clicked object and plays one of three duck sounds.
 */
using UnityEngine;

public class OnClickDack : MonoBehaviour
{
    
    void OnClick()
    {
        App.MgrTool.TweenShake(gameObject);
        App.MgrAudio.RandomPlay(new string[] { "duck_1", "duck_2", "duck_3" }, false);
    }
}
