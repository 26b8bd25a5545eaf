using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Road signs beside the track at each friend's best on the run's main board (distance), with the
/// friend's name. The mode is known once the game starts; signs are then put up on every curve
/// laid so far, and on later curves as they come.
/// </summary>
public class FriendsRoadSignManager : AutoSingleton<FriendsRoadSignManager>
{
	private List<KeyValuePair<int, string>> _signs;
	private List<Curve> _curves = new List<Curve>();
	private List<GameObject> _items = new List<GameObject>();

	public void Create()
	{
		GameEvents.GameStartEvent += OnGameStart;
	}

	protected override void OnDisable()
	{
		GameEvents.GameStartEvent -= OnGameStart;
	}

	private void OnGameStart(GameSetup setup)
	{
		_signs = new List<KeyValuePair<int, string>>();
		foreach (Friend friend in AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Friends.Get())
		{
			GameModeLeaderboard entry = friend.Leaderboards.GetEntry(setup.GameModeEvent.ModeID, setup.MainScoreData.LeaderboardId);
			if (entry != null && entry.GameInfoBestEver != null && entry.GameInfoBestEver.Score > 0)
			{
				_signs.Add(new KeyValuePair<int, string>(entry.GameInfoBestEver.Score, StringUtil.Trunc(SocialHelper.GetFriendsName(friend), 10)));
			}
		}
		_curves.ForEach(PutUpSigns);
	}

	public void SpawnRoadSign(Curve curve)
	{
		_curves.Add(curve);
		if (_signs != null)
		{
			PutUpSigns(curve);
		}
	}

	private void PutUpSigns(Curve curve)
	{
		List<Vector3> points = curve.GetPoints();
		foreach (KeyValuePair<int, string> sign in _signs)
		{
			if (sign.Key >= points[0].x && sign.Key < points[points.Count - 1].x)
			{
				GameObject go = new GameObject("RoadSign");
				go.transform.position = new Vector3(sign.Key, curve.GetRealCurveHeight(sign.Key), 1f);
				go.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("roadSign");
				GameObject text = new GameObject("Text");
				text.transform.parent = go.transform;
				text.transform.localPosition = new Vector3(0f, 2f, -0.1f);
				text.AddComponent<TextMesh>().text = sign.Value + "\n" + sign.Key + "m";
				_items.Add(go);
			}
		}
	}

	public void FreeItems()
	{
		_curves.RemoveAll(c => c == null);
		CameraGame cameraGame = PrefabSingleton<CameraGame>.Instance;
		_items.RemoveAll(go =>
		{
			if (cameraGame.IsLeftOfScreen(go.transform.position.x + 2f))
			{
				Destroy(go);
				return true;
			}
			return false;
		});
	}
}
