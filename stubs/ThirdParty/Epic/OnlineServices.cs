// Stand-in for the Epic Online Services C# SDK (namespace Epic.OnlineServices): the few types that
// the game's own slice of the SDK (src/Epic/OnlineServices/Achievements/Achievements.cs) builds on.
using System;

namespace Epic.OnlineServices
{
    /// <summary>The id of a user of the game's services.</summary>
    public sealed class ProductUserId
    {
    }

    /// <summary>A string as the SDK passes it.</summary>
    public sealed class Utf8String
    {
        private readonly string value;

        public Utf8String(string value)
        {
            this.value = value;
        }

        public override string ToString() { return value; }
    }
}

namespace Epic.OnlineServices.Achievements
{
    /// <summary>The SDK's record of an unlocked achievement, copied by UnlockedAchievement.Set.</summary>
    public struct UnlockedAchievementInternal
    {
        public Utf8String AchievementId { get; set; }

        public DateTimeOffset? UnlockTime { get; set; }
    }
}
