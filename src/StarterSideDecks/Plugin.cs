/*
 * Registers custom abilities and cards for the card game as a BepInEx plugin, then defines the
 * ability behaviours those cards use. Awake runs RegisterAbilites before RegisterCards because
 * each behaviour class keeps its registered id in a static field, and the card definitions read
 * those fields when they attach abilities. Cards also carry string extended properties:
 * HatchIntoCard is read back by HatchAbility, while the CSD-prefixed keys are only written here.
 * Most behaviours share one pattern: copy the card's copyable mods onto a target CardInfo, then
 * call TransformIntoCard. Several triggers find a qualifying card by scanning player slots 0 to 3
 * in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using UnityEngine;
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.Helpers;


namespace StarterSideDecks
{
	/// <summary>
	/// Both dependencies are hard. The CustomSideDeck attribute passes no flags, and BepInEx then
	/// defaults to a hard dependency.
	/// </summary>
	[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
	[BepInDependency("cyantist.inscryption.api", BepInDependency.DependencyFlags.HardDependency)]
	[BepInDependency("galrafen.inscryption.CustomSideDeck")]
	public class Plugin : BaseUnityPlugin
	{
		/// <summary>
		/// Besides identifying the plugin, the GUID prefixes every registered card name, as the
		/// lookups of PluginGuid + "_RingWormEgg" and PluginGuid + "_MantisGodEgg" show. Changing
		/// it renames those cards, and every string built from it has to stay in step.
		/// </summary>
		private const string PluginGuid = "galrafen.inscryption.StarterSideDecks";
		private const string PluginName = "StarterSideDecks";
		private const string PluginVersion = "1.0.0";

		/// <summary>
		/// The order matters. RegisterCards reads the static ability ids that RegisterAbilites
		/// assigns, and cards registered first would receive default(Ability) values instead.
		/// </summary>
		private void Awake()
		{			
			RegisterAbilites();
			RegisterCards();

			Logger.LogInfo($"Loaded {PluginName}!");
		}

		/// <summary>
		/// Each AbilityManager.New call returns an AbilityInfo whose generated id is copied into
		/// the matching behaviour's static field. Until that copy happens, the behaviour's Ability
		/// property returns the default enum value.
		/// </summary>
		private static void RegisterAbilites()
		{
			//Struggling Sacrifice
			AbilityInfo info1 = AbilityManager.New(PluginGuid, "Struggling Sacrifice", "When [creature] is sacrificed, it deals damage equal to its attack power to its owner.", typeof(StrugglingSacrificeAbility), "ability_StrugglingSacrifice.png");
			// Screaming Goat lists this ability twice, and that relies on the ability being marked
			// stackable.
			info1.canStack = true;
			info1.pixelIcon = TextureHelper.GetImageAsSprite("pixelability_StrugglingSacrifice.png", TextureHelper.SpriteType.PixelAbilityIcon);
			info1.powerLevel = 0;
			// Part1Rulebook lists the ability in the first act's rulebook.
			info1.AddMetaCategories(new AbilityMetaCategory[1] { AbilityMetaCategory.Part1Rulebook });
			StrugglingSacrificeAbility.ability = info1.ability;
			
			//Fledgling Ant
			AbilityInfo info2 = AbilityManager.New(PluginGuid, "Fledgling Ant", "If there is an Ant Queen on its owner's side of the board, [creature] will grow into a more powerful form after 1 turn on the board.", typeof(FledglingAntAbility), "ability_FledglingAnt.png");
			info2.pixelIcon = TextureHelper.GetImageAsSprite("pixelability_FledglingAnt.png", TextureHelper.SpriteType.PixelAbilityIcon);
			info2.powerLevel = 1;
			info2.AddMetaCategories(new AbilityMetaCategory[1] { AbilityMetaCategory.Part1Rulebook });
			FledglingAntAbility.ability = info2.ability;
			
			//Hatch
			AbilityInfo info3 = AbilityManager.New(PluginGuid, "Hatch", "At the beginning of your turn or when it perishes, [creature] will hatch into the creature inside.", typeof(HatchAbility), "ability_Hatch.png");
			info3.pixelIcon = TextureHelper.GetImageAsSprite("pixelability_Hatch.png", TextureHelper.SpriteType.PixelAbilityIcon);
			info3.powerLevel = 3;
			info3.AddMetaCategories(new AbilityMetaCategory[1] { AbilityMetaCategory.Part1Rulebook });
			HatchAbility.ability = info3.ability;
			
			//Short-Lived
			AbilityInfo info4 = AbilityManager.New(PluginGuid, "Short-Lived", "At the beginning of your turn, [creature] perishes.", typeof(ShortLivedAbility), "ability_ShortLived.png");
			info4.pixelIcon = TextureHelper.GetImageAsSprite("pixelability_ShortLived.png", TextureHelper.SpriteType.PixelAbilityIcon);
			info4.powerLevel = 0;
			info4.AddMetaCategories(new AbilityMetaCategory[1] { AbilityMetaCategory.Part1Rulebook });
			ShortLivedAbility.ability = info4.ability;
			
			//Awaken Deity
			SpecialTriggeredAbilityManager.FullSpecialTriggeredAbility info5 = SpecialTriggeredAbilityManager.Add(PluginGuid, "Awaken Deity", typeof(AwakenDeityAbility));
			AwakenDeityAbility.ability = info5.Id;
		}
		
		/// <summary>
		/// Each card is created with internal name, display name, attack and health, then
		/// configured through the fluent helpers. Side-deck cards are marked with CSDIsSideDeck, a
		/// CSDSideDeckType and a CSDNumCards count, all stored as strings.
		/// </summary>
		private static void RegisterCards()
		{
			//Screaming Goat
			CardInfo card1 = CardManager.New(PluginGuid, "ScreamingGoat", "Screaming Goat", 1, 1)
				.AddAbilities(Ability.StrafeSwap, StrugglingSacrificeAbility.ability, StrugglingSacrificeAbility.ability)
				.AddTribes(Tribe.Hooved);
			card1.temple = CardTemple.Nature;
			// The tail is fetched by its base-game card name, so that card must already be loaded
			// when this runs.
			card1.SetTail(CardLoader.GetCardByName("Tail_Furry"));
			card1.SetPortrait("portrait_ScreamingGoat.png");
			card1.SetPixelPortrait("pixelportrait_ScreamingGoat.png");
			
			// With SetCount the side deck is this one card repeated CSDNumCards times, four
			// Screaming Goats here.
			card1.SetExtendedProperty("CSDIsSideDeck", "true");
			card1.SetExtendedProperty("CSDSideDeckType", "SetCount");
			card1.SetExtendedProperty("CSDNumCards", "4");
			
			//Ant Larva
			CardInfo card2 = CardManager.New(PluginGuid, "AntLarva", "Ant Larva", 0, 1)
				.AddAbilities(FledglingAntAbility.ability)
				.AddTribes(Tribe.Insect)
				.AddTraits(Trait.Pelt);
			card2.temple = CardTemple.Nature;
			card2.SetTail(CardLoader.GetCardByName("Tail_Insect"));
			card2.SetPortrait("portrait_AntLarva.png");
			card2.SetPixelPortrait("pixelportrait_AntLarva.png");
			
			card2.SetExtendedProperty("CSDIsSideDeck", "true");
			card2.SetExtendedProperty("CSDSideDeckType", "SetCount");
			card2.SetExtendedProperty("CSDNumCards", "8");
			
			//Awakened Egg
			CardInfo card3 = CardManager.New(PluginGuid, "MantisGodEgg", "Awakened Egg", 0, 1)
				.AddAbilities(HatchAbility.ability)
				.AddTribes(Tribe.Insect);
			card3.temple = CardTemple.Nature;
			card3.SetTail(CardLoader.GetCardByName("Tail_Insect"));
			card3.SetPortrait("portrait_UnidentifiedEgg.png");
			card3.SetEmissivePortrait("portrait_MantisGodEgg_emission.png");
			card3.AddAppearances(CardAppearanceBehaviour.Appearance.GBCPlayerCard);
			card3.SetPixelPortrait("pixelportrait_UnidentifiedEgg.png");
			
			card3.SetExtendedProperty("HatchIntoCard", "MantisGod");
			
			//Unidentified Egg (Mantis)
			CardInfo card4 = CardManager.New(PluginGuid, "MantisEgg", "Unidentified Egg", 0, 1)
				.AddAbilities(HatchAbility.ability)
				.AddTribes(Tribe.Insect)
				.AddSpecialAbilities(AwakenDeityAbility.ability);
			card4.temple = CardTemple.Nature;
			card4.SetTail(CardLoader.GetCardByName("Tail_Insect"));
			card4.SetPortrait("portrait_UnidentifiedEgg.png");
			card4.SetPixelPortrait("pixelportrait_UnidentifiedEgg.png");
			
			card4.SetExtendedProperty("HatchIntoCard", "Mantis");
			
			//Unidentified Egg (Ring Worm)
			CardInfo card5 = CardManager.New(PluginGuid, "RingWormEgg", "Unidentified Egg", 0, 1)
				.AddAbilities(HatchAbility.ability)
				.AddTribes(Tribe.Insect);
			card5.temple = CardTemple.Nature;
			card5.SetTail(CardLoader.GetCardByName("Tail_Insect"));
			card5.SetPortrait("portrait_UnidentifiedEgg.png");
			card5.SetPixelPortrait("pixelportrait_UnidentifiedEgg.png");
			
			card5.SetExtendedProperty("HatchIntoCard", "RingWorm");
			card5.SetExtendedProperty("CSDIsSideDeck", "true");
			// The Advanced type lists each card by full registered name rather than repeating one
			// card. Four Ring Worm eggs plus three Mantis eggs give seven entries, which matches
			// CSDNumCards.
			card5.SetExtendedProperty("CSDSideDeckType", "Advanced");
			card5.SetExtendedProperty("CSDNumCards", "7");
			card5.SetExtendedProperty("CSDCard1", PluginGuid + "_RingWormEgg");
			card5.SetExtendedProperty("CSDCard2", PluginGuid + "_RingWormEgg");
			card5.SetExtendedProperty("CSDCard3", PluginGuid + "_RingWormEgg");
			card5.SetExtendedProperty("CSDCard4", PluginGuid + "_RingWormEgg");
			card5.SetExtendedProperty("CSDCard5", PluginGuid + "_MantisEgg");
			card5.SetExtendedProperty("CSDCard6", PluginGuid + "_MantisEgg");
			card5.SetExtendedProperty("CSDCard7", PluginGuid + "_MantisEgg");
			
			//Minnow
			CardInfo card6 = CardManager.New(PluginGuid, "Minnow", "Minnow", 0, 1)
				.AddAbilities(Ability.Submerge);
			card6.temple = CardTemple.Nature;
			card6.SetPortrait("portrait_Minnow.png");
			card6.SetPixelPortrait("pixelportrait_Minnow.png");
			
			card6.SetExtendedProperty("CSDIsSideDeck", "true");
			card6.SetExtendedProperty("CSDSideDeckType", "SetCount");
			card6.SetExtendedProperty("CSDNumCards", "12");
			
			//Fruit Fly
			CardInfo card7 = CardManager.New(PluginGuid, "FruitFly", "Fruit Fly", 0, 1)
				.AddAbilities(Ability.Flying, ShortLivedAbility.ability)
				.AddTribes(Tribe.Insect);
			card7.temple = CardTemple.Nature;
			card7.SetPortrait("portrait_FruitFly.png");
			card7.SetPixelPortrait("pixelportrait_FruitFly.png");
			
			card7.SetExtendedProperty("CSDIsSideDeck", "true");
			card7.SetExtendedProperty("CSDSideDeckType", "SetCount");
			card7.SetExtendedProperty("CSDNumCards", "9");
			
			//Magpie's Nest
			CardInfo card8 = CardManager.New(PluginGuid, "MagpiesNest", "Magpie's Nest", 0, 2)
				.AddAbilities(Ability.DealAdjacentTail)
				.SetTerrain();
			card8.temple = CardTemple.Nature;
			card8.SetPortrait("portrait_MagpiesNest.png");
			card8.SetPixelPortrait("pixelportrait_MagpiesNest.png");
			
			card8.SetExtendedProperty("CSDIsSideDeck", "true");
			card8.SetExtendedProperty("CSDSideDeckType", "SetCount");
			card8.SetExtendedProperty("CSDNumCards", "5");
		}
		
		/// <summary>
		/// Deals damage to the card's owner when the card is sacrificed. Screaming Goat is the only
		/// card here that carries it.
		/// </summary>
		public class StrugglingSacrificeAbility : AbilityBehaviour
		{
			public static Ability ability;

			public override Ability Ability
			{
				get { return ability; }
			}
			
			public override bool RespondsToSacrifice()
			{
				return true;
			}
			
			public override IEnumerator OnSacrifice()
			{
				// The damage is the card's Attack at the moment of sacrifice, so a 1-attack
				// Screaming Goat shows 1 damage and a 0-attack card shows none.
				yield return Singleton<LifeManager>.Instance.ShowDamageSequence(base.Card.Attack, base.Card.Attack, true, 0.125f, null, 0f, true);
				yield return new WaitForSeconds(0.5f);
				// Once the damage has been shown, the camera goes back to the hand.
				Singleton<ViewManager>.Instance.SwitchToView(View.Hand, false, false);
				yield break;
			}
		}

		/// <summary>
		/// Transforms the card on its owner's upkeep, but only while an AntQueen sits in one of
		/// player slots 0 to 3. Otherwise the card stays as it is and tries again the next turn.
		/// </summary>
		public class FledglingAntAbility : AbilityBehaviour
		{
			public static Ability ability;

			public override Ability Ability
			{
				get { return ability; }
			}

			/// <summary>
			/// Only the player's own upkeep triggers this, not the opponent's.
			/// </summary>
			public override bool RespondsToUpkeep(bool playerUpkeep)
			{
				return playerUpkeep;
			}

			public override IEnumerator OnUpkeep(bool playerUpkeep)
			{
				List<CardInfo> evolveOptions = new List<CardInfo>();
				// UnityEngine.Random.Range with ints excludes the upper bound, so this yields 1, 2
				// or 3. The card picks a random ant evolution with a one-in-three chance and
				// otherwise becomes a plain "Ant".
				int evolveDecider = UnityEngine.Random.Range(1, 4);
				string evolveCardName;

				if (evolveDecider == 1)
				{
					//Creates a list of possible evolutions
					foreach (CardInfo card in CardManager.AllCardsCopy)
					{
						// Candidates are Nature-temple cards that use the Ants special stat icon
						// and can appear at card choice nodes.
						if (card.SpecialStatIcon == SpecialStatIcon.Ants && card.metaCategories.Contains(CardMetaCategory.ChoiceNode) && card.temple == CardTemple.Nature)
						{
							evolveOptions.Add(card);
						}
					}
					
					if (evolveOptions.Count > 0)
					{
						// The int Range(0, Count) picks a valid index. If the pool is empty, the
						// fallback below avoids indexing an empty list.
						evolveCardName = evolveOptions[UnityEngine.Random.Range(0, evolveOptions.Count)].name;
					}
					else
					{
						evolveCardName = "Ant";
					}
				}
				else
				{
					evolveCardName = "Ant";
				}
				
				// The evolution name is rolled on every upkeep, even when no queen is found. The
				// slot checks assume the board has at least four player slots.
				if (Singleton<BoardManager>.Instance.PlayerSlotsCopy[0].Card != null)
				{
					if (Singleton<BoardManager>.Instance.PlayerSlotsCopy[0].Card.Info.name == "AntQueen")
					{
						CardInfo evolution = CardLoader.GetCardByName(evolveCardName);
						// Only mods not flagged nonCopyable carry over. Each one is cloned and
						// loses this ability, so the evolved card does not inherit Fledgling Ant
						// and evolve again.
						List<CardModificationInfo> permanentMods = base.Card.Info.Mods.FindAll((CardModificationInfo x) => !x.nonCopyable);
						foreach (CardModificationInfo cardModificationInfo in permanentMods)
						{
							CardModificationInfo cardModificationInfo2 = (CardModificationInfo)cardModificationInfo.Clone();
							if (cardModificationInfo2.HasAbility(Ability))
								cardModificationInfo2.abilities.Remove(Ability);
							evolution.Mods.Add(cardModificationInfo2);
						}
						yield return base.PreSuccessfulTriggerSequence();
						// The callback runs as part of the transform and strips temporary mods
						// that granted this ability.
						yield return base.Card.TransformIntoCard(evolution, RemoveTemporaryModsWithEvolve);
						yield return new WaitForSeconds(0.5f);
						// Returning here stops the scan, so only the first queen found in slot
						// order triggers the transform.
						yield break;
					}
				}
				
				// Slots 1 to 3 repeat the slot 0 block exactly except for the index, so a change
				// to one block must be made in all four.
				if (Singleton<BoardManager>.Instance.PlayerSlotsCopy[1].Card != null)
				{
					if (Singleton<BoardManager>.Instance.PlayerSlotsCopy[1].Card.Info.name == "AntQueen")
					{
						CardInfo evolution = CardLoader.GetCardByName(evolveCardName);
						List<CardModificationInfo> permanentMods = base.Card.Info.Mods.FindAll((CardModificationInfo x) => !x.nonCopyable);
						foreach (CardModificationInfo cardModificationInfo in permanentMods)
						{
							CardModificationInfo cardModificationInfo2 = (CardModificationInfo)cardModificationInfo.Clone();
							if (cardModificationInfo2.HasAbility(Ability))
							cardModificationInfo2.abilities.Remove(Ability);
							evolution.Mods.Add(cardModificationInfo2);
						}
						yield return base.PreSuccessfulTriggerSequence();
						yield return base.Card.TransformIntoCard(evolution, RemoveTemporaryModsWithEvolve);
						yield return new WaitForSeconds(0.5f);
						yield break;
					}
				}
				
				if (Singleton<BoardManager>.Instance.PlayerSlotsCopy[2].Card != null)
				{
					if (Singleton<BoardManager>.Instance.PlayerSlotsCopy[2].Card.Info.name == "AntQueen")
					{
						CardInfo evolution = CardLoader.GetCardByName(evolveCardName);
						List<CardModificationInfo> permanentMods = base.Card.Info.Mods.FindAll((CardModificationInfo x) => !x.nonCopyable);
						foreach (CardModificationInfo cardModificationInfo in permanentMods)
						{
							CardModificationInfo cardModificationInfo2 = (CardModificationInfo)cardModificationInfo.Clone();
							if (cardModificationInfo2.HasAbility(Ability))
								cardModificationInfo2.abilities.Remove(Ability);
							evolution.Mods.Add(cardModificationInfo2);
						}
						yield return base.PreSuccessfulTriggerSequence();
						yield return base.Card.TransformIntoCard(evolution, RemoveTemporaryModsWithEvolve);
						yield return new WaitForSeconds(0.5f);
						yield break;
					}
				}
				
				if (Singleton<BoardManager>.Instance.PlayerSlotsCopy[3].Card != null)
				{
					if (Singleton<BoardManager>.Instance.PlayerSlotsCopy[3].Card.Info.name == "AntQueen")
					{
						CardInfo evolution = CardLoader.GetCardByName(evolveCardName);
						List<CardModificationInfo> permanentMods = base.Card.Info.Mods.FindAll((CardModificationInfo x) => !x.nonCopyable);
						foreach (CardModificationInfo cardModificationInfo in permanentMods)
						{
							CardModificationInfo cardModificationInfo2 = (CardModificationInfo)cardModificationInfo.Clone();
							if (cardModificationInfo2.HasAbility(Ability))
								cardModificationInfo2.abilities.Remove(Ability);
							evolution.Mods.Add(cardModificationInfo2);
						}
						yield return base.PreSuccessfulTriggerSequence();
						yield return base.Card.TransformIntoCard(evolution, RemoveTemporaryModsWithEvolve);
						yield return new WaitForSeconds(0.5f);
						yield break;
					}
				}
				
				yield break;
			}
			/// <summary>
			/// Used as the TransformIntoCard callback. If the card's info no longer lists this
			/// ability, it keeps removing temporary mods that grant it until GetTemporaryEvolveMod
			/// finds none. Temporary mods are then never left granting an ability the card has
			/// lost.
			/// </summary>
			private void RemoveTemporaryModsWithEvolve()
			{
				if (!base.Card.Info.Abilities.Contains(Ability))
				{
					for (CardModificationInfo temporaryEvolveMod = GetTemporaryEvolveMod(); temporaryEvolveMod != null; temporaryEvolveMod = GetTemporaryEvolveMod())
					{
						 base.Card.RemoveTemporaryMod(temporaryEvolveMod, true);
					}
				}
			}

			/// <summary>
			/// List.Find returns the first temporary mod whose abilities include this ability, or
			/// null when there is none, and null ends the caller's loop.
			/// </summary>
			private CardModificationInfo GetTemporaryEvolveMod()
			{
				return base.Card.TemporaryMods.Find((CardModificationInfo x) => x.abilities.Contains(Ability));
			}
		}
		
		/// <summary>
		/// Transforms an egg into the card named by its HatchIntoCard property, or into "Sparrow"
		/// when that property is missing or blank. It fires at the owner's upkeep or on a death
		/// that was not a sacrifice.
		/// </summary>
		public class HatchAbility : AbilityBehaviour
		{
			public static Ability ability;

			public override Ability Ability
			{
				get { return ability; }
			}

			public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer)
			{
				// A sacrificed egg simply dies, and only other deaths trigger a hatch.
				return !wasSacrifice;
			}
			
			public override bool RespondsToUpkeep(bool playerUpkeep)
			{
				return playerUpkeep;
			}

			public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
			{
				string hatchCard;

				// A null, empty or whitespace property falls back to Sparrow. The three eggs
				// defined here hatch into MantisGod, Mantis and RingWorm.
				if (BepInEx.Utility.IsNullOrWhiteSpace(base.Card.Info.GetExtendedProperty("HatchIntoCard")))
				{
					hatchCard = "Sparrow";
				}
				else
				{
					hatchCard = base.Card.Info.GetExtendedProperty("HatchIntoCard");
				}
				
				CardInfo evolution = CardLoader.GetCardByName(hatchCard);
				// Copyable mods carry over with Hatch removed, so the hatched creature does not
				// hatch again.
				List<CardModificationInfo> permanentMods = base.Card.Info.Mods.FindAll((CardModificationInfo x) => !x.nonCopyable);
				foreach (CardModificationInfo cardModificationInfo in permanentMods)
				{
					CardModificationInfo cardModificationInfo2 = (CardModificationInfo)cardModificationInfo.Clone();
					if (cardModificationInfo2.HasAbility(Ability))
						cardModificationInfo2.abilities.Remove(Ability);
					evolution.Mods.Add(cardModificationInfo2);
				}
				yield return base.PreSuccessfulTriggerSequence();
				yield return base.Card.TransformIntoCard(evolution, RemoveTemporaryModsWithEvolve);
				yield return new WaitForSeconds(0.5f);
				
				yield break;
			}

			/// <summary>
			/// Same steps as OnDie, triggered at the player's upkeep instead. An egg played this
			/// turn therefore hatches at the start of the player's next turn.
			/// </summary>
			public override IEnumerator OnUpkeep(bool playerUpkeep)
			{
				string hatchCard;

				if (BepInEx.Utility.IsNullOrWhiteSpace(base.Card.Info.GetExtendedProperty("HatchIntoCard")))
				{
					hatchCard = "Sparrow";
				}
				else
				{
					hatchCard = base.Card.Info.GetExtendedProperty("HatchIntoCard");
				}
				
				CardInfo evolution = CardLoader.GetCardByName(hatchCard);
				List<CardModificationInfo> permanentMods = base.Card.Info.Mods.FindAll((CardModificationInfo x) => !x.nonCopyable);
				foreach (CardModificationInfo cardModificationInfo in permanentMods)
				{
					CardModificationInfo cardModificationInfo2 = (CardModificationInfo)cardModificationInfo.Clone();
					if (cardModificationInfo2.HasAbility(Ability))
						cardModificationInfo2.abilities.Remove(Ability);
					evolution.Mods.Add(cardModificationInfo2);
				}
				yield return base.PreSuccessfulTriggerSequence();
				yield return base.Card.TransformIntoCard(evolution, RemoveTemporaryModsWithEvolve);
				yield return new WaitForSeconds(0.5f);
				
				yield break;
			}
			/// <summary>
			/// Same cleanup as in FledglingAntAbility, keyed to Hatch's ability id.
			/// </summary>
			private void RemoveTemporaryModsWithEvolve()
			{
				if (!base.Card.Info.Abilities.Contains(Ability))
				{
					for (CardModificationInfo temporaryEvolveMod = GetTemporaryEvolveMod(); temporaryEvolveMod != null; temporaryEvolveMod = GetTemporaryEvolveMod())
					{
						 base.Card.RemoveTemporaryMod(temporaryEvolveMod, true);
					}
				}
			}

			private CardModificationInfo GetTemporaryEvolveMod()
			{
				return base.Card.TemporaryMods.Find((CardModificationInfo x) => x.abilities.Contains(Ability));
			}
		}
		
		/// <summary>
		/// Kills the card at the start of its owner's turn. Fruit Fly pairs it with Flying, so the
		/// card lasts one round of combat.
		/// </summary>
		public class ShortLivedAbility : AbilityBehaviour
		{
			public static Ability ability;

			public override Ability Ability
			{
				get { return ability; }
			}
			public override bool RespondsToUpkeep(bool playerUpkeep)
			{
				return playerUpkeep;
			}

			public override IEnumerator OnUpkeep(bool playerUpkeep)
			{
				yield return base.PreSuccessfulTriggerSequence();
				// The death is reported with wasSacrifice false and no killer. Any death trigger
				// that checks for a non-sacrifice, such as Hatch's, would therefore respond.
				yield return base.Card.Die(false, null, true);
				yield break;
			}
		}
		
		/// <summary>
		/// Special behaviour attached to Unidentified Egg (Mantis). It swaps the egg for Awakened
		/// Egg once a MantisGod is present. The static field holds the Id returned at registration
		/// and is what the card definition attaches.
		/// </summary>
		public class AwakenDeityAbility : SpecialCardBehaviour
		{
			public static SpecialTriggeredAbility ability;

			public override bool RespondsToOtherCardResolve(PlayableCard otherCard)
			{
				// The check is by internal name only and does not look at which side the resolving
				// card belongs to.
				return otherCard.Info.name == "MantisGod";
			}

			/// <summary>
			/// Drawing always triggers OnDrawn, and the board check happens inside it.
			/// </summary>
			public override bool RespondsToDrawn()
			{
				return true;
			}

			public override IEnumerator OnOtherCardResolve(PlayableCard otherCard)
			{
				// The target is looked up by its GUID-prefixed name. Copyable mods are cloned as
				// they are, with no ability removed, and the transform is called without a cleanup
				// callback.
				CardInfo evolution = CardLoader.GetCardByName(PluginGuid + "_MantisGodEgg");
				List<CardModificationInfo> permanentMods = base.Card.Info.Mods.FindAll((CardModificationInfo x) => !x.nonCopyable);
				foreach (CardModificationInfo cardModificationInfo in permanentMods)
				{
					CardModificationInfo cardModificationInfo2 = (CardModificationInfo)cardModificationInfo.Clone();
					evolution.Mods.Add(cardModificationInfo2);
				}
				yield return base.PlayableCard.TransformIntoCard(evolution);
				yield return new WaitForSeconds(0.5f);
				
				yield break;
			}

			public override IEnumerator OnDrawn()
			{
				// If a MantisGod already occupies player slot 0, 1, 2 or 3 when the egg is drawn,
				// the first one found triggers the swap. Otherwise the egg stays unidentified
				// until a MantisGod resolves later. The four slot blocks repeat the same steps.
				if (Singleton<BoardManager>.Instance.PlayerSlotsCopy[0].Card != null)
				{
					if (Singleton<BoardManager>.Instance.PlayerSlotsCopy[0].Card.Info.name == "MantisGod")
					{
						CardInfo evolution = CardLoader.GetCardByName(PluginGuid + "_MantisGodEgg");
						List<CardModificationInfo> permanentMods = base.Card.Info.Mods.FindAll((CardModificationInfo x) => !x.nonCopyable);
						foreach (CardModificationInfo cardModificationInfo in permanentMods)
						{
							CardModificationInfo cardModificationInfo2 = (CardModificationInfo)cardModificationInfo.Clone();
							evolution.Mods.Add(cardModificationInfo2);
						}
						yield return base.PlayableCard.TransformIntoCard(evolution);
						yield return new WaitForSeconds(0.5f);
						yield break;
					}
				}
				
				if (Singleton<BoardManager>.Instance.PlayerSlotsCopy[1].Card != null)
				{
					if (Singleton<BoardManager>.Instance.PlayerSlotsCopy[1].Card.Info.name == "MantisGod")
					{
						CardInfo evolution = CardLoader.GetCardByName(PluginGuid + "_MantisGodEgg");
						List<CardModificationInfo> permanentMods = base.Card.Info.Mods.FindAll((CardModificationInfo x) => !x.nonCopyable);
						foreach (CardModificationInfo cardModificationInfo in permanentMods)
						{
							CardModificationInfo cardModificationInfo2 = (CardModificationInfo)cardModificationInfo.Clone();
							evolution.Mods.Add(cardModificationInfo2);
						}
						yield return base.PlayableCard.TransformIntoCard(evolution);
						yield return new WaitForSeconds(0.5f);
						yield break;
					}
				}
				
				if (Singleton<BoardManager>.Instance.PlayerSlotsCopy[2].Card != null)
				{
					if (Singleton<BoardManager>.Instance.PlayerSlotsCopy[2].Card.Info.name == "MantisGod")
					{
						CardInfo evolution = CardLoader.GetCardByName(PluginGuid + "_MantisGodEgg");
						List<CardModificationInfo> permanentMods = base.Card.Info.Mods.FindAll((CardModificationInfo x) => !x.nonCopyable);
						foreach (CardModificationInfo cardModificationInfo in permanentMods)
						{
							CardModificationInfo cardModificationInfo2 = (CardModificationInfo)cardModificationInfo.Clone();
							evolution.Mods.Add(cardModificationInfo2);
						}
						yield return base.PlayableCard.TransformIntoCard(evolution);
						yield return new WaitForSeconds(0.5f);
						yield break;
					}
				}
				
				if (Singleton<BoardManager>.Instance.PlayerSlotsCopy[3].Card != null)
				{
					if (Singleton<BoardManager>.Instance.PlayerSlotsCopy[3].Card.Info.name == "MantisGod")
					{
						CardInfo evolution = CardLoader.GetCardByName(PluginGuid + "_MantisGodEgg");
						List<CardModificationInfo> permanentMods = base.Card.Info.Mods.FindAll((CardModificationInfo x) => !x.nonCopyable);
						foreach (CardModificationInfo cardModificationInfo in permanentMods)
						{
							CardModificationInfo cardModificationInfo2 = (CardModificationInfo)cardModificationInfo.Clone();
							evolution.Mods.Add(cardModificationInfo2);
						}
						yield return base.PlayableCard.TransformIntoCard(evolution);
						yield return new WaitForSeconds(0.5f);
						yield break;
					}
				}
				
				yield break;
			}
		}
	}
}
