/*
 * Fades a material's "_Alpha" along an AnimationCurve over _fadePeriod seconds once Play is
 * called, optionally looping; SkipToLastFrame stops and jumps to the curve's end value.
 */
using UnityEngine;

public class FontFade : MonoBehaviour 
{
	public float _fadePeriod = 1.0f;
	public AnimationCurve _fadeCurve;
	public bool _repeat;
	public bool _autoAnimate;

	private float _currentTime;
	private Color _textColor;
	private float _alpha;
	private bool _update;

	private void Awake()
	{
		_alpha = _fadeCurve.Evaluate(0);
		renderer.material.SetFloat("_Alpha", _alpha);

		if(_autoAnimate)
		{
			Play();
		}
	}

	private void Update()
	{
		if(_update)
		{
			// Samples the curve at normalized time; with _fadePeriod 2 and _currentTime 0.5 it
			// evaluates at 0.25. Without _repeat, alpha stays at the last sample taken below the
			// period.
			if(_currentTime < _fadePeriod)
			{
				_alpha = _fadeCurve.Evaluate(_currentTime/_fadePeriod);
				renderer.material.SetFloat("_Alpha", _alpha);

				_currentTime += Time.deltaTime;
			}
			else if (_repeat)
			{
				_currentTime = 0;
			}
		}
	}

	public void SkipToLastFrame()
	{
		Stop();
		_alpha = _fadeCurve.Evaluate(1);
		renderer.material.SetFloat("_Alpha", _alpha);
	}

	public void Play()
	{
		_update = true;
	}

	public void Stop()
	{
		_update = false;
	}
}
