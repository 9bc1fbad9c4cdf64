/*
 * Fades the screen to and from a solid color by setting the alpha of a sprite's material each
 * frame: alpha rises from 0 to 1 for a fade-out and falls back to 0 for a fade-in. FadeOut and
 * FadeIn only queue a state in _nextFadeState. LateUpdate moves it into _currentFadeState once the
 * running fade is Finished. Update then steps the alpha and raises EventFadeOutFinished or
 * EventFadeInFinished when the fade reaches its end. The object is kept across scene loads, so a
 * fade-out started before a load can be followed by a fade-in after it.
 */
using UnityEngine;
using System;

#pragma warning disable 649


public class FadeController : MonoBehaviour
{

    public	SimpleSprite	_blackSprite;
    public	float			_fadeOutTime = 0.2f;
    public	float			_fadeInTime = 0.4f;
    bool		_fading;
    /// <summary>
    /// Current alpha in the range 0..1. Both directions share it.
    /// </summary>
    float		_fadeOut;
    Color 		_fadeColor = new Color(0, 0, 0, 1);
    FadeState   _currentFadeState = FadeState.Finished;
    FadeState   _nextFadeState = FadeState.Finished;
    public System.Action EventFadeOutFinished;
    public System.Action EventFadeInFinished;

    #region Enumerations
    enum FadeState
    {
        FadeIn,
        FadeOut,

        Finished
    };
    #endregion


    public void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }


    public void Hide()
    {
        _blackSprite.renderer.enabled = false;
    }


    public void Show()
    {
        _blackSprite.renderer.enabled = true;
    }


    public void FadeOut()
    {
        // Resetting to Finished lets LateUpdate start the new fade-out in the same frame, even in
        // the middle of a fade-in. Alpha then restarts from 0.
        _currentFadeState = FadeState.Finished;
        _fadeOut = 0;
        _fading = true;
        _nextFadeState = FadeState.FadeOut;
        Show();
    }


    public void FadeIn()
    {
        // Ignored while a fade is running. After a fade-out completes, _fading stays true and the
        // sprite stays shown, so the screen holds the full color until this is called.
        if (_currentFadeState == FadeState.Finished)
        {
            _fadeOut = 1;
            _fading = true;
            _nextFadeState = FadeState.FadeIn;
            Show();
        }
    }


    public void Update()
    {
        switch (_currentFadeState)
        {
            case FadeState.FadeOut:
                if (_fadeOut < 1)
                    _fadeOut = Mathf.Clamp01(_fadeOut + Time.deltaTime / _fadeOutTime);
                else
                {
                    _currentFadeState = FadeState.Finished;

                    if (EventFadeOutFinished != null)
                        EventFadeOutFinished();
                }
                break;
            case FadeState.FadeIn:
                if (_fadeOut > 0)
                    _fadeOut = Mathf.Clamp01(_fadeOut - Time.deltaTime / _fadeInTime);
                else
                {
                    _currentFadeState = FadeState.Finished;
                    _fading = false;
                    Hide();

                    if (EventFadeInFinished != null)
                        EventFadeInFinished();
                }
                break;
        }

        if (_fading)
        {
            _fadeColor.a = _fadeOut;
            _blackSprite.renderer.material.color = _fadeColor;
        }
    }


    public void LateUpdate()
    {
        // A fade requested during a frame is promoted here, so its alpha first changes in the next
        // Update.
        if (_currentFadeState == FadeState.Finished &&
            _nextFadeState != FadeState.Finished)
        {
            _currentFadeState = _nextFadeState;
            _nextFadeState = FadeState.Finished;
        }
    }
}
