/*
 * Runs one pachinko round. Setup must come first: it builds the machine and keeps its detectors.
 * Go pushes the MenuPachinko page, moves the board, launches tokens, gives each detector its
 * reward and objective, slides the board up and starts the cycle coroutine. The cycle waits until
 * every token is counted, may offer extra balls for a limited time, then collects the rewards of
 * completed detectors. It then destroys the machine, pops the page and hands the won rewards to
 * the continuation. Configs and rewards are matched to detectors by index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PachinkoManager : AutoSingleton<PachinkoManager>
{
    private PachinkoMachine _machine;
    private List<PachinkoDetector> _detectors;
    private List<Reward> _rewards;
    private System.Action<List<Reward>> _continuation;
    private IEnumerator _cycleCR;
    private MenuPachinko _ui;
    /// <summary>
    /// Indexes the price list, so each purchase moves the next offer to the next price.
    /// </summary>
    private int _extraBallsOfferCount;

    public void Setup(Camera camera)
    {
        _machine = PachinkoMachine.Create(camera);
        _detectors = _machine.Detectors;
    }

    public int DetectedTokens()
    {
        int total = 0;
        foreach (PachinkoDetector detector in _detectors)
        {
            total += detector.Count;
        }
        return total;
    }

    private IEnumerator CycleCR(int tokenCount)
    {
        // wait until every token has been detected
        while (DetectedTokens() < tokenCount)
        {
            yield return new WaitForSeconds(0.1f);
        }

        KeyValueDatabase kvdb = Databases.KeyValueDB;

        float factor = kvdb.Get(KeyValues.PACHINKO_EXTRA_BALLS_COUNT_FACTOR, 1.0f);
        // Extra balls come in multiples of 5. For example, with factor 1, 20 tokens and 5
        // detectors: 20/25 = 0.8, which rounds up to 1, giving 5 balls. With 30 tokens: 1.2 rounds
        // up to 2, giving 10.
        int extra = BURST_COUNT * Mathf.CeilToInt(factor * tokenCount / (_detectors.Count * BURST_COUNT));

        ArrayList prices = MiniJsonExtensions.arrayListFromJson(kvdb.Get(KeyValues.PACHINKO_EXTRA_BALLS_PRICES, string.Empty));
        float time = kvdb.Get(KeyValues.PACHINKO_EXTRA_BALLS_TIME, 2.0f);
        // An offer is shown only while unused price entries remain.
        if (extra > 0 && prices != null && prices.Count > _extraBallsOfferCount)
        {
            LootItemAmount price = new LootItemAmount();
            Hashtable priceJson = prices[_extraBallsOfferCount] as Hashtable;
            price.ApplyJsonData(priceJson);

            _ui.ShowExtraBalls(extra, price, time, delegate() {
                PurchaseExtraBalls(price, tokenCount, extra);
            });
            
            // The offer stays open for this long. A purchase stops this coroutine during the wait,
            // so the hide below only runs when nobody buys.
            yield return new WaitForSeconds(time);

            _ui.HideExtraBalls();
        }

        // wait 1 second for some more tokens to come
        yield return new WaitForSeconds(1.0f);

        List<Reward> wonRewards = new List<Reward>();
        // Reward i belongs to detector i.
        for (int i=0;i<_detectors.Count;i++)
        {
            if (_detectors[i].IsComplete())
            {
                wonRewards.Add(_rewards[i]);
            }
        }

        // cleanup machine
        _machine.Cleanup();
        _machine = null;

        // Waits while another page, such as a popup, sits above the pachinko page.
        while (MetroMenuStack.Instance.Peek() != _ui)
        {
            yield return null;
        }
        MetroMenuStack.Instance.Pop();
        _continuation(wonRewards);
    }

    private void PurchaseExtraBalls(LootItemAmount price, int tokenCount, int extra)
    {
        // If the player can't afford it, a popup appears and the running cycle continues until the
        // offer expires.
        if (LootInventoryHelper.Expense(price))
        {
            GameEvents.OnPachinkoExtraBalls(price, _extraBallsOfferCount, extra);

            _extraBallsOfferCount++;

            // stop cycle
            StopCoroutine(_cycleCR);
            
            // spawn extra tokens from hoppper
            Vector3 spawnPosition = _machine.transform.position + new Vector3(0.0f, 2.0f * _machine.Camera.orthographicSize, 0.0f);
            // Extra tokens drop from the top of the machine's view with no vertical push (yBoost
            // 0).
            Spawn(extra, spawnPosition, 0.0f);

            _ui.HideExtraBalls();

            // start new cycle
            _cycleCR = CycleCR(tokenCount + extra);
            StartCoroutine(_cycleCR);
        }
        else
        {
            PopupMessage alert = MetroMenuPage.Create<PopupMessage>().Setup("txt_popupCantAffordExtraBallsTitle", "txt_popupCantAffordExtraBallsMsg");
            alert.PagePushedSound = PagePushedSound.error;
            MetroMenuStack.Instance.Push(alert, MetroAnimation.popup);
        }
    }

    private void SetupDetectors(List<PachinkoConfig> configs, int tokenCount)
    {
        // Tokens are split evenly, rounding up: 20 tokens over 5 detectors gives 4. The integer
        // Random.Range excludes ExtraMax, and each objective is at least 1.
        int baseObjective = Mathf.CeilToInt(tokenCount / (float)_detectors.Count);
        for (int i=0;i<_detectors.Count;i++)
        {
            PachinkoDetector detector = _detectors[i];
            Reward reward = _rewards[i];

            detector.Setup(reward, Mathf.Max(1, baseObjective + Random.Range(configs[i].ExtraMin, configs[i].ExtraMax)));
        }
    }

    private const int BURST_COUNT = 5;

    public void Go(List<PachinkoConfig> configs, List<Reward> rewards, System.Action<List<Reward>> continuation, int tokenCount, Vector3 fromPosition)
    {
        _ui = MetroMenuPage.Create<MenuPachinko>();
        MetroMenuStack.Instance.Push(_ui);

        _rewards = rewards;
        _continuation = continuation;

        _machine.SetupCamera();

        Spawn(tokenCount, fromPosition, 1.0f);
        SetupDetectors(configs, tokenCount);

        StartCoroutine(MoveMachineUpCR());

        _cycleCR = CycleCR(tokenCount);
        StartCoroutine(_cycleCR);

        GameEvents.OnPachinkoDisplayed();
    }

    private void Spawn(int count, Vector3 fromPosition, float yBoost)
    {
        // Horizontal speed is spread within ±SideWidth. Vertical speed is three view heights plus
        // 2 to 5, scaled by yBoost.
        float speed = _machine.SideWidth * 2.0f;
        float boost = _machine.SideHeight * 3.0f;
        for (int i=0;i<count;i++)
        {
            float velocityX = Random.Range(-speed * 0.5f, speed * 0.5f);
            float velocityY = Random.Range(boost + 2.0f, boost + 5.0f) * yBoost;

            _machine.Spawn(fromPosition, new Vector2(velocityX, velocityY));
        }
    }

    private IEnumerator MoveMachineUpCR()
    {
        Vector3 from = _machine.transform.position;
        // Slides the board from where SetupCamera put it up to one half-height below the origin,
        // over 1 s with Hermite easing.
        Vector3 to = new Vector3(0.0f, -_machine.Camera.orthographicSize, 0.0f);

        Duration delay = new Duration(1.0f);
        while (!delay.IsDone())
        {
            _machine.transform.position = Vector3.Lerp(from, to, Mathfx.Hermite(0.0f, 1.0f, delay.Value01()));
            yield return null;
        }
        _machine.transform.position = to;
    }
}
