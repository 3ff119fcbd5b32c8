/*
 * Decides whether an outgoing chat message is spam by comparing it with a sliding list of recent
 * messages and their send times. IsSpam records each message and first rejects an exact repeat of
 * the previous one sent within the period. It then trims the list by count and age, and sends
 * short messages to an averaged similarity test and long ones to a per-sample test that also
 * compares the reversed text. Similarity is the share of equal characters at equal positions over
 * the shorter length.
 */
using System.Collections.Generic;
using static Ixvirex.Tools;
using UnityEngine;

namespace Ixvirex.UI.Lobby.Chat
{
	/// <summary>
	/// 判斷洗板模式
	/// </summary>
	public class SpamModel
	{
		/// <summary> 取樣數(<12) </summary>
		private const int SAMPLE_MAX_COUNT		= 12;
		/// <summary> 判斷洗板數(秒) </summary>
		private const int SEND_PERIOD_SECONDS	= 60;
		/// <summary> 短句長度(<=) </summary>
		private const int SHORT_WORDS_LENGTH	= 6;
		/// <summary> 開始檢查(>=) </summary>
		private const int SAMPLES_START_CHECK	= 4;
		/// <summary> 相似率(>=) </summary>
		private const float SHORT_WORDS_SIMILARITY		= 0.9f;
		private const float LONG_WORDS_SIMILARITY		= 0.6f;
		
		/// <summary>
		/// Running averages of similar scores: the first qualifying score is stored as is, and each
		/// later one is averaged with the stored value.
		/// </summary>
		private float mAverageSimilarity;
		private float mAverageReversingSimilarity;
		private List<SampleData> mSampleList	= new List<SampleData>();

		public SpamModel()
		{
		}
		
		public bool IsSpam(string _msg)
		{
			// Half-width and full-width spaces are removed, so padding with spaces does not change
			// the comparison.
			_msg = _msg.Replace(" ", string.Empty).Replace("　", string.Empty);
			long now = TimeTool.ConvertToUnixTime(System.DateTime.UtcNow);
			
			// The new message is recorded before any check, so a message judged spam still becomes
			// a sample.
			mSampleList.Add(new SampleData(now, _msg));
			int sampleCount = mSampleList.Count;
			
			if(sampleCount == 1)
			{
				return false;
			}

			SampleData data = mSampleList[sampleCount - 2];
			
			// An exact repeat of the previous message within SEND_PERIOD_SECONDS is spam, whatever
			// its length.
			if(data.Message == _msg && now - data.Time < SEND_PERIOD_SECONDS)		// 與最後一句相同，直接洗版
			{
				return true;
			}
			
			// Keeps at most 11 samples after the new one is added, by dropping the oldest.
			if(sampleCount >= SAMPLE_MAX_COUNT)
			{
				mSampleList.RemoveRange(0, 1);
			}
			
			sampleCount = mSampleList.Count;
			
			long startTime = mSampleList[0].Time;
			
			// The allowed age grows with the sample count: with 5 samples the oldest is dropped
			// once it is more than 300 s old. Only one sample is dropped per call.
			if(now - startTime > SEND_PERIOD_SECONDS * sampleCount)
			{
				mSampleList.RemoveRange(0, 1);
			}
			
			sampleCount = mSampleList.Count;
			
			if(sampleCount == 1)
			{
				return false;
			}
			
			// Short messages are only judged once at least SAMPLES_START_CHECK samples exist; long
			// messages are judged at any count of 2 or more.
			if(_msg.Length <= SHORT_WORDS_LENGTH && sampleCount >= SAMPLES_START_CHECK)
			{
				return IsSpamForShortMessage(_msg, sampleCount);
			}
			else if(_msg.Length > SHORT_WORDS_LENGTH)
			{
				return IsSpamForLongMessage(_msg, sampleCount);
			}
			
			return false;
		}
		
		private bool IsSpamForLongMessage(string _msg, int _sampleCount)
		{
			// The loop stops before the last sample, which is the message itself; earlier samples
			// of short length are skipped.
			for(int i = 1; i <= _sampleCount - 1; i++)
			{
				string sample = mSampleList[i - 1].Message;
				
				if(sample.Length <= SHORT_WORDS_LENGTH)
				{
					continue;
				}
				
				float percent = GetSimilarity(sample, _msg) ;
				
				if(IsSimilar(percent))
				{
					return true;
				}
				
				percent = GetReverseSimilarity(sample, _msg);
				
				if(IsSimilarForReverse(percent))
				{
					return true;
				}
			}
			
			return false;
		}
		
		private bool IsSpamForShortMessage(string _msg, int _sampleCount)
		{
			float totalPercent	= 0;
			int total			= 0;
			
			// The average includes the message itself, which scores 1. For "hahaha" against
			// "hahaha", "hahah" and "hehehe" the scores are 1, 1, 1 and 0.5, giving 0.875, which
			// is below 0.9, so the message is not spam.
			for(int i = 1; i <= _sampleCount; i++)
			{
				string sample = mSampleList[i - 1].Message;
				totalPercent	+= GetSimilarity(sample, _msg);
				total++;
			}
			
			if(total < SAMPLES_START_CHECK)
			{
				return false;
			}
			
			float percent = totalPercent / total;
			return percent >= SHORT_WORDS_SIMILARITY;
		}
		
		private bool IsSimilar(float _similarPercent)
		{
			if(_similarPercent >= LONG_WORDS_SIMILARITY)
			{
				if(mAverageSimilarity == 0)
				{
					mAverageSimilarity = _similarPercent;
				}
				else
				{
					mAverageSimilarity = (mAverageSimilarity + _similarPercent) * 0.5f;
				}
				
				return true;
			}
			
			return false;
		}
		
		private bool IsSimilarForReverse(float _similarPercent)
		{
			if(_similarPercent >= LONG_WORDS_SIMILARITY)
			{
				if(mAverageReversingSimilarity == 0)
				{
					mAverageReversingSimilarity = _similarPercent;
				}
				else
				{
					mAverageReversingSimilarity = (mAverageReversingSimilarity + _similarPercent) * 0.5f;
				}
				
				return true;
			}
			
			return false;
		}
		
		private float GetReverseSimilarity(string _sample, string _msg)
		{
			// Reversing catches the same text sent backwards: "abcdefg" against the message
			// "gfedcba" scores 1.
			string msg = _String.ReverseString(_msg);
			return GetSimilarity(_sample, msg);
		}
		
		private float GetSimilarity(string _sample, string _msg)
		{
			int similar = 0;
			
			int sampleLength= _sample.Length;
			int msgLength	= _msg.Length;
			int minLength = Mathf.Min(sampleLength, msgLength);
			
			// Positions are compared only up to the shorter length: "abcdefgh" against "abcdxfgh"
			// gives 7/8 = 0.875.
			for(int i = 1; i <= minLength; i++)
			{
				string sampleWords	= _sample.Substring(i - 1, 1);
				string msgWords		= _msg.Substring(i - 1, 1);
				
				if(sampleWords == msgWords)
				{
					similar++;
				}
			}
			
			// An empty string on either side gives 0 instead of dividing by zero.
			if(minLength != 0)
			{
				float percent = System.Convert.ToSingle(similar) / System.Convert.ToSingle(minLength);
				
				return percent;
			}
			
			return 0;
		}
	}

	internal class SampleData
	{
		public long Time		{ get; private set; }
		public string Message	{ get; private set; }
		
		public SampleData(long _time, string _msg)
		{
			Time	= _time;
			Message = _msg;
		}
	}
}
