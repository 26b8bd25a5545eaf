/*
 * Makes the camera follow a target with a dead zone and smoothing, and keeps it inside an optional
 * skybox. Awake publishes the instance and caches the transform and camera. Start measures the
 * skybox once, so later changes to the skybox are not seen. LateUpdate tracks only once SetTarget
 * has given a target.
 */
using UnityEngine;

public class GameCameraController : MonoBehaviour
{
    private Transform _transform;
    private Transform _target;
    private Camera _camera;

    public Transform _skybox;
    private Bounds _skyboxBounds;

    #region Options
    private float _marginX = 2f;
    private float _marginY = 2f;

    private float _smoothX = 4f;
    private float _smoothY = 3f;
    #endregion

    #region Public API
    /// <summary>
    /// Set in Awake, so when several of these exist, the one that woke last is the instance.
    /// </summary>
    public static GameCameraController Instance { get; private set; }

    public void SetTarget(Transform target)
    {
        _target = target;
    }

    #endregion

    #region Unity Cycle

    public void Awake()
    {
        Instance = this;

        _transform = transform;
        _camera = GetComponent<Camera>();
    }

    public void Start()
    {
        if (_skybox != null)
            _skyboxBounds = RendererBounds.ComputeBounds(_skybox);
    }

    public Camera GetCamera()
    {
        return _camera;
    }

    /// <summary>
    /// Height is twice the orthographic size, and widths multiply it by the aspect ratio, so these
    /// sizes hold only for an orthographic camera.
    /// </summary>
    public float Height()
    {
        return _camera.orthographicSize * 2f;
    }

    public float Width()
    {
        return Height() * _camera.aspect;
    }

    public float HalfHeight()
    {
        return _camera.orthographicSize;
    }

    public float HalfWidth()
    {
        return HalfHeight() * _camera.aspect;
    }

    private void LateUpdate()
    {
        if (_target != null)
            Track();
    }

    private void Track()
    {
        float posX = _transform.position.x;
        float posY = _transform.position.y;

        float deltaX = _target.position.x - _transform.position.x;
        float deltaY = _target.position.y - _transform.position.y;

        // Moves only when the target is more than the margin away, easing toward a point one
        // margin short of the target. For example, with the camera at x 0 and the target at x 5,
        // the goal is 3; with smoothing 4 and deltaTime 0.02 the camera moves 8% of the way, to
        // 0.24.
        if (Mathf.Abs(deltaX) > _marginX)
            posX = Mathf.Lerp(_transform.position.x, _target.position.x - _marginX * Mathf.Sign(deltaX), _smoothX * Time.deltaTime);

        if (Mathf.Abs(deltaY) > _marginY)
            posY = Mathf.Lerp(_transform.position.y, _target.position.y - _marginY * Mathf.Sign(deltaY), _smoothY * Time.deltaTime);

        if (_skybox != null)
        {
            // Clamping by half the view size keeps the edges of the view inside the skybox bounds.
            posX = Mathf.Clamp(posX, _skyboxBounds.min.x + HalfWidth(), _skyboxBounds.max.x - HalfWidth());
            posY = Mathf.Clamp(posY, _skyboxBounds.min.y + HalfHeight(), _skyboxBounds.max.y - HalfHeight());
        }

        // Sets z to -100 on every frame, whatever z the camera started with.
        _transform.position = new Vector3(posX, posY, -100f);
    }

    #endregion
}
