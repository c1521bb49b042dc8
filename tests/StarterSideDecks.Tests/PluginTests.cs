using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using DiskCardGame;
using InscryptionAPI.Card;
using StarterSideDecks;
using UnityEngine;
using Xunit;

namespace StarterSideDecks.Tests
{
	public class PluginTests
	{
		private const string Guid = "galrafen.inscryption.StarterSideDecks";

		// The plugin is loaded once for the whole run, as the example loads it.
		static PluginTests()
		{
			Example.Program.LoadPlugins(AppContext.BaseDirectory);
		}

		public PluginTests()
		{
			Singleton<BoardManager>.Instance.PlayerSlotsCopy.ForEach(x => x.Card = null);
		}

		[Fact]
		public void LoadingRegistersFourAbilitiesOneSpecialAbilityAndEightCards()
		{
			Assert.Equal(new[] { "Struggling Sacrifice", "Fledgling Ant", "Hatch", "Short-Lived" }, AbilityManager.NewAbilities.Select(x => x.Info.rulebookName));
			Assert.Equal(new[] { Plugin.StrugglingSacrificeAbility.ability, Plugin.FledglingAntAbility.ability, Plugin.HatchAbility.ability, Plugin.ShortLivedAbility.ability }, AbilityManager.NewAbilities.Select(x => x.Info.ability));
			Assert.Equal(4, AbilityManager.NewAbilities.Select(x => x.Info.ability).Where(x => !Enum.IsDefined(typeof(Ability), x)).Distinct().Count());
			Assert.All(AbilityManager.NewAbilities, x => Assert.True(x.Texture != null && x.Info.pixelIcon != null && x.Info.rulebookDescription.Contains("[creature]")));
			Assert.True(AbilitiesUtil.GetInfo(Plugin.StrugglingSacrificeAbility.ability).canStack);
			Assert.Equal(Plugin.AwakenDeityAbility.ability, SpecialTriggeredAbilityManager.NewSpecialTriggers.Single().Id);
			Assert.NotEqual(SpecialTriggeredAbility.None, Plugin.AwakenDeityAbility.ability);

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
			Assert.Equal(cards.Select(x => Guid + "_" + x.Name), CardManager.AllCardsCopy.Where(x => x.name.StartsWith(Guid)).Select(x => x.name));
			foreach (var expected in cards)
			{
				CardInfo card = CardLoader.GetCardByName(Guid + "_" + expected.Name);
				Assert.Equal((expected.Displayed, expected.Attack, expected.Health), (card.displayedName, card.Attack, card.Health));
				Assert.Equal(expected.Abilities, card.Abilities);
				Assert.True(card.portraitTex != null && card.pixelPortrait != null, expected.Name);
			}
			CardInfo awakenedEgg = CardLoader.GetCardByName(Guid + "_MantisGodEgg");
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
			Paths.PluginPath = Directory.CreateTempSubdirectory().FullName;
			try
			{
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
				CardInfo card = CardLoader.GetCardByName(Guid + "_" + name);
				Assert.Equal(("true", "SetCount", count), (card.GetExtendedProperty("CSDIsSideDeck"), card.GetExtendedProperty("CSDSideDeckType"), card.GetExtendedProperty("CSDNumCards")));
			}
			CardInfo eggs = CardLoader.GetCardByName(Guid + "_RingWormEgg");
			Assert.Equal(("true", "Advanced", "7"), (eggs.GetExtendedProperty("CSDIsSideDeck"), eggs.GetExtendedProperty("CSDSideDeckType"), eggs.GetExtendedProperty("CSDNumCards")));
			string[] listed = Enumerable.Range(1, 7).Select(x => eggs.GetExtendedProperty("CSDCard" + x)).ToArray();
			Assert.Equal(Enumerable.Repeat(Guid + "_RingWormEgg", 4).Concat(Enumerable.Repeat(Guid + "_MantisEgg", 3)), listed);
			Assert.All(listed, x => Assert.NotNull(CardLoader.GetCardByName(x)));
			Assert.Null(CardLoader.GetCardByName(Guid + "_Minnow").GetExtendedProperty("CSDCard1"));
		}
	}
}
