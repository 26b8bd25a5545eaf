/*
 * Base for animated tutorial illustrations: Awake starts the subclass's AnimCR coroutine, and Play
 * and Stop flip the _isAnimating flag that coroutine checks.
 */
using UnityEngine;
using System.Collections;

public abstract class TutorialVisual : MonoBehaviour
{
	protected bool _isAnimating = true;
	
	public abstract string GetTitle();
	public abstract string GetDescription();
	
	public void Play() {
		_isAnimating = true;
	}
	
	public void Stop() {
		_isAnimating = false;
	}
	
	protected virtual void Awake() {
		StartCoroutine( AnimCR() );
	}
	
	protected abstract IEnumerator AnimCR();
}
