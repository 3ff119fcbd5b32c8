/*
 * Parses one news entry from a server dictionary: id, stereotype, titles in two languages and a
 * list of content cells, each with an action code, image and link. Start and end arrive as seconds
 * left from now; the constructor turns each into a Unix time, through AddSecondsClamped from
 * DateTime.Now, and into a point on Unity's unscaled clock, so callers can compare them with
 * either clock. Title and SubTitle pick the English text on every read when the current language
 * is en_us, so a language switch needs no rebuild.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;

namespace Ixvirex
{
    public class NewsData
    {
        #region //==== vars ====
        private string  mId = null;
        private int     mStereoType = 0;
        private float   mStartTime = 0f;
        private float   mEndTime = 0f;
        private double  mStartUnixTime = 0d;
        private double  mEndUnixTime = 0d;
        //=== 這兩種是貼header. ===
        private string  mTitle = null;
        private string  mSubTitle = null;
        private string  mEngTitle = null;
        private string  mEngSubTitle = null;
        private readonly List<NewsContent> mContents = new List<NewsContent>();
        #endregion

        #region //==== Ctor ====
        public NewsData(Dictionary<string, object> dict)
        {
            float unscaledTime = UnityEngine.Time.unscaledTime;
            mId = ObjectUtility.GetStringValue(dict, "id", string.Empty);
            mStereoType = ObjectUtility.GetIntValue(dict, "stereotype", 0);
            // Absent keys default to float.MaxValue for start and float.MinValue for end, which
            // AnalyseSecondsClamped maps to DateTime.MaxValue and DateTime.MinValue.
            mStartTime = ObjectUtility.GetFloatValue(dict, "start_timeleft", float.MaxValue);
            mEndTime = ObjectUtility.GetFloatValue(dict, "end_timeleft", float.MinValue);
            mStartUnixTime = Utility.GetUnixTime(AddSecondsClamped(DateTime.Now, mStartTime));
            mEndUnixTime = Utility.GetUnixTime(AddSecondsClamped(DateTime.Now, mEndTime));
            // Adding Time.unscaledTime, captured once at the top, turns seconds left into an
            // absolute time: 30 seconds left at unscaled time 100 gives 130.
            mStartTime += unscaledTime;
            mEndTime += unscaledTime;
            mTitle = ObjectUtility.GetStringValue(dict, "title", string.Empty);
            mSubTitle = ObjectUtility.GetStringValue(dict, "subtitle", string.Empty);
            mEngTitle  = ObjectUtility.GetStringValue(dict, "title_en", string.Empty);
            mEngSubTitle = ObjectUtility.GetStringValue(dict, "subtitle_en", string.Empty);
            //=== 基本有圖欄位 ===
            var dataListObj = ObjectUtility.GetListValue(dict, "column_data", null);
            if(dataListObj != null)
            {
                mContents.Clear();
                for(int i=0; i<dataListObj.Count; ++i)
                {
                    // The constructor's dict parameter is reused here for each cell, so every read
                    // of the entry itself must come before this loop.
                    dict = ObjectUtility.GetDictionaryValue(dataListObj, i, null);
                    if(dict != null)
                    {
                        // A cell without "action" gets -1, which matches no ActionEventType
                        // member.
                        mContents.Add(new NewsContent() {
                            action =        ObjectUtility.GetIntValue(dict, "action", -1),
                            img_url =       ObjectUtility.GetStringValue(dict, "img", string.Empty),
                            target_url =    ObjectUtility.GetStringValue(dict, "url", string.Empty)
                        });
                    }
                }
            }
            else { DebugHelper.LogErrorFormat("最新消息[{0}]沒有欄位資料(column_data)", mId); }
        }

        private static DateTime AddSecondsClamped(DateTime baseTime, double seconds)
        {
            // DateTime.AddSeconds throws when the result leaves DateTime's range, so the span to
            // each bound is checked first; float.MaxValue seconds exceeds that span and gives
            // DateTime.MaxValue.
            if (seconds >= (DateTime.MaxValue - baseTime).TotalSeconds) return DateTime.MaxValue;
            if (seconds <= (DateTime.MinValue - baseTime).TotalSeconds) return DateTime.MinValue;
            return baseTime.AddSeconds(seconds);
        }
        #endregion

        #region //==== Properties ====
        public string Id { get { return mId; } }
        public int StereoType { get { return mStereoType; } }
        public float StartTime { get { return mStartTime; } }
        public float EndTime { get { return mEndTime; } }
        public double StartUnixTime { get { return mStartUnixTime; } }
        public double EndUnixTime { get { return mEndUnixTime; } }
        public string Title { get { return Localization.CurrentLanguage == LanguageType.en_us.ToString() ? mEngTitle : mTitle; } }
        public string SubTitle { get { return Localization.CurrentLanguage == LanguageType.en_us.ToString() ? mEngSubTitle : mSubTitle; } }
        public List<NewsContent> Contents { get { return mContents; } }
        #endregion

        public class NewsContent
        {
            public int action;
            public string img_url;
            public string target_url;

            /// <summary>
            /// What a click on the content does; the values are the server's action codes.
            /// </summary>
            public enum ActionEventType
            {
                /// <summary>
                /// No explicit values, so None is 0 and DirectPurchase 6; inserting or reordering
                /// members shifts the codes.
                /// </summary>
                None,
                Jump_Link,
                GotoStore,
                BuyDiamond,
                GotoMatch5Game,
                Webview,
                DirectPurchase,
            }
        }
    }
}
