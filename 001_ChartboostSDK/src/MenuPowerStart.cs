/// <summary>
/// Shows a power-start widget on a transparent overlay. On each frame where a touch begins, it
/// passes the widget's GetValue01 reading to the callback stored by Setup. Setup must run before
/// the first touch, or _onTap is null when it is called.
/// </summary>
public class MenuPowerStart : MetroMenuPage
{
    private System.Action<float> _onTap;
    private WidgetPowerStart _powerStart;

    public MenuPowerStart() { }

    public void Setup(System.Action<float> onTap)
    {
        _onTap = onTap;
    }

    /// <summary>
    /// The layout is built before base.OnAwake, so _powerStart exists before OnFocus can animate
    /// it.
    /// </summary>
    protected override void OnAwake()
    {
        SetStyle(MetroStyle.Transparent);
        MetroLayout mainLayout = MetroLayout.Create(Direction.vertical);
        Add(mainLayout);
        
        // Top area.
        mainLayout.Add(MetroSpacer.Create(10));
        
        MetroLayout topLayout = MetroLayout.Create(Direction.horizontal);
        mainLayout.Add(topLayout);
        
        topLayout.Add(MetroSpacer.Create(0.5f));
        
        _powerStart = WidgetPowerStart.Create();
        topLayout.Add(_powerStart);
        
        topLayout.Add(MetroSpacer.Create(0.5f));

        base.OnAwake();
    }

    public override void OnFocus()
    {
        if (_powerStart != null)
        {
            _powerStart.Animate();
        }

        base.OnFocus();
    }

    protected override void OnMenuUpdate()
    {
        if (AutoSingleton<InputManager>.Instance.IsTouching())
        {
            // Only the first touch is read. A touch that is already held fires nothing, because
            // the phase must be Began.
            FakeTouch touch = AutoSingleton<InputManager>.Instance.GetTouches()[0];
            if (touch.phase == UnityEngine.TouchPhase.Began)
            {
                _onTap(_powerStart.GetValue01());
            }
        }
    }
}
