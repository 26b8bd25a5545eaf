/*
 * A peg that reacts to a token hit. A collision with an object tagged PachinkoToken sends
 * EMPachinkoBump. It then plays a pop: the on sprite shows and the pivot scale eases from 1.25
 * back to 1 over 0.15 s of real time, then the off sprite returns. A hit during the pop restarts
 * the animation.
 */
using UnityEngine;
using System.Collections;

public class PachinkoBumper : Entity
{
    public Transform _pivot;
    public SpriteRenderer _on;
    public SpriteRenderer _off;

    protected override void OnAwake()
    {
        SetVisualState(false);
    }

    protected override void OnStart()
    {
    }

    public override void OnMessage(EntityMessage message)
    {
    }

    public void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.CompareTag("PachinkoToken"))
        {
            Bump();
        }
    }

    private void Bump()
    {
        EntityMessage.Send(new EMPachinkoBump(this));
        StartCoroutine(BumpAnimationCR());
    }

    private void SetVisualState(bool on)
    {
        _on.enabled = on;
        _off.enabled = !on;
    }

    private bool _playing;
    private bool _interrupt;
    private IEnumerator BumpAnimationCR()
    {
        // A running pop is told to stop, and one frame is skipped so it can exit and reset before
        // this one starts.
        if (_playing)
        {
            // override and start again
            _interrupt = true;
            yield return null;
        }
        _playing = true;
        _interrupt = false;

        SetVisualState(true);

        float extra = 1.25f;
        RealtimeDuration delay = new RealtimeDuration(0.15f);
        while (delay.IsDone() == false && !_interrupt)
        {
            // Scale runs from 1.25 down to 1 as normalized time goes from 0 to 1.
            _pivot.localScale = Vector3.one * Mathfx.Berp(extra, 1.0f, delay.Value01());
            yield return null;
        }
        // Scale is reset even when the loop was interrupted.
        _pivot.localScale = Vector3.one;

        SetVisualState(false);
        _playing = false;
        _interrupt = false;
    }
}
