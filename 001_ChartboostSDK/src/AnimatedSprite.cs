/*
 * Flip-book animation: Awake shows only the first sprite, then a coroutine started in Start hides
 * the current sprite and shows the next one after each wait, wrapping back to the first.
 */
using UnityEngine;
using System.Collections;

public class AnimatedSprite : MonoBehaviour {
	public Transform[] _sprites;

	int _count;
	int _index;
	float _frameTime;


	public void SetSpeed(float fps) {
		// The frame time is in seconds, so 12 fps gives 1/12, about 0.083 s between sprites.
		_frameTime = 1f / fps;
	}
	
	public void Awake() {
		_count = _sprites.Length;

		for(int i = 0; i < _count; i++) {
			_sprites[i].gameObject.SetActive(i == 0);
		}
	}
	
	// Use this for initialization
	protected void Start () {
		StartCoroutine(AnimateCR());
	}
	
	IEnumerator AnimateCR() {
		while(true) {
			_sprites[_index].gameObject.SetActive(false);
			_index++;
			_index %= _count;  
			_sprites[_index].gameObject.SetActive(true);
			
			yield return new WaitForSeconds(_frameTime);
		}
	}
}
