/*
 * Keeps the stack of pages and drives it each frame. Push and Pop change the list at once, then
 * run a coroutine that moves or scales the page, and a popped page is destroyed only when that
 * coroutine ends. Update gives focus to the new top page, then routes keys and one tracked finger
 * to buttons and sliders found through InputPages and Find. The top page's own update runs last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pages on screen, the last pushed on top. The top page gets OnFocus when it comes on top,
/// OnMenuUpdate every frame, the touches (a finger lifted inside the button it went down on
/// clicks it; moved, it drags the slider under it instead) and the buttons' special keys. Pages
/// are laid out again at the end of a frame in which their tree changed.
/// </summary>
public class MetroMenuStack : AutoSingleton<MetroMenuStack>
{
	/// <summary>
	/// Each page sits this far nearer in z than the one below, so the third page pushed lands at z
	/// = -15; Find prefers the lowest z.
	/// </summary>
	private const float PageDepth = 5f;
	/// <summary>
	/// Seconds, counted in unscaled time so the animations still run while the game is paused.
	/// </summary>
	private const float AnimationTime = 0.25f;
	/// <summary>
	/// World units the finger must move from where it went down before a slider takes over from the
	/// pressed button.
	/// </summary>
	private const float DragThreshold = 0.15f;

	private readonly List<MetroMenuPage> _pages = new List<MetroMenuPage>();
	private MetroMenuPage _focused;
	private int _fingerId = -1;
	private MetroButton _pressed;
	private MetroSlider _slider;
	private bool _dragging;
	private Vector2 _touchStart;
	private Vector2 _touchLast;

	#region Stack

	public void Push(MetroMenuPage page)
	{
		Push(page, MetroAnimation.none);
	}

	public void Push(MetroMenuPage page, MetroAnimation animation)
	{
		CancelTouch();
		_pages.Add(page);
		page.transform.position = new Vector3(0f, 0f, -PageDepth * _pages.Count);
		page.Reflow();
		GameEvents.OnPagePushed(page);
		StartCoroutine(Animate(page, animation, true));
	}

	public void Pop()
	{
		Pop(MetroAnimation.none);
	}

	/// <summary>
	/// Takes the top page off at once; it is destroyed when its animation is over.
	/// </summary>
	public void Pop(MetroAnimation animation)
	{
		MetroMenuPage page = Peek();
		if (page == null)
		{
			return;
		}
		// The page is removed before its animation starts, so Peek and input already see the page
		// below it during the pop.
		_pages.RemoveAt(_pages.Count - 1);
		CancelTouch();
		GameEvents.OnPagePopped(page);
		StartCoroutine(Animate(page, animation, false));
	}

	public MetroMenuPage Peek()
	{
		// Destroyed pages compare equal to null in Unity, so pages destroyed elsewhere are dropped
		// before the top is read.
		_pages.RemoveAll(p => p == null);
		return _pages.Count > 0 ? _pages[_pages.Count - 1] : null;
	}

	private IEnumerator Animate(MetroMenuPage page, MetroAnimation animation, bool pushed)
	{
		Vector3 rest = page.transform.position;
		Vector3 away = rest;
		Vector3 scale = Vector3.one;
		CameraGUI gui = PrefabSingleton<CameraGUI>.Instance;
		switch (animation)
		{
			case MetroAnimation.slideLeft: away.x += gui.ScreenWidth; break;
			case MetroAnimation.slideRight: away.x -= gui.ScreenWidth; break;
			case MetroAnimation.slideDown: case MetroAnimation.berpDown: away.y += gui.ScreenHeight; break;
			case MetroAnimation.slideUp: away.y -= gui.ScreenHeight; break;
			case MetroAnimation.popup: case MetroAnimation.fadepop: scale = Vector3.one * 0.5f; break;
		}
		if (animation != MetroAnimation.none && animation != MetroAnimation.fade)
		{
			for (float t = 0f; t < AnimationTime && page != null; t += Time.unscaledDeltaTime)
			{
				// A push runs k from 0 to 1 (away to rest) and a pop from 1 to 0; smoothstep e =
				// k²(3 - 2k) eases both ends, so k = 0.25 gives e ≈ 0.156.
				float k = pushed ? t / AnimationTime : 1f - t / AnimationTime;
				float e = k * k * (3f - 2f * k);
				page.transform.position = Vector3.LerpUnclamped(away, rest, e);
				page.transform.localScale = Vector3.LerpUnclamped(scale, Vector3.one, e);
				yield return null;
			}
		}
		// Snaps to the exact end state, since the last frame's t stops short of AnimationTime.
		if (page != null)
		{
			page.transform.position = rest;
			page.transform.localScale = Vector3.one;
			if (!pushed)
			{
				Destroy(page.gameObject);
			}
		}
	}

	#endregion

	#region Frame

	private void Update()
	{
		MetroMenuPage top = Peek();
		if (top != _focused)
		{
			_focused = top;
			if (top != null)
			{
				top.OnFocus();
			}
		}
		if (top == null)
		{
			return;
		}
		HandleKeys();
		HandleTouches();
		// A key or touch handler may have pushed or popped a page; the old top then gets no update
		// this frame.
		if (top == Peek())
		{
			top.MenuUpdate();
		}
	}

	private void LateUpdate()
	{
		foreach (MetroMenuPage page in _pages.ToArray())
		{
			if (page != null && page.IsDirty)
			{
				page.Reflow();
			}
		}
	}

	#endregion

	#region Input

	/// <summary>
	/// The pages that take input, from the top down to the first that masks the ones below.
	/// </summary>
	private IEnumerable<MetroMenuPage> InputPages()
	{
		// The top page comes first, and the first page with UseMask ends the walk, so the pages
		// under it get no input.
		for (int i = _pages.Count - 1; i >= 0; i--)
		{
			yield return _pages[i];
			if (_pages[i].UseMask)
			{
				yield break;
			}
		}
	}

	private void HandleKeys()
	{
		if (!Input.anyKeyDown)
		{
			return;
		}
		foreach (MetroMenuPage page in InputPages())
		{
			foreach (MetroButton button in page.GetComponentsInChildren<MetroButton>())
			{
				if (button.CanClick() && button.SpecialKeyDown())
				{
					button.Press();
					button.Release(true);
					return;
				}
			}
		}
	}

	private void HandleTouches()
	{
		List<FakeTouch> touches = AutoSingleton<InputManager>.Instance.GetTouches();
		// The tracked finger left the list without an end phase, so its press is dropped.
		if (_fingerId >= 0 && !touches.Exists(t => t.fingerId == _fingerId))
		{
			CancelTouch();
		}
		foreach (FakeTouch touch in touches.ToArray())
		{
			Vector2 p = PrefabSingleton<CameraGUI>.Instance.Camera.ScreenToWorldPoint(touch.position);
			if (_fingerId < 0 && touch.phase == TouchPhase.Began)
			{
				_fingerId = touch.fingerId;
				_touchStart = _touchLast = p;
				_dragging = false;
				_pressed = null;
				_slider = null;
				foreach (MetroMenuPage page in InputPages())
				{
					_pressed = Find<MetroButton>(page, p, b => b.CanClick() && b.IsListened());
					_slider = _slider ?? Find<MetroSlider>(page, p, s => s.ScrollingEnabled);
					if (_pressed != null)
					{
						break;
					}
				}
				if (_pressed != null)
				{
					_pressed.Press();
				}
			}
			else if (touch.fingerId == _fingerId)
			{
				// Past the threshold the touch becomes a drag and the button is released without a
				// click; a finger moved 0.2 units releases it, 0.1 does not.
				if (!_dragging && _slider != null && (p - _touchStart).magnitude > DragThreshold)
				{
					_dragging = true;
					ReleasePressed(false);
				}
				if (_dragging && _slider != null)
				{
					_slider.Scroll(p - _touchLast);
				}
				_touchLast = p;
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					if (_dragging && _slider != null)
					{
						_slider.EndDrag();
					}
					// A click needs a normal end (not Canceled) with the finger still over the
					// pressed button and visible through all its viewports.
					ReleasePressed(touch.phase == TouchPhase.Ended && _pressed != null && Hit(_pressed, p));
					_fingerId = -1;
					_slider = null;
					return;
				}
			}
		}
	}

	private void ReleasePressed(bool click)
	{
		// _pressed is cleared before Release runs, so a handler that pushes or pops (and so calls
		// CancelTouch) does not release the same button twice.
		MetroButton button = _pressed;
		_pressed = null;
		if (button != null)
		{
			button.Release(click);
		}
	}

	private void CancelTouch()
	{
		ReleasePressed(false);
		_fingerId = -1;
		_slider = null;
		_dragging = false;
	}

	/// <summary>
	/// The frontmost widget of type T under the world point, skipping hidden subtrees and what
	/// lies outside a viewport.
	/// </summary>
	private static T Find<T>(MetroWidget root, Vector2 p, System.Predicate<T> accept) where T : MetroWidget
	{
		T best = null;
		float bestZ = float.MaxValue;
		// bestZ starts at float.MaxValue, so the first match always wins; because of the <= test,
		// a later match at the same z replaces it.
		Search(root, p, accept, ref best, ref bestZ);
		return best;
	}

	private static void Search<T>(MetroWidget w, Vector2 p, System.Predicate<T> accept, ref T best, ref float bestZ) where T : MetroWidget
	{
		if (w == null || !w.gameObject.activeInHierarchy || (w is MetroViewport && !((MetroViewport)w).Shows(p)))
		{
			return;
		}
		T candidate = w as T;
		if (candidate != null && w.TouchRect().Contains(p) && accept(candidate) && w.transform.position.z <= bestZ)
		{
			best = candidate;
			bestZ = w.transform.position.z;
		}
		foreach (MetroWidget child in w.GetChilds())
		{
			Search(child, p, accept, ref best, ref bestZ);
		}
	}

	private static bool Hit(MetroWidget w, Vector2 p)
	{
		for (MetroWidget v = w; v != null; v = v.Parent)
		{
			if (v is MetroViewport && !((MetroViewport)v).Shows(p))
			{
				return false;
			}
		}
		return w.TouchRect().Contains(p);
	}

	#endregion
}
