/*
 * Turns game models and data assets into the view-data structs that the menu and gameplay views
 * display. Numbers are formatted with NumberStringGenerator, and text templates are localized with
 * TextLocalizationHelper.ExpandLocPlaceholders before values are put into them. The hero overload
 * builds its skill list by calling the SkillModel overload once for each skill, in list order. The
 * era conversion gathers the enemy prefabs from every enemy and boss list into one list with
 * duplicates removed.
 */
using System;
using System.Collections.Generic;
using HfxLocalization.UI;

using UI.Models;
using UI.Views;
using Data;

namespace Extensions
{
	public static class ModelToViewExtensions
	{
		/// <summary>
		/// Fills the hero menu header from the hero model and adds one item per entry in
		/// heroSkillModelList. softCurrency is the player's balance, passed in separately and only
		/// formatted here.
		/// </summary>
		public static HeroMenuView.ViewData ModelToView (this HeroModel model, MenuModel.EDenomination denomination,
		                                          List<SkillModel> heroSkillModelList, double softCurrency)
		{
			HeroMenuView.ViewData viewData = new HeroMenuView.ViewData ();
			viewData.heroViewData.nextLevelCost = NumberStringGenerator.GetString (model.nextLevelCost);				
			// The template is localized first and then gets the formatted tap damage gain, so the
			// number is inserted after placeholder expansion.
			viewData.heroViewData.bonusAdded = 
				String.Format (TextLocalizationHelper.ExpandLocPlaceholders ("+{0} $[463]"), 
				               NumberStringGenerator.GetString (model.tapDmgAdded));
			viewData.heroViewData.level = model.level;
			viewData.heroViewData.info = NumberStringGenerator.GetString (model.tapDamage);
			viewData.canAfford = model.canAfford;
			// Critical chance and damage are stored as fractions and shown as percentages: a
			// criticalChance of 0.25 becomes "25%". Plain ToString here does no rounding, unlike
			// the NumberStringGenerator fields.
			viewData.critChance = (100 * model.criticalChance).ToString () + "%";
			viewData.critDamage = (100 * model.criticalDamage).ToString () + "%";
			viewData.softCurrency = NumberStringGenerator.GetString(softCurrency);
			viewData.tapDmg = NumberStringGenerator.GetString (model.tapDamage);
			MainHeroProgressSkillData data = model.GetNextSkill ();
			// When GetNextSkill returns null, the bonus label is left empty instead of reading
			// effectAmount from a missing object.
			viewData.nextSkillBonus = (data != null) ? (NumberStringGenerator.GetString (100 * data.effectAmount) + "%") : string.Empty;
			viewData.unlockPercentage = model.GetSkillProgress ();
			// The enum's integer value is printed as the multiplier, so a member with value 10
			// shows "x10". The max member shows "Max" instead of its number.
			viewData.denomination = (denomination != MenuModel.EDenomination.max) ? "x" + ((int)denomination).ToString () : "Max";
			viewData.skillViewDataList = new List<HeroMenuItemView.ViewData> ();
			foreach (var item in heroSkillModelList) 
			{
				viewData.skillViewDataList.Add (ModelToView (item));
			}
			return viewData;
		}

		public static HeroMenuItemView.ViewData ModelToView (this SkillModel model)
		{
			HeroMenuItemView.ViewData viewData = new HeroMenuItemView.ViewData ();
			viewData.itemName = model.skillName;
			viewData.level = model.level;
			// AutoTap skills put their bonus into the template as is. Every other effect stores a
			// fraction and multiplies it by 100, so a currentBonus of 0.5 fills the template as
			// 50. Locked skills show startingBonus instead of currentBonus.
			if (model.skillData.skillEffect == SkillData.ESkillEffect.AutoTap) {
				viewData.info = 
				string.Format (TextLocalizationHelper.ExpandLocPlaceholders (model.info), 
				               (!model.isUnlocked) ? model.skillData.startingBonus : model.currentBonus);
			} else {
				viewData.info = 
				string.Format (TextLocalizationHelper.ExpandLocPlaceholders (model.info), 
				               (!model.isUnlocked) ? 100*model.skillData.startingBonus : 100 * model.currentBonus);
			}
			viewData.canAfford = model.canAfford;
			// A locked skill reuses the same two fields for its unlock price (baseCost scaled by
			// upgradeCostReduction) and its unlockLevel. An unlocked skill uses them for its
			// upgrade cost and its per-level bonus as a percentage.
			if (model.isUnlocked) {
				viewData.nextLevelCost = NumberStringGenerator.GetString (model.nextLevelCost);
				viewData.bonusAdded = NumberStringGenerator.GetString (100 * model.bonusIncrement);
			} else {
				viewData.nextLevelCost = NumberStringGenerator.GetString (model.baseCost * model.upgradeCostReduction);
				viewData.bonusAdded = model.unlockLevel.ToString ();
			}

			return viewData;
		}

		/// <summary>
		/// health arrives already formatted by the caller. The name is the first nameAndEraList
		/// entry whose era matches, or null if none match. Mini bosses use their own scale and
		/// position fields.
		/// </summary>
		public static GameplayView.EnemyViewData DataToView (this EnemyData data, string health, string era, bool isMiniBoss)
		{
			return new GameplayView.EnemyViewData () {
				enemyId = data.GetInstanceID (),
				enemyName = (from x in data.nameAndEraList where x.era == era select x.enemyName).FirstOrDefault (),
				enemyHealth = health,
				enemyScale = (!isMiniBoss)? data.enemyScale : data.miniBossScale,
				enemyPosition = (!isMiniBoss)? data.enemyPosition : data.miniBossPosition
			};
		}

		public static GameplayView.EraViewData DataToView (this EraData data)
		{
			GameplayView.EraViewData viewData = new GameplayView.EraViewData ();
			viewData.bgSkySprite = data.background;
			viewData.bgMat = data.bkgMaterial;
			viewData.bgGroundSprite = data.ground;
			viewData.costumeSuffix = data.costumeAndEnemyNameTags;
			// A HashSet merges the five enemy lists, the boss list and the GoldenFleeceEnemy
			// model, so a prefab shared between lists appears only once in enemyObjList. The set
			// does not keep the order the prefabs were added in.
			HashSet<UnityEngine.GameObject> globalList = new HashSet<UnityEngine.GameObject> ();
			globalList.UnionWith(from x in data.enemyDataList1 select x.model);
			globalList.UnionWith (from x in data.enemyDataList2 select x.model);
			globalList.UnionWith (from x in data.enemyDataList3 select x.model);
			globalList.UnionWith (from x in data.enemyDataList4 select x.model);
			globalList.UnionWith (from x in data.enemyDataList5 select x.model);
			globalList.UnionWith (from x in data.bossData select x.model);

			globalList.Add (data.GoldenFleeceEnemy.model);
			viewData.enemyObjList = globalList.ToList<UnityEngine.GameObject> ();
			// The final boss stays out of enemyObjList and is passed on its own with its position
			// and scale.
			viewData.finalBoss = data.finalBossData.model;
			viewData.finalBossPosition = data.finalBossData.bossPosition;
			viewData.finalBossScale = data.finalBossData.bossScale;
			return viewData;
		}

		/// <summary>
		/// The buff amount is a fraction shown as a percentage with decimals: a buffAmount of 0.25
		/// fills the skill text as 25.
		/// </summary>
		public static SidekickSkillView.ViewData ModelToView (this SidekickSkillModel model)
		{
			return new SidekickSkillView.ViewData () {
				skillName = model.skillName,
				unlockLevel = model.unlockLevel,
				image = model.skillGraphic,
				isUnlocked = model.isUnlocked,
				skillInfo = 
				string.Format (TextLocalizationHelper.ExpandLocPlaceholders (model.skillData.info), 
				               NumberStringGenerator.GetStringWithDecimals (100 * model.buffAmount))
			};
		}
	}
}
