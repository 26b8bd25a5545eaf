/*
 * A bin at the bottom of the board that counts tokens toward an objective set in Setup. Each
 * absorbed token raises Count. Below the objective, the label shows "count/objective" and the
 * light blinks. The first time Count reaches the objective, it sends EMPachinkoUnlock with the
 * reward's container type, clears the label and shows the check and full light. Tokens come in
 * through trigger enter or stay, or directly from the machine when they leave bounds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PachinkoDetector : Entity
{
    public int Count { get; private set; }
    public TextMesh _label;
    public SpriteRenderer _on;
    public SpriteRenderer _off;
    public SpriteRenderer _check;

    public bool IsComplete()
    {
        return Count >= _objective;
    }

    protected override void OnAwake()
    {
        _check.enabled = false;
    }

    protected override void OnStart()
    {
    }

    public override void OnMessage(EntityMessage message)
    {
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        AbsorbToken(other, other.transform.position);
    }

    public void OnTriggerStay2D(Collider2D other)
    {
        AbsorbToken(other, other.transform.position);
    }

    public void AbsorbToken(Collider2D other, Vector3 position)
    {
        if (other.CompareTag("PachinkoToken"))
        {
            Count++;
            Tick();
            if (!IsComplete())
            {
                // Once the objective is met, further tokens still count but send no detect
                // message.
                EntityMessage.Send(new EMPachinkoDetect(this, position));
            }
            // The tag is cleared because Destroy only takes effect at the end of the frame.
            // Without it, another trigger callback that frame would count the same token again.
            other.tag = "Untagged";
            Destroy(other.gameObject);
        }
    }
    
    private void Tick()
    {
        if (IsComplete())
        {
            if (!_wasCompleted)
            {
                _wasCompleted = true;
                // unlock the reward
                _interrupt = true;
                EntityMessage.Send(new EMPachinkoUnlock(this, _reward.ContainerType));
                
                // animate in
                _label.text = string.Empty;
                _check.enabled = true;
                SetVisualState(true);
            }
        }
        else // incomplete
        {
            // set label
            _label.text = string.Format("{0}/{1}", Count, _objective);
            // animate blink
            StartCoroutine(BlinkAnimationCR());
        }
    }

    /// <summary>
    /// Must run before tokens arrive. The closing Tick shows the start state, for example "0/4",
    /// and plays one blink.
    /// </summary>
    public void Setup(Reward reward, int objective)
    {
        _reward = reward;
        _objective = objective;

        // setup visual state
        SetVisualState(false);

        MetroWidget icon = WidgetContainer.CreateContainerIcon(reward.ContainerType, 0.175f);
        icon.transform.parent = transform;
        icon.transform.localPosition = new Vector3(0.0f, 0.0f, -2.0f);

        Tick();
    }

    private void SetVisualState(bool on)
    {
        SetLight01(on ? 1.0f : 0.0f);
    }

    private void SetLight01(float v)
    {
        // Only the alpha changes: 0 is transparent and 1 is opaque white.
        _on.color = Color.Lerp(new Color(1.0f, 1.0f, 1.0f, 0.0f), Color.white, v);
    }

    private Reward _reward;
    private int _objective;

    private bool _wasCompleted;
    private bool _playing;
    private bool _interrupt;
    private IEnumerator BlinkAnimationCR()
    {
        // Same restart rule as the bumper: interrupt the running blink and wait one frame.
        if (_playing)
        {
            // override and start again
            _interrupt = true;
            yield return null;
        }
        _playing = true;
        _interrupt = false;

        float from = 0.3f;

        RealtimeDuration delay = new RealtimeDuration(0.25f);
        while (delay.IsDone() == false && !_interrupt)
        {
            // The light fades from 0.3 to 0 over 0.25 s of real time.
            SetLight01(Mathfx.Coserp(from, 0.0f, delay.Value01()));
            yield return null;
        }

        // back to resting position
        SetLight01(IsComplete() ? 1.0f : 0.0f);

        _playing = false;
        _interrupt = false;
    }
}
