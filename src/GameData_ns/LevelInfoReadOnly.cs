/*
 * Gives callers a getter-only view of a level's saved progress by wrapping a LevelInfo and
 * forwarding every property to it on each read, so later changes to the wrapped object show
 * through.
 */
using System;
using UnityEngine;

namespace GameData_ns
{
	public class LevelInfoReadOnly
	{
		/// <summary>
		/// Never copied or checked; if null, every getter throws NullReferenceException.
		/// </summary>
		private LevelInfo data;

		public LevelInfoReadOnly(LevelInfo data)
		{
			this.data = data;
		}

		public ScoreReadOnly BestScore
		{
			get
			{
				// A level with no best score yields null rather than an empty wrapper.
				if (data.BestScore == null)
					return null;
				// A new wrapper is built on each read, so two reads are never reference-equal.
				return new ScoreReadOnly(data.BestScore);
			}
		}

		public int StartedTotal
		{
			get { return data.StartedTotal; }
		}

		public int CompletedTotal
		{
			get { return data.CompletedTotal; }
		}

		public float PlayTimeTotal
		{
			get { return data.PlayTimeTotal; }
		}

		public int MoveCountTotal
		{
			get { return data.MoveCountTotal; }
		}

		public DateTime FirstPlayDate
		{
			get { return data.FirstPlayDate; }
		}

		public DateTime LastPlayDate
		{
			get { return data.LastPlayDate; }
		}

		public bool IsFinished
		{
			get { return data.IsFinished; }
		}

		public float TimePerWin
		{
			get { return data.TimePerWin; }
		}

		public float TimePerPlay
		{
			get { return data.TimePerPlay; }
		}

		#region Score

		public class ScoreReadOnly
		{
			private LevelInfo.Score data;

			public ScoreReadOnly(LevelInfo.Score data)
			{
				this.data = data;
			}

			public int Diamonds
			{
				get { return data.Diamonds; }
			}

			public float Time
			{
				get { return data.Time; }
			}

			public int Moves
			{
				get { return data.Moves; }
			}

			public int Stars
			{
				get { return data.Stars; }
			}

			public int ScoreTotal
			{
				get { return data.ScoreTotal; }
			}

			/// <summary>
			/// Handed back as is, not wrapped like the score.
			/// </summary>
			public ScoreCalculator ScoreCalculator
			{
				get { return data.ScoreCalculator; }
			}
		}

		#endregion	
	}
}
