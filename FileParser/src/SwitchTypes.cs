/*
 * Holds a shared table that maps integer keys to lists of resource type names, and one key can
 * hold several names. Nothing in this code explains what the numbers mean.
 */
using System.Collections.Generic;

namespace FileParser
{
    public static class SwitchTypes
    {
        /// <summary>
        /// Looking up a key that is not listed, such as 1, through the indexer throws
        /// KeyNotFoundException, while TryGetValue returns false instead.
        /// </summary>
        public static Dictionary<int, List<string>> tabCounts = new Dictionary<int, List<string>>()
        {
            {2, new List<string> {
                @"ExperienceReward" }
            },
            {3, new List<string> {
                @"CommunityBuffResource",
                @"FacilitySlotBuffResource",
                @"RadioCategoryDefinition" }
            },
            {4, new List<string> {
                @"CharacterBuffResource" }
            },
            {5, new List<string> {
                @"CharacterHeroBonusResource",
                @"SiteLootExpectationEntry",
                @"ZoomModeResource" }
            },
            {8, new List<string> {
                @"CharacterVoice" }
            },
            {9, new List<string> {
                @"LeaderTypeResource" }
            },
            {14, new List<string> {
                @"CharacterTraitResource" }
            },
            {20, new List<string> {
                @"RadioCommandDefinition" }
            },
            {27, new List<string> {
                @"MeleeWeaponResource" }
            },
            {102, new List<string> {
                @"RangedWeaponResource" }
            }
        };
    }
}
