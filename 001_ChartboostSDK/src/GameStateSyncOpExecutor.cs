/*
 * Sends game-state operations to the server through static helpers. Each helper packs its
 * arguments into a Hashtable under fixed keys, then passes the operation's name and callbacks to
 * the GameStateRemoteSyncManager singleton. Response callbacks run the caller's continuation and,
 * for some operations, apply local effects such as spending an event join price or redeeming mail
 * rewards. Most operations block user actions while they run, but UpdateIds uses the default of
 * false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GameStateSyncOpExecutor
{
	// --------------------------------------------------------------------
	private static void PreSyncOp(
		SyncOpType opType,
		Hashtable opParam,
		Action<Hashtable> preOp)
	{
		var gameStateRemoteSyncManager =
			AutoSingleton<GameStateRemoteSyncManager>.Instance;
		gameStateRemoteSyncManager.PreSyncOp(
			opType.ToString(),
			opParam,
			preOp);
	}

	// -----------------------------------------------------------------------
	private static void SyncOp(
		SyncOpType opType,
		Hashtable opParam,
		Action<Hashtable> onResponse,
		Action onError,
		bool isBlockingUserActions = false)
	{
		// The enum value is sent by its name, so renaming a SyncOpType member changes the
		// operation string the sync manager receives.
		var gameStateRemoteSyncManager =
			AutoSingleton<GameStateRemoteSyncManager>.Instance;
		gameStateRemoteSyncManager.SyncOp(
			opType.ToString(),
			opParam,
			onResponse,
			onError,
			isBlockingUserActions);
	}

    // -----------------------------------------------------------------------
    public static void UpdateIds(
        List<string> facebookIds,
        List<string> gameCenterIds,
        Action continuation)
    {
        var opParam = new Hashtable();
        // The lists are copied into new ArrayLists, so later changes to the caller's lists do not
        // alter the queued parameters, and a null list throws here.
        opParam["FacebookIds"] = new ArrayList(facebookIds);
        opParam["GameCenterIds"] = new ArrayList(gameCenterIds);

        // No error callback is passed, and the continuation is called without a null check.
        SyncOp(
            SyncOpType.updateFriendIds,
            opParam,
            param => {
                continuation();
            },
			null
        );
    }

    // -----------------------------------------------------------------------
    public static void RegisterToGameModeEvent(
    	GameModeEvent gme,
        GameModeConfig gmc,
    	Action continuation,
        Action onError)
    {
    	// The join price is spent locally only inside the response handler, not before the request
    	// is sent.
    	Action onContinuation = () =>
    	{
    		var price = gmc.Requirements.JoinPrice.ToList();
    		LootInventoryHelper.Expense(price);

    		if (continuation != null)
    		{
    			continuation();
    		}
    	};

        var opParam = new Hashtable();
        opParam["EventId"] = gme.EventID;
        SyncOp(
            SyncOpType.registerToGameModeEvent,
            opParam,
            param => {
                onContinuation();
            },
            onError,
            true
        );
    }

    // -----------------------------------------------------------------------
    public static void UpdateGameModeEventScore(
    	GameRunInfo latestRunInfo,
    	Action continuation,
        Action onError)
    {
        var opParam = new Hashtable();
        // The run is sent as the JSON data from ToJsonData rather than as the object itself.
        opParam["GameRunInfo"] = latestRunInfo.ToJsonData();
        SyncOp(
            SyncOpType.updateGameModeEventScore,
            opParam,
            param => {
                if (continuation != null)
                {
                    continuation();
                }
            },
            onError,
            true
        );
    }

    // -----------------------------------------------------------------------
	public static void ConsumePendingEventReward(
		GameModeEvent gme,
		Action continuation)
    {
		var opParam = new Hashtable();
		opParam["EventId"] = gme.EventID;
		SyncOp(
			SyncOpType.consumePendingEventReward,
			opParam,
			param => {
				if (continuation != null)
				{
					continuation();
				}
			},
            null,
            true
		);
	}

    // -----------------------------------------------------------------------
    public static void ReadOp(
    	MailMessage message,
    	Action continuation)
    {
    	// A message already marked read sends nothing, and the continuation runs at once.
    	if (message.IsRead.Value)
		{
			continuation();
			return;
		}

    	var opParam = new Hashtable();
    	opParam["MessageId"] = message.UID;

    	var rewards = message.GetRewards();
    	// This is computed before the request, so the redeem decision uses the redeemed state at
    	// call time. IsRead, by contrast, is read again inside the handler.
    	bool containsRewardToRedeem = rewards != null && !message.IsRedeemed;

    	Action<Hashtable> opResponse = param => {
    		// The continuation runs before the profile check and the events below.
    		continuation();
    		// If the local profile does not yet list the message as read, rewards are redeemed
    		// only if the message now reports read, and the read event fires. Otherwise, if the
    		// message still reports unread, only a warning is logged.
    		if (!AutoSingleton<GameStateLocalManager>.Instance.State.Profile.IsMessageRead(message.UID))
    		{
    			if (containsRewardToRedeem && message.IsRead.Value)
    			{
    				RewardHelper.Redeem(
						rewards,
						AutoSingleton<GameStateLocalManager>.Instance.State.Profile);
    				GameEvents.OnMailMessageRewardRedeemed(
						message.UID,
						message.ContextId,
						rewards);
    			}

    			GameEvents.OnMailMessageRead(
    				message.UID,
    				message.ContextId);
    		}
    		else if (!message.IsRead.Value)
    		{
    			Debug.LogWarning("MailMessage: Client said READ and backend (remote state) said NOT READ. Message UID: " + message.UID);
    		}
    	};

        SyncOp(
            SyncOpType.readMail,
            opParam,
            opResponse,
			null,
            true
        );
    }

    // -----------------------------------------------------------------------
    public static void ConsumeMailActionOp(
    	MailMessage message,
    	Action continuation)
    {
    	// An already redeemed message returns without calling the continuation.
    	if (message.IsRedeemed)
		{
			return;
		}

    	var opParam = new Hashtable();
    	opParam["MessageId"] = message.UID;
    	
    	Action<Hashtable> opResponse = (param) => {
			continuation();
    	};
    	
        SyncOp(
            SyncOpType.consumeMailAction,
            opParam,
            opResponse,
			null,
            true
        );
    }

    // -----------------------------------------------------------------------
    public static void DeleteOp(string messageId)
    {
		// A null or empty id is ignored, and the request goes through the batch path as a one-item
		// list.
		if (string.IsNullOrEmpty (messageId)) 
		{
			return;
		}

		List<string> singleMessageIdList = new List<string> {
			messageId
		};
		MultipleDelete (singleMessageIdList);
    }

    // -------------------------------------------------------------------------
	public static void MultipleDelete(List<string> messageIds)
	{
        // An empty list sends nothing, but a null list throws here.
        if (messageIds.Count == 0)
        {
            return;
        }

		var opParam = new Hashtable();

		opParam["MessageIds"] = new ArrayList(messageIds);
		// No response or error callbacks are passed, so the caller gets no completion signal.
		SyncOp(
			SyncOpType.deleteMail,
			opParam,
			null,
			null,
			true
		);

	}

}
