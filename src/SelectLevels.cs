/*
 * Handles one level button on a selection screen: a click loads the named level, and Lock/UnLock
 * show or hide a lock marker while graying or restoring its sprites.
 */
using UnityEngine;

public class SelectLevels : MonoBehaviour {

    public GameObject _Level;
    public GameObject _Lock;

    public string _LevelName;

    public SpriteRenderer[] _Sprite;

    public bool _isLock = true;

    public enum SelectState
    {
        NoSelect = 0,
        Select = 1
    }

    /// <summary>
    /// Static and shared by all buttons, so the first click blocks every other button until some
    /// instance's Start resets it to NoSelect.
    /// </summary>
    public static SelectState _State;

	void Start () {

        _State = SelectState.NoSelect;

        UIEventListener.Get(_Level).onClick += (go) =>
        {
            if(_State == SelectState.NoSelect)
            {
                _State = SelectState.Select;

                App.MgrAudio.Play("press_train");

                App.MgrTool.TweenShake(_Level);

                App.MgrLevel.Load(_LevelName, 0.8f, LoadType.LoadingCacheStreamFadeAsync);
            }
        };
	}

    public void Lock()
    {
        // Buttons with _isLock false are left untouched by both Lock and UnLock.
        if (!_isLock)
        {
            return;
        }

        _Lock.SetActive(true);

        foreach (SpriteRenderer item in _Sprite)
        {
            item.color = Color.gray;
        }
    }

    public void UnLock()
    {
        if (!_isLock)
        {
            return;
        }

        _Lock.SetActive(false);

        foreach (SpriteRenderer item in _Sprite)
        {
            item.color = Color.white;
        }
    }
}
