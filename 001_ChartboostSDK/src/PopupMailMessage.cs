/*
 * Shows one mailbox message as a popup: a title, an optional remote image, the localized body, any
 * reward widgets, an optional countdown and an optional action button. The button tries, in order,
 * the message URL, its in-app product, then launching another app, and otherwise just closes;
 * every press reports the action as taken. Setup registers an expiration listener that Cleanup
 * removes, while purchase events are subscribed only when a buy starts and are dropped on cancel,
 * failure or success. A static helper auto-opens the first unread show-on-received message once
 * its image is cached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Mail Message Popup that the user has opened via the Mailbox menu
public class PopupMailMessage : PopupBase
{
    // Const
    // -----------------------------
    private const int CONTENT_MESSAGE_WRAP = 34;

    // Properties
    // -----------------------------
    private MailMessage _message;
    /// <summary>
    /// UIDs already auto-opened by ShowUrgentMessageIfNeeded; the list is static and shared by
    /// every instance, and nothing here removes entries, so each message auto-opens at most once
    /// while the process runs.
    /// </summary>
    private static List<string> _urgentMessagesShown = new List<string>();

    // PopupBase override
    // -----------------------------
    public PopupMailMessage Setup(MailMessage message) {
        Setup(0.5f, 1);
        _message = message;        
        
        List<Reward> rewards = message.GetRewards();
        // A non-null list counts as having rewards even when it is empty; hasImage simply mirrors
        // this flag.
        bool hasRewards = rewards != null;
        bool containsProduct = !string.IsNullOrEmpty(message.ProductId);
        bool hasImage = hasRewards;
        bool showTimer = message.ShowExpirationDate;
      
        if (showTimer)
        {
            // The listener pops the menu stack at expiry; Cleanup removes it again so it does not
            // outlive the popup.
            message.ExpirationDate.AddExpirationListener(OnTimerExpiration);
        }
                
        MetroWidget title = CreateContentTitle();
        if (title != null) {
            title.SetFixedSize(TITLE_FIXED_HEIGHT);
            _content.Add(title);
        }       

        MetroLayout contentLayout = MetroLayout.Create(Direction.vertical);
        _content.Add(contentLayout);

        contentLayout.SetMass(16);

        // Each reward widget gets a fixed size of 1.7 and the timer row gets 0.2; zero is passed
        // when that part is absent.
        float rewardFixedSize = hasImage ? 1.7f : 0;
        float timerFixedSize = showTimer ? 0.2f : 0;
        MetroWidget image = CreateImage(rewardFixedSize, timerFixedSize);
        if (image != null)
        {            
            contentLayout.Add(image);
        }
               
        MetroWidget content = CreateContentMessage();
        if (content != null) {
            contentLayout.Add(content);
        }


        if(hasRewards)
        {
            foreach (Reward reward in rewards)
            {
                // Rewards containing a car are drawn at 0.4 of the widget size, all others at full
                // size.
                float rewardWidgetSize = reward.ContainsCar() ? 0.4f : 1f;
                MetroWidget rewardWidget = RewardFactory.CreateWidget(reward, () => { }, rewardWidgetSize, rewardWidgetSize);
                rewardWidget.SetFixedSize(rewardFixedSize);
                contentLayout.Add(rewardWidget);
            }
        }

        if(showTimer)
        {
            MetroLayout timerLayout = MetroLayout.Create(Direction.horizontal);
            timerLayout.SetFixedSize(timerFixedSize);
            contentLayout.Add(timerLayout);

            timerLayout.Add(MetroSpacer.Create(1.5f));       
            timerLayout.Add(MetroLabel.Create("txt_endsIn"));
				        
            MetroLabelTimer timer = MetroLabelTimer.Create(
                MetroStyle.Default,
                () => {
                    // Recomputed on each refresh from UTC now: an expiry 90 seconds ahead passes
                    // 90, and an expiry already passed gives a negative value.
                    double secTimeLeft = (message.ExpirationDate.Value - DateTime.UtcNow).TotalSeconds;
                    return TimeUtil.FormatEventTimeLeft((float)secTimeLeft);
                });
            timerLayout.Add(timer);

            timerLayout.Add(MetroSpacer.Create(1.5f));
        }

        string btnLabel = message.ButtonText;
        // Without button text there is no action button, and the close button below is then always
        // added.
        if (!string.IsNullOrEmpty(btnLabel))
        {
            MetroLayout buttonLayout = MetroLayout.Create(Direction.horizontal);
            _content.Add(buttonLayout);

            buttonLayout.SetFixedSize(BTN_FIXED_HEIGHT);
            buttonLayout.Add(MetroSpacer.Create());
            MetroButton buttonOK = MetroButton.Create(
                new MetroStyleMenuButton(MenuSkin.ColorButtonRed, MenuSkin.FontBig),
                btnLabel);
            buttonOK.SetMass(2);
            buttonOK.OnButtonClicked += () => {
                buttonOK.enabled = false;
                AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
                // Only the first matching branch runs: URL, then product, then external app data,
                // else a plain close.
                if (!string.IsNullOrEmpty(message.MessageURL))
                {
                    Debug.Log("Opening URL : " + message.MessageURL);
                    Application.OpenURL(message.MessageURL);
                }
                else if (containsProduct)
                {
                    if(!message.IsRedeemed)
                    {
                        GameIAP iap = AutoSingleton<IAPManager>.Instance.GetPurchaseByProductId(message.ProductId);
                        if (iap != null && AutoSingleton<IAPManager>.Instance.IsProductReady(iap))
                        {                        
                            // Subscribing before Buy makes sure the purchase result reaches this
                            // popup's handlers.
                            RegisterPurchaseEvents();                            
                            AutoSingleton<IAPManager>.Instance.Buy(iap);
                        }
                        else
                        {
                            // An unknown or unready product just closes the popup and logs a
                            // warning.
                            OnCloseButton();
                            Debug.LogWarning("PopupMailMessage can't be shown if the IAP product isn't ready");
                        }
                    }
                    else
                    {
                        // An already redeemed product shows a notice popup instead of starting
                        // another purchase.
                        PopupMessage popup = MetroMenuPage.Create<PopupMessage>().Setup("txt_popupMailProductRedeemedTitle", "txt_popupMailProductRedeemedMsg");
                        AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
                    }
                }
                else if (message.GetOpenGameData() != null)
                {
                    AutoSingleton<ExternalAppLauncher>.Instance.LaunchOrStoreRedirect(message.GetOpenGameData(), null);
                }
                else {
                    OnCloseButton();
                }
                // Reported after whichever branch ran, including the fallback close.
                GameEvents.OnMailMessageAction(message.UID, message.ContextId, MailMessageAction.taken);
            };
            buttonLayout.Add(buttonOK);
            buttonLayout.Add(MetroSpacer.Create());
        }

        AddStatusBar();
        // The close button appears when the message asks for it or when there is no action button,
        // so the popup always has a way to close; closing reports a dismissal.
        if (message.ShowCloseButton || string.IsNullOrEmpty(btnLabel)) {
            Action closeButtonAction = ()=> {
                GameEvents.OnMailMessageAction(message.UID, message.ContextId, MailMessageAction.dismissed);
            };
            AddPopupCloseButton(closeButtonAction);
        }


        return this;
    }

    /// <summary>
    /// Removes the expiration listener whether or not Setup registered one, then lets the base
    /// class clean up.
    /// </summary>
    protected override void Cleanup()
    {
        if (_message != null) {
            _message.ExpirationDate.RemoveExpirationListener(OnTimerExpiration);
        }
        base.Cleanup();
    }

    private MetroWidget CreateImage(float rewardFixedSize, float timerFixedSize)
    {
        if (string.IsNullOrEmpty(_message.ImageURL))
        {
            return null;
        }
        MetroPng image = MetroPng.CreateFromUrl(_message.ImageURL, 7 * 24 * 60 * 60);
        if (image != null)
        {
            image.SetPadding(0.2f, 0.1f);
            image.SetStretched(MetroStretch.fullRatio);
        }
        return image;
    }

    private MetroWidget CreateContentMessage() {        
        // Localizes the body and wraps it at CONTENT_MESSAGE_WRAP (34) characters; an empty result
        // returns null so no label is added.
        string wrappedMsg = StringWrappingExtension.Wrap(StringLocalizationExtension.Localize(_message.Content), CONTENT_MESSAGE_WRAP);
        if(!string.IsNullOrEmpty(wrappedMsg))
        {
            MetroLabel message = MetroLabel.Create(new MetroStyleParagraph(Color.white), wrappedMsg);
            message.SetAlignment(MetroAlign.Center);
            return message;
        }
        return null;
    }

    private MetroWidget CreateContentTitle()
    {
        MetroLabel label = MetroLabel.Create(new MetroStylePopupTitle(Color.white), _message.Title);
        label.SetAlignment(MetroAlign.Center);
        return label;
    }

    // Static methods
    // -----------------------------
    public static void ShowUrgentMessageIfNeeded() {
        // Only the first unread ShowOnReceived message is considered; if its image is not cached
        // yet, or it was already auto-opened, nothing happens and any later unread messages are
        // not tried.
        var msgs = AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Mailbox.GetMessages().FindAll(m => m.ShowOnReceived);
        var msg = msgs.Find(m => !m.IsRead.Value);
        if (msg != null) {
            if (string.IsNullOrEmpty(msg.ImageURL) || AutoSingleton<Valnevex.HttpClient>.Instance.HasCached(msg.ImageURL)) {
                if (_urgentMessagesShown.Contains(msg.UID) == false) {
                    // Recorded before showing, so a repeated call cannot open the same message
                    // twice.
                    _urgentMessagesShown.Add(msg.UID);
                    Mailbox.ShowMessage(msg);
                }
            }
        }
    }


    private void OnTimerExpiration(DateTimeDataNode dateTime)
    {
        // Pops the top page of the menu stack when the message's expiration fires.
        AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
    }

    void RegisterPurchaseEvents()
    {
        SystemEvents.OnPurchaseCancelledEvent += OnPurchaseCancel;
        SystemEvents.OnPurchaseFailedEvent += OnPurchaseFailed;
        SystemEvents.OnPurchaseSuccessfulEvent += OnPurchaseSuccessful;
    }

    void UnregisterPurchaseEvents()
    {
        SystemEvents.OnPurchaseCancelledEvent -= OnPurchaseCancel;
        SystemEvents.OnPurchaseFailedEvent -= OnPurchaseFailed;
        SystemEvents.OnPurchaseSuccessfulEvent -= OnPurchaseSuccessful;
    }

    void OnPurchaseCancel(string msg)
    {
        // Cancel and failure only drop the purchase subscriptions; the popup was already popped
        // when the button was pressed.
        UnregisterPurchaseEvents();
    }

    void OnPurchaseFailed(string msg)
    {
        UnregisterPurchaseEvents();
    }

    void OnPurchaseSuccessful(GameIAP iap, List<Reward> rewards)
    {
        // On success the mail action is consumed first; its follow-up then pushes a reward popup
        // for the purchased rewards, and that popup's button pops it.
        Action followUp = () => {
            PopupReward popup = MetroMenuPage.Create<PopupReward>().Setup("txt_popupMailProductRewardTitle", "txt_popupMailProductRewardMsg", rewards, () => {
                AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);    
            });
            AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);

        };
        
        GameStateSyncOpExecutor.ConsumeMailActionOp(_message, followUp);
        // Unsubscribing here keeps a later purchase from running this success path again.
        UnregisterPurchaseEvents();
    }
}
