/*
 * Holds one time-limited bonus for a quest, identified by quest type and number, with a bonus
 * kind, a float value and an expiry. Its display text fills a format, looked up by bonus kind,
 * with the value. Its remaining-time text is built the same way as QuestData's free pass text.
 */
using System;
using UnityEngine;

namespace Share
{
    [Serializable]
    public class QuestBonusData
    {
        [SerializeField]
        private QUEST_TYPE mQuestType;

        [SerializeField]
        private int mNo;

        [SerializeField]
        private QUEST_BONUS_TYPE mBonusType;

        [SerializeField]
        private float mBonusValue;

        [SerializeField]
        private ShareTime mExpiration;

        public QuestBonusData(QUEST_TYPE type, int no, QUEST_BONUS_TYPE bonus, float value, DateTime expiration)
        {
            mQuestType = type;
            mNo = no;
            mBonusType = bonus;
            mBonusValue = value;
            mExpiration = new ShareTime(expiration);
        }

        public QUEST_TYPE questType
        {
            get { return mQuestType; }
        }

        public int no
        {
            get { return mNo; }
        }

        public QUEST_BONUS_TYPE bonusType
        {
            get { return mBonusType; }
        }

        public float bonusValue
        {
            get { return mBonusValue; }
        }

        public DateTime expiration
        {
            // Reads a null mExpiration as ShareTime.UTC_BASE.
            get { return null != mExpiration? mExpiration.ToDateTime() : ShareTime.UTC_BASE; }
        }

        /// <summary>
        /// Subtracts ShareTime.UTC_BASE from the expiry and never goes below zero; with no expiry
        /// stored, it is zero.
        /// </summary>
        public System.TimeSpan span
        {
            get
            {
                System.TimeSpan span = System.TimeSpan.Zero;
                if (null != mExpiration)
                {
                    span = mExpiration.ToDateTime() - ShareTime.UTC_BASE;
                    if (span < System.TimeSpan.Zero)
                        span = System.TimeSpan.Zero;

                }
                return span;
            }
        }

        public string format
        {
            get { return QuestParameterData.GetQuestBonusText(bonusType); }
        }

        public string content
        {
            // Formats the value with one decimal in the current culture, for example 1.5f as "1.5"
            // and 2f as "2.0", and passes it as argument 0 to the format.
            get { return string.Format(format, bonusValue.ToString("F1")); }
        }

        public string descExpiration
        {
            get
            {
                if (span <= System.TimeSpan.Zero)
                    return "あと 0 分";

                string[] format = null;
                format = new string[]
                {
                    "{0} 日",
                    "{1} 時間 {2} 分",
                    "{2} 分",
                    "1 分",
                };

                return string.Format("あと {0}", ShareUtils.ToTimeString(span, format));
            }
        }

        public QuestBonusData Clone()
        {
            // Passes the expiration DateTime, so the clone builds its own ShareTime instead of
            // sharing this one. A null expiry comes back as one built from ShareTime.UTC_BASE.
            return new QuestBonusData(this.mQuestType, this.mNo, this.mBonusType, this.mBonusValue, this.expiration);
        }
    }
}
