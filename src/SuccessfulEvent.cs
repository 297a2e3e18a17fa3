/*
 * Runs the success screen and the logo screen. SuccessfulEvent enables the white fade and body
 * scale tweens, then plays the player and optional star animations and loads _LevelName 2.5
 * seconds later. LogoEvent plays a timed sound sequence and a brand sound at 6.5 seconds. It loads
 * _LevelName on the first finger press or when NextLevel is called.
 */
using UnityEngine;
using System.Collections;

public class SuccessfulEvent : MonoBehaviour
{
    public TweenAlpha _White = null;
	public TweenScale _MainBody = null;
	public Animator _LightAndFireWorkAni = null;
	public Animator _Player = null;
	public Animator _Stars = null;
	
	// 返回关卡.
	public string _LevelName;
	// 是否需要星星动画.
	public bool _UserStarsAni = false;
	
	public void SuccessfulStart()
	{
		_White.enabled = true;
		_MainBody.enabled = true;
	}
	
	public void PlayPlayerAni()
	{
		_Player.Play( "Successful_Player" );
		App.MgrAudio.Play( "heheng_2", false, 1f, 1f );
		
		// _Stars is used only when this flag is set, so it can stay unassigned otherwise.
		if( _UserStarsAni )
		{
			_Stars.Play( "Successful_Stars" );
		}
		
		StartCoroutine( IE_BackTitle() );
	}
	
	IEnumerator IE_BackTitle()
	{
		yield return new WaitForSeconds( 2.5f );
		App.MgrLevel.Load( _LevelName, 0f, LoadType.LoadingStreamFadeAsync );
	}
}

public class LogoEvent : MonoBehaviour
{
	public string _LevelName;	// 跳转关卡.
	
	private bool m_OnPress = false;				// 触摸判断.
	
	void Start()
	{
        App.MgrTool.YieldMethod( 6.5f, delegate()
        {
            App.MgrAudio.Play( "fenrivex_brand", false, 1f, 1f );
        });
        
        StartCoroutine( IE_Audio() );
	}

	private void OnFingerDown( FingerEvent e )
    {
		// m_OnPress makes only the first press load the level; NextLevel has no such guard.
		if( !m_OnPress )
        {
			m_OnPress = true;
			App.MgrLevel.Load( _LevelName, 1f, LoadType.StreamAsync );
		}
	}
    
    public void NextLevel()
    {
		App.MgrLevel.Load( _LevelName, 3f, LoadType.StreamAsync );
    }
	
	/// <summary>
	/// Sounds fire at 1.3, 2.2, 3.4, 3.9, 4.7 and 5.2 seconds after the start, so the sequence ends
	/// before the brand sound at 6.5 seconds.
	/// </summary>
	IEnumerator IE_Audio()
	{
		// 逻辑音效处理.
        App.MgrAudio.Play( "digger_begin", false, 1f, 1f );
        
        yield return new WaitForSeconds( 1.3f );
        App.MgrAudio.Play( "digger_loop", true, 1f, 1f );
        
        yield return new WaitForSeconds( 0.9f );
        App.MgrAudio.MultPlay( "digger_over", 1f, 1f );
	    if( App.MgrAudio.IsPlaying( "digger_loop" ) )
        {
	        App.MgrAudio.Stop( "digger_loop" );
		}
        App.MgrAudio.MultPlay( "gem_incar", 1f, 1f );
        
        yield return new WaitForSeconds( 1.2f );
        App.MgrAudio.Play( "digger_begin", false, 1f, 1f );
        App.MgrAudio.MultPlay( "gem_incar", 1f, 1f );
        
        yield return new WaitForSeconds( 0.5f );
        App.MgrAudio.MultPlay( "gem_incar", 1f, 1f );
        
        yield return new WaitForSeconds( 0.8f );
        App.MgrAudio.Play( "digger_loop", true, 1f, 1f );
        
        yield return new WaitForSeconds( 0.5f );
        App.MgrAudio.MultPlay( "digger_over", 1f, 1f );
	    if( App.MgrAudio.IsPlaying( "digger_loop" ) )
        {
	        App.MgrAudio.Stop( "digger_loop" );
		}
	}
}
