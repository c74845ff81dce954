/*
 * An A/B test subject for satyr ad offers whose behaviour depends on the population bin. Bin 2 is
 * the alternate group, which reads a minimum gap in minutes between offers; bins 0 and 1 read
 * minimum and maximum times instead. RestrictAdRewardOffersAB acts only for the alternate group:
 * it blocks offers while the stored restriction time is too recent, or once firstSatyrSpawned is
 * set. The restriction time lives in the PersistentData store given to Init, so Init must run
 * before satyrRestrictionDelay is used.
 */
using BelroLix.Domain;
using JsonFx.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UI.Models
{
	[ABSubjectNameAttribute("ABeCPM")]
	public class ABeCPM
		: IABSubject
	{
		private const uint ALT_BIN = 2;
		private const string k_MinParamName = "MinTimeSatyrAdOffers";
		private const string k_MaxParamName = "MaxTimeSatyrAdOffers";

		private const string k_DurationBtwParamName = "DurationBetweenOffersInMinsAlt";

		private const string k_SatyrRestrictionDelayKey = "ABeCPM_satyr_restriction_delay_key";

		private PersistentData m_PersistentDb;

		/// <summary>
		/// This runtime flag is left out of ToString's JSON, and Init never sets it.
		/// </summary>
		[JsonIgnore]
		public bool firstSatyrSpawned = false;

		public float minTimeSatyrAdOffers = 0;
		public float maxTimeSatyrAdOffers = 0;

		public int durationBetweenOffersInMinAlt = 0;
		public bool altTest = false;

		bool IABSubject.Init(Dictionary<string, string> subjectParams, uint popBin, PersistentData persistentDb)
		{
			this.m_PersistentDb = persistentDb;

			bool hasError = false;

			// For example, popBin 1 goes on to the min/max branch, 2 selects the alternate test,
			// and 3 returns false before any parameter is read.
			if (popBin == ALT_BIN)
			{
				this.altTest = true;
			}
			else if (popBin < 0 || popBin >= ALT_BIN)
			{
				return false;
			}


			if (!altTest)
			{
				string buffer = string.Empty;
				if (subjectParams.TryGetValue(k_MinParamName, out buffer)) //get min
				{
					// This overload parses with the current culture, and a failed parse leaves the
					// field at 0.
					if (!float.TryParse(buffer, out this.minTimeSatyrAdOffers))
					{
						hasError = true;
					}
				}
				else
				{
					hasError = true;
				}
				buffer = string.Empty;
				if (subjectParams.TryGetValue(k_MaxParamName, out buffer)) //get max
				{
					if (!float.TryParse(buffer, out this.maxTimeSatyrAdOffers))
					{
						hasError = true;
					}
				}
				else
				{
					hasError = true;
				}
			}
			else
			{
				string buffer = string.Empty;
				if (subjectParams.TryGetValue(k_DurationBtwParamName, out buffer)) //get duration
				{
					if (!int.TryParse(buffer, out this.durationBetweenOffersInMinAlt))
					{
						hasError = true;
					}
				}
				else
				{
					hasError = true;
				}
			}

			return !hasError;
		}

		[JsonIgnore]
		public DateTime satyrRestrictionDelay
		{
			get
			{
				// Returns DateTime.MinValue when nothing has been stored, which makes the elapsed
				// time very large, so the delay check passes.
				return this.m_PersistentDb.GetValue (k_SatyrRestrictionDelayKey, DateTime.MinValue);
			}
			set
			{
				this.m_PersistentDb.SetValue(k_SatyrRestrictionDelayKey, value);
			}
		}

		public float MinTimeBetweenSatyrAdsAB()
		{
			return this.minTimeSatyrAdOffers;
		}

		public float MaxTimeBetweenSatyrAdsAB()
		{
			return this.maxTimeSatyrAdOffers;
		}

		public bool RestrictAdRewardOffersAB()
		{
			if (altTest)
			{
				// For example, with durationBetweenOffersInMinAlt at 30 and a time stored 10
				// minutes ago, 600 seconds is less than 1800, so offers are restricted. At 31
				// minutes they are allowed unless firstSatyrSpawned is true.
				if ((DateTime.UtcNow - satyrRestrictionDelay).TotalSeconds < durationBetweenOffersInMinAlt * 60 || firstSatyrSpawned)
				{
					return true;
				}
			}
			// Bins other than the alternate one are never restricted here.
			return false;
		}

		override public string ToString()
		{
			return JsonWriter.Serialize(this);
		}
	}
}
