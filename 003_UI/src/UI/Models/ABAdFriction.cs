/*
 * An A/B test subject that reads from its parameters how many clicks to allow between interstitial
 * ads. Init reports failure when the ClickBetweenInts parameter is missing or is not an unsigned
 * integer. ToString serializes the public fields to JSON.
 */
using BelroLix.Domain;
using JsonFx.Json;
using System.Collections.Generic;
using UnityEngine;

namespace UI.Models
{
	[ABSubjectNameAttribute("ABAdFriction")]
	public class ABAdFriction
		: IABSubject
	{
		private const string intClicksBetweenParamName = "ClickBetweenInts";

		/// <summary>
		/// If the parameter is missing, this keeps its default of 10.
		/// </summary>
		public uint clicksBetweenInterstitials = 10;
		
		bool IABSubject.Init(Dictionary<string, string> subjectParams, uint popBin, PersistentData persistentDb)
		{
			string buffer = string.Empty;
			bool hasError = false;

			if (subjectParams.TryGetValue(intClicksBetweenParamName, out buffer) )
			{
				// uint.TryParse writes 0 to the field on failure, so a malformed value replaces
				// the default with 0 as well as making Init return false.
				if(!uint.TryParse(buffer, out this.clicksBetweenInterstitials))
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

		public uint DurationOfClicksBetweenSubsequentAds()
		{
			return clicksBetweenInterstitials;
		}

		override public string ToString()
		{
			return JsonWriter.Serialize(this);
		}
	}
}
