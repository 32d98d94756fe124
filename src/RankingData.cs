/*
 * Serializable ranking reply: scores with account, name, image URL, score, hits.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RankingData
{
	public List<Score> scores;

	[Serializable]
	public class Score
	{
		public string accountId;
		public string name;
		public string imageUrl;
		public int score;
		public float hits;
	}
}
