/*
 * Shows on-screen notifications one at a time and never over the HUD, pause menu or popups. Each
 * Show starts its own coroutine, which polls every 0.5 s until no notification is animating and
 * the top menu is not one of those pages. It then plays the widget's animation and destroys the
 * widget. _isAnimationRunning is the shared flag that keeps notifications apart.
 */
using System.Collections;
using UnityEngine;

public class MetroWidgetNotificationMission : MetroWidgetNotification
{
    public static MetroWidgetNotificationMission Create(string text, string icon)
    {
        GameObject go = new GameObject(typeof(MetroWidgetNotificationMission).ToString());
        go.transform.position = Vector3.zero;
        MetroWidgetNotificationMission notif = go.AddComponent<MetroWidgetNotificationMission>();
        notif.Setup(0.7f, 0.1f, text, icon, 0.35f, MetroAlign.Right);

        return notif;
    }
    
    protected override void AddCustomComponent()
    {
    }
}

public class MetroWidgetNotificationManager : AutoSingleton<MetroWidgetNotificationManager>
{
    protected override void OnAwake()
    {
        // The flag is cleared before the base wake-up.
        _isAnimationRunning = false;
        base.OnAwake();
    }

    public void ShowMessage(string text)
    {
        MetroWidgetNotification notif = MetroWidgetNotification.Create(text, null, 1.0f);
        Show(notif);
    }

    public void ShowMission(string text, string icon)
    {
        MetroWidgetNotification notif = MetroWidgetNotificationMission.Create(text, icon);
        Show(notif);
    }
    
    private void Show(MetroWidgetNotification widget)
    {
        StartCoroutine(Animate(widget));
    }

    private IEnumerator Animate(MetroWidgetNotification widget)
    {
        MetroMenuPage menu = MetroMenuStack.Instance.Peek();
        // The top menu is read again after each wait, since pages can be pushed or popped
        // meanwhile.
        while (_isAnimationRunning || menu is MenuHUD || menu is MenuPause || menu is MetroPopupPage)
        {
            yield return new WaitForSeconds(0.5f);
            menu = MetroMenuStack.Instance.Peek();
        }
        // The flag is set only after the wait loop exits. It stays set for the whole animation, so
        // other waiting coroutines keep polling until it clears.
        _isAnimationRunning = true;
        yield return StartCoroutine(widget.Animate());
        _isAnimationRunning = false;
        widget.Destroy();
    }

    private bool _isAnimationRunning;
}
