using System.Collections;

/// <summary>
/// Transparent, unmasked page that slides the extra-balls offer over a running pachinko race.
/// </summary>
public class MenuPachinko : MetroMenuPage
{
    private WidgetPachinkoExtraBalls _wpeb;

    public MenuPachinko() { }

    protected override void OnStart()
    {
        base.OnStart();
        SetStyle(MetroStyle.Transparent);
        UseMask = false;
    }

    /// <summary>
    /// Animates the WidgetPachinkoExtraBalls up into the screen while the pachinko race still running.
    /// </summary>
    /// <param name="extra">Extra.</param>
    /// <param name="price">Price.</param>
    /// <param name="time">Time.</param>
    /// <param name="purchase">Purchase.</param>
    public void ShowExtraBalls(int extra, LootItemAmount price, float time, System.Action purchase)
    {
        try
        {
            // A previous widget is cleared and destroyed first so only one offer is ever on
            // screen.
            if (_wpeb != null)
            {
                Clear();
                Destroy(_wpeb.gameObject);
            }
            _wpeb = WidgetPachinkoExtraBalls.Create(extra, price, time, purchase);
            Add(_wpeb);
            Reflow();
            UnityEngine.Transform t = _wpeb.Transform;
            // Starts just below the visible area, half the screen height plus 2 units under the
            // centre.
            UnityEngine.Vector3 from = new UnityEngine.Vector3(0f, -(Camera.HalfScreenHeight + 2f), 0f);
            UnityEngine.Vector3 to = UnityEngine.Vector3.zero;
            StartCoroutine(MoveCR(t, from, to));
        }
        catch (System.Exception ex)
        {
            // If the failure happened before Create returned, _wpeb may still hold an already
            // destroyed or null widget, which is left alone.
            if (_wpeb != null)
            {
                Destroy(_wpeb.gameObject);
            }
            UnityEngine.Debug.LogWarning("Something went wrong when showing the Extra Balls widget : " + ex.Message);
        }
    }

    /// <summary>
    /// Animates the WidgetPachinkoExtraBalls down and out of the screen.
    /// </summary>
    public void HideExtraBalls()
    {
        if (_wpeb != null)
        {
            StartCoroutine(HideExtraBallsCR());
        }
    }

    /// <summary>
    /// Hides the extra balls CR.
    /// </summary>
    /// <returns>The extra balls CR.</returns>
    private IEnumerator HideExtraBallsCR()
    {
        if (_wpeb != null)
        {
            WidgetPachinkoExtraBalls wpeb = _wpeb;
            // Deactivated before sliding out so the offer cannot be bought while it leaves.
            _wpeb.Deactivate();
            UnityEngine.Transform t = _wpeb.Transform;
            UnityEngine.Vector3 from = UnityEngine.Vector3.zero;
            UnityEngine.Vector3 to = new UnityEngine.Vector3(0f, -(Camera.ScreenHeight + 2f), 0f);
            yield return StartCoroutine(MoveCR(t, from, to));
            // ShowExtraBalls may have replaced the widget during the yield; the new offer stays.
            if (_wpeb != wpeb)
            {
                yield break;
            }
            Clear();
            // Rechecked because the widget may have been destroyed during the yield.
            if (_wpeb != null)
            {
                Destroy(_wpeb.gameObject);
            }
        }
    }

    /// <summary>
    /// Moves the CR.
    /// </summary>
    /// <returns>The CR.</returns>
    /// <param name="t">T.</param>
    /// <param name="from">From.</param>
    /// <param name="to">To.</param>
    private IEnumerator MoveCR(UnityEngine.Transform t, UnityEngine.Vector3 from, UnityEngine.Vector3 to)
    {
        // Takes 0.4 s eased by Sinerp; the loop stops early if the transform is destroyed
        // mid-move.
        t.position = from;
        Duration delay = new Duration(0.4f);
        while (!delay.IsDone() && t != null)
        {
            t.localPosition = UnityEngine.Vector3.Lerp(from, to, Mathfx.Sinerp(0f, 1f, delay.Value01()));
            yield return null;
        }
        if (t != null)
        {
            t.position = to;
        }
    }
}
