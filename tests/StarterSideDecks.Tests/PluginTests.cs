using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;
using Xunit;

namespace StarterSideDecks.Tests
{
	public class PluginTests
	{
		/// <summary>
		/// Every card the plugin adds is named "&lt;Guid&gt;_&lt;name&gt;" by CardManager.New.
		/// </summary>
		private const string Guid = "galrafen.inscryption.StarterSideDecks";

		// The plugin is loaded once for the whole run, as the example loads it.
		static PluginTests()
		{
			Example.Program.LoadPlugins(AppContext.BaseDirectory);
		}

		/// <summary>
		/// PlayerSlotsCopy is a new list that holds the board's own CardSlot objects, so clearing
		/// Card here empties the shared board and no card left by an earlier test turns up in a
		/// board search.
		/// </summary>
		public PluginTests()
		{
			Singleton<BoardManager>.Instance.PlayerSlotsCopy.ForEach(x => x.Card = null);
		}

		[Fact]
		public void LoadingRegistersFourAbilitiesOneSpecialAbilityAndEightCards()
		{
			// The abilities must be registered in this order, as NewAbilities keeps the order of
			// registration.
			Assert.Equal(new[] { "Struggling Sacrifice", "Fledgling Ant", "Hatch", "Short-Lived" }, AbilityManager.NewAbilities.Select(x => x.Info.rulebookName));
			Assert.Equal(new[] { Plugin.StrugglingSacrificeAbility.ability, Plugin.FledglingAntAbility.ability, Plugin.HatchAbility.ability, Plugin.ShortLivedAbility.ability }, AbilityManager.NewAbilities.Select(x => x.Info.ability));
			// Each new ability takes the highest defined value plus one plus the count already
			// added: with DealAdjacentTail at 4, the four get 5, 6, 7 and 8, none of them defined
			// in Ability and all distinct.
			Assert.Equal(4, AbilityManager.NewAbilities.Select(x => x.Info.ability).Where(x => !Enum.IsDefined(typeof(Ability), x)).Distinct().Count());
			// AbilityManager.New does not set pixelIcon, so a non-null one shows that the plugin
			// set it itself.
			Assert.All(AbilityManager.NewAbilities, x => Assert.True(x.Texture != null && x.Info.pixelIcon != null && x.Info.rulebookDescription.Contains("[creature]")));
			Assert.True(AbilitiesUtil.GetInfo(Plugin.StrugglingSacrificeAbility.ability).canStack);
			// SpecialTriggeredAbility defines only None (0), so the single special ability gets 1.
			Assert.Equal(Plugin.AwakenDeityAbility.ability, SpecialTriggeredAbilityManager.NewSpecialTriggers.Single().Id);

			var cards = new (string Name, string Displayed, int Attack, int Health, Ability[] Abilities)[]
			{
				("ScreamingGoat", "Screaming Goat", 1, 1, new[] { Ability.StrafeSwap, Plugin.StrugglingSacrificeAbility.ability, Plugin.StrugglingSacrificeAbility.ability }),
				("AntLarva", "Ant Larva", 0, 1, new[] { Plugin.FledglingAntAbility.ability }),
				("MantisGodEgg", "Awakened Egg", 0, 1, new[] { Plugin.HatchAbility.ability }),
				("MantisEgg", "Unidentified Egg", 0, 1, new[] { Plugin.HatchAbility.ability }),
				("RingWormEgg", "Unidentified Egg", 0, 1, new[] { Plugin.HatchAbility.ability }),
				("Minnow", "Minnow", 0, 1, new[] { Ability.Submerge }),
				("FruitFly", "Fruit Fly", 0, 1, new[] { Ability.Flying, Plugin.ShortLivedAbility.ability }),
				("MagpiesNest", "Magpie's Nest", 0, 2, new[] { Ability.DealAdjacentTail })
			};
			// This also checks the order of registration, since AllCardsCopy keeps the pool's
			// order.
			Assert.Equal(cards.Select(x => Guid + "_" + x.Name), CardManager.AllCardsCopy.Where(x => x.name.StartsWith(Guid)).Select(x => x.name));
			foreach (var expected in cards)
			{
				CardInfo card = CardLoader.GetCardByName(Guid + "_" + expected.Name);
				Assert.Equal((expected.Displayed, expected.Attack, expected.Health), (card.displayedName, card.Attack, card.Health));
				// A fresh copy has no mods, so this is the card's own list; Screaming Goat holds
				// Struggling Sacrifice twice, the stackable ability checked above.
				Assert.Equal(expected.Abilities, card.Abilities);
				Assert.True(card.portraitTex != null && card.pixelPortrait != null, expected.Name);
			}
			CardInfo awakenedEgg = CardLoader.GetCardByName(Guid + "_MantisGodEgg");
			// TextureHelper names a sprite after its file without the extension, so this shows
			// which file was loaded for the emissive art.
			Assert.Equal("portrait_MantisGodEgg_emission", awakenedEgg.emissivePortrait.name);
			Assert.Equal(new[] { CardAppearanceBehaviour.Appearance.GBCPlayerCard }, awakenedEgg.appearanceBehaviour);
			Assert.Equal(new[] { Plugin.AwakenDeityAbility.ability }, CardLoader.GetCardByName(Guid + "_MantisEgg").specialAbilities);
			Assert.Equal("Tail_Furry", CardLoader.GetCardByName(Guid + "_ScreamingGoat").tailParams.tail.name);
			Assert.Equal(new[] { Trait.Pelt }, CardLoader.GetCardByName(Guid + "_AntLarva").traits);
			Assert.Equal(new[] { Trait.Terrain }, CardLoader.GetCardByName(Guid + "_MagpiesNest").traits);
		}

		[Fact]
		public void LoadingFailsNamingAMissingArtFile()
		{
			string pluginPath = Paths.PluginPath;
			// The new folder is empty, so the first art lookup finds nothing; PluginPath is static
			// and shared, hence it is restored in finally.
			Paths.PluginPath = Directory.CreateTempSubdirectory().FullName;
			try
			{
				// AddComponent runs Awake by reflection, so the FileNotFoundException from the art
				// lookup arrives wrapped in a TargetInvocationException, and its message names the
				// first art file that the plugin asks for.
				Exception error = Assert.Throws<TargetInvocationException>(() => new GameObject().AddComponent<Plugin>()).InnerException;
				Assert.Contains("ability_StrugglingSacrifice.png", error.Message);
			}
			finally
			{
				Paths.PluginPath = pluginPath;
			}
		}

		[Fact]
		public void TheSixStarterSideDecksAreSetForTheCompanionPlugin()
		{
			foreach ((string name, string count) in new[] { ("ScreamingGoat", "4"), ("AntLarva", "8"), ("Minnow", "12"), ("FruitFly", "9"), ("MagpiesNest", "5") })
			{
				// GetCardByName hands out a copy, and the API seeds a copy's extended properties
				// from the pool card of the same name, which is why the copy carries them.
				CardInfo card = CardLoader.GetCardByName(Guid + "_" + name);
				Assert.Equal(("true", "SetCount", count), (card.GetExtendedProperty("CSDIsSideDeck"), card.GetExtendedProperty("CSDSideDeckType"), card.GetExtendedProperty("CSDNumCards")));
			}
			// RingWormEgg is the one Advanced deck: seven cards, each listed in CSDCard1 to
			// CSDCard7.
			CardInfo eggs = CardLoader.GetCardByName(Guid + "_RingWormEgg");
			Assert.Equal(("true", "Advanced", "7"), (eggs.GetExtendedProperty("CSDIsSideDeck"), eggs.GetExtendedProperty("CSDSideDeckType"), eggs.GetExtendedProperty("CSDNumCards")));
			string[] listed = Enumerable.Range(1, 7).Select(x => eggs.GetExtendedProperty("CSDCard" + x)).ToArray();
			Assert.Equal(Enumerable.Repeat(Guid + "_RingWormEgg", 4).Concat(Enumerable.Repeat(Guid + "_MantisEgg", 3)), listed);
			Assert.All(listed, x => Assert.NotNull(CardLoader.GetCardByName(x)));
			// A property that was never set reads as null.
			Assert.Null(CardLoader.GetCardByName(Guid + "_Minnow").GetExtendedProperty("CSDCard1"));
		}

		[Fact]
		public void StrugglingSacrificeDamagesItsOwnerByItsAttackThenShowsTheHand()
		{
			PlayableCard goat = Play(Guid + "_ScreamingGoat", 0);
			// Info is a copy from GetCardByName, so raising its attack to 3 leaves the pool card
			// unchanged.
			goat.Info.baseAttack = 3;
			Plugin.StrugglingSacrificeAbility ability = goat.gameObject.AddComponent<Plugin.StrugglingSacrificeAbility>();
			// LifeManager keeps its damage totals across tests, so the checks below compare with
			// these starting values.
			int playerDamage = Singleton<LifeManager>.Instance.PlayerDamage;
			int opponentDamage = Singleton<LifeManager>.Instance.OpponentDamage;
			// Starting from Default makes the Hand check below show that the ability itself
			// switched the view.
			Singleton<ViewManager>.Instance.SwitchToView(View.Default);

			Assert.True(ability.RespondsToSacrifice());
			Run(ability.OnSacrifice());
			Assert.Equal(playerDamage + 3, Singleton<LifeManager>.Instance.PlayerDamage);
			Assert.Equal(opponentDamage, Singleton<LifeManager>.Instance.OpponentDamage);
			Assert.Equal(View.Hand, Singleton<ViewManager>.Instance.CurrentView);
		}

		[Fact]
		public void FledglingAntGrowsOnlyAtItsOwnersUpkeepBesideAnAntQueen()
		{
			PlayableCard larva = Play(Guid + "_AntLarva", 0);
			Plugin.FledglingAntAbility ability = larva.gameObject.AddComponent<Plugin.FledglingAntAbility>();
			// A copyable mod giving the ability and Flying, a nonCopyable mod and a temporary mod
			// giving the ability, to see what survives the growth.
			larva.Info.Mods.Add(new CardModificationInfo { abilities = { Plugin.FledglingAntAbility.ability, Ability.Flying } });
			larva.Info.Mods.Add(new CardModificationInfo { abilities = { Ability.Submerge }, nonCopyable = true });
			larva.TemporaryMods.Add(new CardModificationInfo { abilities = { Plugin.FledglingAntAbility.ability } });

			Assert.False(ability.RespondsToUpkeep(false));
			// With no AntQueen in the player slots, the upkeep leaves the larva as it is.
			Run(ability.OnUpkeep(true));
			Assert.Equal(Guid + "_AntLarva", larva.Info.name);

			Play("AntQueen", 3);
			Assert.True(ability.RespondsToUpkeep(true));
			Run(ability.OnUpkeep(true));
			// Checks fields that the pool's Ant and AntQueen cards share; the name is passed only
			// as the failure message.
			Assert.True(larva.Info.SpecialStatIcon == SpecialStatIcon.Ants && larva.Info.metaCategories.Contains(CardMetaCategory.ChoiceNode) && larva.Info.temple == CardTemple.Nature, larva.Info.name);
			// Only the copyable mod remains, and it has lost Fledgling Ant; the nonCopyable mod is
			// gone.
			Assert.Equal(new[] { Ability.Flying }, larva.Info.Mods.Single().abilities);
			Assert.Empty(larva.TemporaryMods);
		}

		[Fact]
		public void HatchTurnsAnEggIntoItsCreatureAtUpkeepOrOnDeathButNotWhenSacrificed()
		{
			PlayableCard mantisEgg = Play(Guid + "_MantisEgg", 0);
			Plugin.HatchAbility mantisHatch = mantisEgg.gameObject.AddComponent<Plugin.HatchAbility>();
			mantisEgg.Info.Mods.Add(new CardModificationInfo { abilities = { Plugin.HatchAbility.ability, Ability.Flying } });
			Assert.True(mantisHatch.RespondsToUpkeep(true) && !mantisHatch.RespondsToUpkeep(false));
			Run(mantisHatch.OnUpkeep(true));
			Assert.Equal("Mantis", mantisEgg.Info.name);
			// The egg keeps its mod but without Hatch.
			Assert.Equal(new[] { Ability.Flying }, mantisEgg.Info.Mods.Single().abilities);

			PlayableCard ringWormEgg = Play(Guid + "_RingWormEgg", 1);
			Plugin.HatchAbility ringWormHatch = ringWormEgg.gameObject.AddComponent<Plugin.HatchAbility>();
			// Hatch answers a death only when it is no sacrifice.
			Assert.False(ringWormHatch.RespondsToDie(true, null));
			Assert.True(ringWormHatch.RespondsToDie(false, null));
			Run(ringWormHatch.OnDie(false, null));
			Assert.Equal("RingWorm", ringWormEgg.Info.name);

			// A card without HatchIntoCard, given Hatch by a temporary mod.
			PlayableCard larva = Play(Guid + "_AntLarva", 2);
			Plugin.HatchAbility larvaHatch = larva.gameObject.AddComponent<Plugin.HatchAbility>();
			larva.TemporaryMods.Add(new CardModificationInfo { abilities = { Plugin.HatchAbility.ability } });
			Run(larvaHatch.OnUpkeep(true));
			// Without a card to hatch into, the egg becomes a Sparrow, and the temporary mod
			// giving Hatch is removed.
			Assert.Equal("Sparrow", larva.Info.name);
			Assert.Empty(larva.TemporaryMods);
		}

		[Fact]
		public void ShortLivedDiesAtItsOwnersUpkeepNotAsASacrifice()
		{
			PlayableCard fly = Play(Guid + "_FruitFly", 0);
			Plugin.ShortLivedAbility ability = fly.gameObject.AddComponent<Plugin.ShortLivedAbility>();
			// Hatch answers only a death that is no sacrifice.
			fly.gameObject.AddComponent<Plugin.HatchAbility>();

			Assert.False(ability.RespondsToUpkeep(false));
			Assert.True(ability.RespondsToUpkeep(true));
			// Die marks the card dead, empties the slot that holds it and fires the Die triggers
			// of its components; the Hatch component turning the fly into a Sparrow shows that the
			// death came with wasSacrifice false.
			Run(ability.OnUpkeep(true));
			Assert.True(fly.Dead);
			Assert.Null(Singleton<BoardManager>.Instance.PlayerSlotsCopy[0].Card);
			Assert.Equal("Sparrow", fly.Info.name);
		}

		[Fact]
		public void AwakenDeityTurnsTheMantisEggIntoTheAwakenedEggWhenTheMantisGodIsInPlay()
		{
			// Put in no slot, so board searches see only the cards that the test places in slots.
			PlayableCard egg = Play(Guid + "_MantisEgg");
			Plugin.AwakenDeityAbility ability = egg.gameObject.AddComponent<Plugin.AwakenDeityAbility>();
			CardModificationInfo mod = new CardModificationInfo { abilities = { Plugin.HatchAbility.ability, Ability.Flying } };
			egg.Info.Mods.Add(mod);

			Assert.False(ability.RespondsToOtherCardResolve(Play("Mantis")));
			Assert.True(ability.RespondsToDrawn());
			// RespondsToDrawn holds, but with no MantisGod in the player slots OnDrawn leaves the
			// egg unchanged.
			Run(ability.OnDrawn());
			Assert.Equal(Guid + "_MantisEgg", egg.Info.name);
			PlayableCard mantisGod = Play("MantisGod");
			// This MantisGod is in no slot, so the response rests on the resolving card itself,
			// not on the board.
			Assert.True(ability.RespondsToOtherCardResolve(mantisGod));
			Run(ability.OnOtherCardResolve(mantisGod));
			Assert.Equal(Guid + "_MantisGodEgg", egg.Info.name);
			// Unlike Hatch, awakening keeps the mod whole, Hatch included.
			Assert.Equal(mod.abilities, egg.Info.Mods.Single().abilities);

			PlayableCard drawn = Play(Guid + "_MantisEgg");
			// With a MantisGod in slot 2, drawing the egg awakens it at once.
			Play("MantisGod", 2);
			Run(drawn.gameObject.AddComponent<Plugin.AwakenDeityAbility>().OnDrawn());
			Assert.Equal(Guid + "_MantisGodEgg", drawn.Info.name);
		}

		// Runs a coroutine to its end, the nested ones included, as the engine does.
		private static void Run(IEnumerator routine)
		{
			// Depth first: a nested IEnumerator runs to its end before the outer one moves on; any
			// other yielded value, such as a WaitForSeconds, is skipped without waiting.
			while (routine.MoveNext())
			{
				if (routine.Current is IEnumerator nested)
				{
					Run(nested);
				}
			}
		}

		// Puts a copy of the named card into play, in the given player slot where one is given.
		private static PlayableCard Play(string name, int slot = -1)
		{
			// Ability components added later to this GameObject find the card through
			// GetComponent.
			PlayableCard card = new GameObject().AddComponent<PlayableCard>();
			// A copy, so changes to Info stay with this card; a name not in the pool gives a null
			// Info.
			card.SetInfo(CardLoader.GetCardByName(name));
			// The default of -1 keeps the card off the board.
			if (slot >= 0)
			{
				Singleton<BoardManager>.Instance.PlayerSlotsCopy[slot].Card = card;
			}
			return card;
		}
	}
}
