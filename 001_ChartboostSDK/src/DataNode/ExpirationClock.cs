using System;
using System.Collections.Generic;

namespace DataNode
{
	/// <summary>
	/// Checks every frame the dates that have expiration listeners, and tells each one once it has passed.
	/// </summary>
	public class ExpirationClock : DontDestroyAutoSingleton<ExpirationClock>
	{
		private readonly List<DateTimeDataNode> _watched = new List<DateTimeDataNode>();

		public void Watch(DateTimeDataNode date)
		{
			if (!_watched.Contains(date))
			{
				_watched.Add(date);
			}
		}

		private void Update()
		{
			DateTime utcNow = DateTime.UtcNow;
			foreach (DateTimeDataNode date in _watched.ToArray())
			{
				if (date.CheckExpiration(utcNow))
				{
					_watched.Remove(date);
				}
			}
		}
	}
}
