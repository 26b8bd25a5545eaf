/*
 * Shows a picture tag in the GUI camera's space that follows a target transform seen by the game
 * camera. Setup builds the picture with a flag badge and an arrow, and pins the layout. OnStart
 * starts FollowTargetCR, which each frame maps the target to centred screen units. While the
 * target is off screen, the tag is clamped to the screen edge, shrunk with distance and the arrow
 * points toward it. While it is on screen, the tag sits beside it and fades by its distance to the
 * camera's own target. Once the target's x comes within 5 of a positive _distance, the flag
 * appears and AlphaCR fades the tag out over 10 seconds.
 */
using UnityEngine;
using System.Collections;

public class WidgetGhostIndicator : MetroWidget
{
	private Transform _transform;
	private Transform _target;
	private int _distance;
	private float _offsetZ;

	private MetroWidget _positionIndicator;

	private MetroWidget _pictureWidget;

	private MetroIcon _arrow;
	private MetroIcon _flag;

	/// <summary>
	/// Last colour passed to SetColor while active; its alpha is where the flag fade starts.
	/// </summary>
	private Color _color;

	public static WidgetGhostIndicator Create(Transform target, string displayName, string pictureUrl, int distance, float puppetIndicatorOffsetZ)
	{
		GameObject go = new GameObject(typeof(WidgetGhostIndicator).ToString());
		return go.AddComponent<WidgetGhostIndicator>().Setup(target, displayName, pictureUrl, distance, puppetIndicatorOffsetZ);
	}
	
	private WidgetGhostIndicator Setup(Transform target, string displayName, string pictureUrl, int distance, float puppetIndicatorOffsetZ)
	{
		_transform = transform;
		_transform.parent = Camera.transform;
		_target = target;
		_distance = distance;
		_offsetZ = puppetIndicatorOffsetZ;

		_positionIndicator = MetroSpacer.Create();
		Add( _positionIndicator);
		_pictureWidget = string.IsNullOrEmpty(pictureUrl) ? MetroIcon.Create(MenuSpriteID.AVATARFACE1) : WidgetPlayerPicture.Create( pictureUrl, MetroStretch.fullRatio);

		_flag = MetroIcon.Create(GameSpriteID.FLAGS);
		_flag.SetOffset( new Vector3(0, -0.25f, 0));
		_pictureWidget.Add(_flag);

		_positionIndicator.Add(_pictureWidget);

		_arrow = MetroIcon.Create( GameSpriteID.GHOSTARROW);
		_arrow.SetScale(2.0f);
		_positionIndicator.Add(_arrow);

		// Layout and Reflow run first, so the arrow and indicator positions set below are not
		// overwritten by the layout pass.
		Layout( new Rect(0, 0, 0.5f, 0.5f));
		Reflow();
		_arrow.transform.localPosition = new Vector3(0f, 0.4f, 0.2f);
		_positionIndicator.transform.position = Vector3.zero;
		
		return this;
	}

	protected override void OnStart()
	{
		StartCoroutine( FollowTargetCR());
		base.OnStart();

		// Hidden after base.OnStart; the follow loop turns the arrow on only off screen and the
		// flag only near the goal.
		_arrow.SetActive(false);
		_flag.SetActive(false);
	}

	private IEnumerator FollowTargetCR()
	{
		Camera cam = PrefabSingleton<CameraGame>.Instance.camera;
		Transform camT = cam.transform;

		// Half the diagonal of the indicator's renderer bounds, measured once, keeps the clamped
		// tag fully inside the screen edge.
		float padding = RendererBounds.ComputeBounds( _positionIndicator.transform ).size.magnitude * 0.5f;

		float thresholdSqrDistance = 60.0f;
		float bufferSqrDistance = 30.0f;
		float maxAlpha = 0.75f;

		while(true)
		{
			Vector3 guiPos = cam.WorldToViewportPoint(_target.position);
			// The viewport x is re-centred and scaled by the camera rect: viewport x 0.75 with
			// ScreenWidth 20 and rect width 1 gives x = 5.
			float x = Camera.ScreenWidth * ( -0.5f + guiPos.x ) * cam.rect.width;
			float y = Camera.ScreenHeight * ( -0.5f + guiPos.y ) * cam.rect.height;
			float z = -PrefabSingleton<CameraGUI>.Instance.transform.position.z + 5.0f + _offsetZ;

			bool outOfScreen = ( Mathf.Abs(x) > Camera.HalfScreenWidth || Mathf.Abs(y) > Camera.HalfScreenHeight );
			Vector3 to = _transform.localPosition;
			float scale = 1f;

			float wLimit = cam.rect.width * Camera.HalfScreenWidth - padding;
			float hLimit = cam.rect.height * Camera.HalfScreenHeight - padding;
			
			if( outOfScreen)
			{
				float clampedX = Mathf.Clamp(x, -wLimit, wLimit);
				float clampedY = Mathf.Clamp(y, -hLimit, hLimit);
				Vector3 clampedVisuals = new Vector3( clampedX, clampedY, z);
				to = Vector3.Lerp(_transform.localPosition, clampedVisuals, 5.0f * Time.deltaTime);
				// Mathf.Lerp clamps its factor, so a target 0 units from the camera keeps scale 1,
				// 125 units gives 0.75 and 250 or more gives 0.5.
				scale = Mathf.Lerp(1f, 0.5f, (_target.position - camT.position).magnitude / 250.0f);
			}
			else
			{
				float clampedX = Mathf.Clamp(x - 0.5f, -wLimit, wLimit);
				float clampedY = Mathf.Clamp(y+0.5f, -hLimit, hLimit);
				Vector3 pos = new Vector3( clampedX, clampedY, z);

				to = Vector3.Lerp(_transform.localPosition, pos, 10.0f * Time.deltaTime);

				float sqrTargetsDistance = (_target.position - PrefabSingleton<CameraGame>.Instance._target.position).sqrMagnitude;
				// Alpha is 0 at a squared distance of 30 or less and 0.75 at 60 or more. At 45,
				// the factor is 1 - 0.5 = 0.5, so the alpha is 0.375. The alpha only changes while
				// the target is on screen.
				float a = Mathf.Lerp(maxAlpha, 0f, 1f - Mathf.Min( Mathf.Max( (sqrTargetsDistance - bufferSqrDistance) / (thresholdSqrDistance - bufferSqrDistance), 0f), 1f));
				SetColor( new Color(1f, 1f, 1f, a));
			}

			_transform.localPosition = to;
			_transform.localScale = new Vector3(scale, scale, 1f);

			_arrow.SetActive(outOfScreen);

			Transform arrowT =  _arrow.transform;

			Vector3 arrowTarget = new Vector3(x, y, arrowT.localPosition.z);
			// Vector3.Angle is unsigned, so the sign comes from whether the target lies right of
			// the camera.
			float angle = Vector3.Angle(arrowTarget - _positionIndicator.transform.localPosition, Vector3.up) * (camT.position.x < _target.position.x ? -1f : 1f);
			float lerpedAngle = Mathf.LerpAngle(arrowT.localEulerAngles.z, angle, 5.0f * Time.deltaTime);
			arrowT.localEulerAngles = new Vector3(0f,0f, lerpedAngle);

			arrowT.localPosition = Vector3.Lerp( arrowT.localPosition, arrowTarget.normalized * 0.4f, 5.0f * Time.deltaTime);

			// The flag's active state makes this fire once, since nothing in the loop turns the
			// flag off again.
			if(!_flag.IsActive() && _distance > 0f)
			{
				if(_target.position.x >= _distance - 5f)
				{
					_flag.SetActive(true);
					StartCoroutine(AlphaCR(10f, _color.a, 0f));
				}
			}

			yield return null;
		}
	}

#region Helping methods.
	private IEnumerator AlphaCR(float duration, float from, float to)
	{
		Duration delay = new Duration(duration);

		while(!delay.IsDone())
		{
			float a = Mathf.Lerp(from, to, delay.Value01());
			SetColor( new Color(1f, 1f, 1f, a));
			yield return null;
		}
	}

	public override MetroWidget SetColor(Color c)
	{
		// Only an active widget records or applies colour, so calls while inactive are ignored.
		if(IsActive())
		{
			_color = c;

			foreach( MetroWidget child in _pictureWidget.GetComponentsInChildren<MetroWidget>())
			{
				child.SetColor(c);
			}

			_arrow.SetColor(c);
			_flag.SetColor(c);
		}
		return this;
	}
#endregion
}
