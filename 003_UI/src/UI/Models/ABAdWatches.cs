/*
 * An A/B test subject that picks which reward an ad offer grants, along with a probability tied to
 * it. Init maps the RewardType parameter, compared case-insensitively against gold, plat and cons,
 * to a rift reward type. It parses ProbabilityTarget as an invariant-culture float. A missing or
 * unknown value makes Init return false, but parsing goes on, so every readable parameter is still
 * applied.
 */
using BelroLix.Domain;
using JsonFx.Json;
using System.Collections.Generic;
using UnityEngine;

namespace UI.Models
{
	[ABSubjectNameAttribute("ABAdWatches")]
	public class ABAdWatches
		: IABSubject
	{
		private const string rewardTypeParamName = "RewardType";
		private const string rewardTypeParamValueGold = "gold";
		private const string rewardTypeParamValuePlat = "plat";
		private const string rewardTypeParamValueCons = "cons";
		private const string probabilityTargettedParamName = "ProbabilityTarget";

		/// <summary>
		/// These defaults stay in place when a parameter is missing: a soft currency reward and a
		/// probability of 1.
		/// </summary>
		public RiftModel.ERiftRewardType rewardType = RiftModel.ERiftRewardType.SoftCurrency_Ad;
		public float targettedProb = 1.0f;
		
		bool IABSubject.Init(Dictionary<string, string> subjectParams, uint popBin, PersistentData persistentDb)
		{
			bool hasError = false;
			string buffer = string.Empty;
			if (subjectParams.TryGetValue(rewardTypeParamName, out buffer) )
			{
				// The ignoreCase argument is true, so "PLAT" and "Plat" both select hard currency.
				if (string.Compare(buffer, rewardTypeParamValuePlat, true) == 0)
				{
					this.rewardType = RiftModel.ERiftRewardType.HardCurrency_Ad;
				}
				else if(string.Compare(buffer, rewardTypeParamValueCons, true) == 0)
				{
					this.rewardType = RiftModel.ERiftRewardType.Consumable_Ad;
				}
				else if (string.Compare(buffer, rewardTypeParamValueGold, true) == 0)
				{
					this.rewardType = RiftModel.ERiftRewardType.SoftCurrency_Ad;
				}
				else
				{
					// An unknown reward name keeps the current reward type and only flags the
					// error.
					hasError = true;
				}
			}
			else
			{
				hasError = true;
			}

			// hasError is not checked here, so the probability is still read after a reward type
			// error.
			buffer = string.Empty;
			if (subjectParams.TryGetValue(probabilityTargettedParamName, out buffer) )
			{
				// InvariantCulture makes "0.5" parse the same way on devices whose culture uses a
				// comma as the decimal separator. On failure, TryParse writes 0 to targettedProb.
				if(!float.TryParse(buffer, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out this.targettedProb))
				{
					hasError = true;
				}
			}
			else
			{
				hasError = true;
			}

			return !hasError;
		}

		public RiftModel.ERiftRewardType GetRewardType()
		{
			return this.rewardType;
		}

		public float GetTargettedProbability()
		{
			return this.targettedProb;
		}

		override public string ToString()
		{
			return JsonWriter.Serialize(this);
		}
	}
}
