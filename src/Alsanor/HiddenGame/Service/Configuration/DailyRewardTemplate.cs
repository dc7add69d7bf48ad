/*
 * Data shapes for the daily reward JSON: a notification time of day and one entry per reward day.
 * claimed and toBeClaimed are ignored by LitJson in both directions, so they exist only as runtime
 * display state. Clone copies every field, including those flags, so a display list can be
 * renumbered and flagged without changing the loaded configuration.
 */
using System;
using System.Collections.Generic;
using Alsanor.HiddenGame.Model.Player.Progress;
using LitJson;

namespace Alsanor.HiddenGame.Service.Configuration
{
    public class DailyRewardTemplate
    {
        public DateTime notificationTime;
        public List<DailyReward> dailyRewards;
    }

    public class DailyReward : ICloneable
    {
        public int dayNumber;
        public PlayerItem item;
        public int amount;
        public bool special;
        public string specialUniqueId;

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public bool claimed;

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public bool toBeClaimed;

        public object Clone()
        {
            return new DailyReward()
            {
                dayNumber = this.dayNumber,
                item = this.item,
                amount = this.amount,
                special = this.special,
                specialUniqueId = this.specialUniqueId,
                claimed = this.claimed,
                toBeClaimed = this.toBeClaimed
            };
        }
    }
}
