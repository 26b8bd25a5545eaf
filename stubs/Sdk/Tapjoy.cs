// Stand-in for the Tapjoy SDK: a placement (the offer wall) opens and grants nothing; closing it reports the dismissal.
using System;

public static class Tapjoy
{
	public static event Action<string> OnPlacementDismissed;

	public static string OpenPlacement { get; private set; }

	public static bool IsConnected
	{
		get { return true; }
	}

	public static void ShowPlacement(string placement)
	{
		OpenPlacement = placement;
	}

	public static void ClosePlacement()
	{
		string placement = OpenPlacement;
		OpenPlacement = null;
		if (placement != null && OnPlacementDismissed != null)
		{
			OnPlacementDismissed(placement);
		}
	}
}
