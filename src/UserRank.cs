using System;
using UnityEngine;

/// <summary>
/// One row of the leaderboard.
/// </summary>
public class UserRank {
	public int Score;
	public long FacebookId;
	public string Name;
	public string Picture;
	public string Country;
	public int Rank;
	public Sprite Image;
	public DateTime UpdatedTime;
	public bool isMe;
	public bool isLast;
}
