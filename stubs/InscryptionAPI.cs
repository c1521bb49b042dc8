// Small working replacement of the InscryptionAPI modding library, written from the plugin's calls: it
// registers new abilities, special abilities and cards with the game stand-in, loads their art from the
// plugins folder and keeps the cards' extended properties.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using BepInEx;
using DiskCardGame;
using InscryptionAPI.Helpers;
using UnityEngine;

namespace InscryptionAPI.Card
{
	public static class AbilityManager
	{
		public class FullAbility
		{
			public AbilityInfo Info;
			public Type AbilityBehavior;
			public Texture2D Texture;
		}

		public static readonly List<FullAbility> NewAbilities = new List<FullAbility>();

		// Each new ability takes the next value past the game's own abilities, loads its icon and is added
		// where the game looks abilities up.
		public static AbilityInfo New(string guid, string rulebookName, string rulebookDescription, Type behavior, string pathToArt)
		{
			Texture2D texture = TextureHelper.GetImageAsTexture(pathToArt);
			AbilityInfo info = new AbilityInfo
			{
				name = $"{guid}_{rulebookName}",
				ability = (Ability)(Enum.GetValues(typeof(Ability)).Cast<int>().Max() + 1 + NewAbilities.Count),
				rulebookName = rulebookName,
				rulebookDescription = rulebookDescription
			};
			NewAbilities.Add(new FullAbility { Info = info, AbilityBehavior = behavior, Texture = texture });
			AbilitiesUtil.AllData.Add(info);
			return info;
		}

		public static AbilityInfo AddMetaCategories(this AbilityInfo info, params AbilityMetaCategory[] categories)
		{
			info.metaCategories.AddRange(categories.Except(info.metaCategories));
			return info;
		}
	}

	public static class SpecialTriggeredAbilityManager
	{
		public class FullSpecialTriggeredAbility
		{
			public SpecialTriggeredAbility Id;
			public string AbilityName;
			public Type AbilityBehaviour;
		}

		public static readonly List<FullSpecialTriggeredAbility> NewSpecialTriggers = new List<FullSpecialTriggeredAbility>();

		// Each new special ability takes the next value past the game's own.
		public static FullSpecialTriggeredAbility Add(string guid, string abilityName, Type behavior)
		{
			FullSpecialTriggeredAbility full = new FullSpecialTriggeredAbility
			{
				Id = (SpecialTriggeredAbility)(Enum.GetValues(typeof(SpecialTriggeredAbility)).Cast<int>().Max() + 1 + NewSpecialTriggers.Count),
				AbilityName = $"{guid}_{abilityName}",
				AbilityBehaviour = behavior
			};
			NewSpecialTriggers.Add(full);
			return full;
		}
	}

	public static class CardManager
	{
		// Copies of every card in the game's pool, its own and the added ones.
		public static List<CardInfo> AllCardsCopy => CardLoader.AllData.ConvertAll(x => (CardInfo)x.Clone());

		// The card is named "<modPrefix>_<name>" and added to the game's pool.
		public static CardInfo New(string modPrefix, string name, string displayName, int attack, int health)
		{
			CardInfo info = new CardInfo
			{
				name = $"{modPrefix}_{name}",
				displayedName = displayName,
				baseAttack = attack,
				baseHealth = health
			};
			CardLoader.AllData.Add(info);
			return info;
		}
	}

	public static class CardExtensions
	{
		private static readonly ConditionalWeakTable<CardInfo, Dictionary<string, string>> ExtendedProperties = new ConditionalWeakTable<CardInfo, Dictionary<string, string>>();

		public static CardInfo AddAbilities(this CardInfo info, params Ability[] abilities)
		{
			info.abilities.AddRange(abilities);
			return info;
		}

		public static CardInfo AddTribes(this CardInfo info, params Tribe[] tribes)
		{
			info.tribes.AddRange(tribes.Except(info.tribes));
			return info;
		}

		public static CardInfo AddTraits(this CardInfo info, params Trait[] traits)
		{
			info.traits.AddRange(traits.Except(info.traits));
			return info;
		}

		public static CardInfo AddSpecialAbilities(this CardInfo info, params SpecialTriggeredAbility[] abilities)
		{
			info.specialAbilities.AddRange(abilities.Except(info.specialAbilities));
			return info;
		}

		public static CardInfo AddAppearances(this CardInfo info, params CardAppearanceBehaviour.Appearance[] appearances)
		{
			info.appearanceBehaviour.AddRange(appearances.Except(info.appearanceBehaviour));
			return info;
		}

		public static CardInfo SetTail(this CardInfo info, CardInfo tail)
		{
			info.tailParams = new TailParams { tail = tail };
			return info;
		}

		public static CardInfo SetPortrait(this CardInfo info, string pathToArt)
		{
			info.portraitTex = TextureHelper.GetImageAsSprite(pathToArt, TextureHelper.SpriteType.CardPortrait);
			return info;
		}

		public static CardInfo SetPixelPortrait(this CardInfo info, string pathToArt)
		{
			info.pixelPortrait = TextureHelper.GetImageAsSprite(pathToArt, TextureHelper.SpriteType.PixelPortrait);
			return info;
		}

		public static CardInfo SetEmissivePortrait(this CardInfo info, string pathToArt)
		{
			info.emissivePortrait = TextureHelper.GetImageAsSprite(pathToArt, TextureHelper.SpriteType.CardPortrait);
			return info;
		}

		public static CardInfo SetTerrain(this CardInfo info)
		{
			return info.AddTraits(Trait.Terrain);
		}

		public static CardInfo SetExtendedProperty(this CardInfo info, string propertyName, object value)
		{
			Properties(info)[propertyName] = value?.ToString();
			return info;
		}

		// Null where the property is unset.
		public static string GetExtendedProperty(this CardInfo info, string propertyName)
		{
			Properties(info).TryGetValue(propertyName, out string value);
			return value;
		}

		// A copy handed out by the game starts with the properties of the pool card of its name.
		private static Dictionary<string, string> Properties(CardInfo info)
		{
			return ExtendedProperties.GetValue(info, card =>
			{
				CardInfo source = CardLoader.AllData.Find(x => x.name == card.name);
				return source == null || source == card ? new Dictionary<string, string>() : new Dictionary<string, string>(Properties(source));
			});
		}
	}
}

namespace InscryptionAPI.Helpers
{
	public static class TextureHelper
	{
		public enum SpriteType
		{
			CardPortrait,
			PixelPortrait,
			PixelAbilityIcon
		}

		// The art is found by its file name anywhere under the plugins folder.
		public static Texture2D GetImageAsTexture(string pathCardArt)
		{
			string file = Directory.GetFiles(Paths.PluginPath, Path.GetFileName(pathCardArt), SearchOption.AllDirectories).FirstOrDefault();
			if (file == null)
			{
				throw new FileNotFoundException($"Art file {pathCardArt} not found under {Paths.PluginPath}", pathCardArt);
			}
			return new Texture2D { name = Path.GetFileNameWithoutExtension(file), data = File.ReadAllBytes(file) };
		}

		public static Sprite GetImageAsSprite(string pathCardArt, SpriteType spriteType)
		{
			Texture2D texture = GetImageAsTexture(pathCardArt);
			return new Sprite { name = texture.name, texture = texture };
		}
	}
}
