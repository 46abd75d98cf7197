/*
 * Option structs for querying and unlocking achievements, plus a public record of one unlocked
 * achievement filled from its internal form.
 */
using System;

namespace Epic.OnlineServices.Achievements
{
	public struct QueryPlayerAchievementsOptions
	{
		public ProductUserId TargetUserId { get; set; }

		public ProductUserId LocalUserId { get; set; }
	}

	public struct UnlockAchievementsOptions
	{
		public ProductUserId UserId { get; set; }

		public Utf8String[] AchievementIds { get; set; }
	}

	public struct UnlockedAchievement
	{
		public Utf8String AchievementId { get; set; }

		/// <summary>
		/// Nullable, so an unlocked achievement may carry no unlock time.
		/// </summary>
		public DateTimeOffset? UnlockTime { get; set; }

		/// <summary>
		/// Takes the internal struct by ref, so the struct is not copied for the call, and
		/// overwrites both public properties from it.
		/// </summary>
		internal void Set(ref UnlockedAchievementInternal other)
		{
			AchievementId = other.AchievementId;
			UnlockTime = other.UnlockTime;
		}
	}
}
