// Plain stand-in of the card game (namespace DiskCardGame): the types, values and managers that the plugin
// and the API touch, with a small pool of the game's own cards. Nothing is shown; a sequence that would
// animate only records its outcome.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DiskCardGame
{
	public enum Ability
	{
		None,
		StrafeSwap,
		Submerge,
		Flying,
		DealAdjacentTail
	}

	public enum SpecialTriggeredAbility
	{
		None
	}

	public enum Tribe
	{
		None,
		Hooved,
		Insect
	}

	public enum Trait
	{
		None,
		Pelt,
		Terrain
	}

	public enum CardTemple
	{
		Nature
	}

	public enum SpecialStatIcon
	{
		None,
		Ants
	}

	public enum CardMetaCategory
	{
		ChoiceNode
	}

	public enum AbilityMetaCategory
	{
		Part1Rulebook
	}

	public enum View
	{
		Default,
		Hand
	}

	public class CardAppearanceBehaviour : MonoBehaviour
	{
		public enum Appearance
		{
			GBCPlayerCard
		}
	}

	public class AbilityInfo : UnityEngine.Object
	{
		public Ability ability;
		public string rulebookName;
		public string rulebookDescription;
		public bool canStack;
		public int powerLevel;
		public Sprite pixelIcon;
		public List<AbilityMetaCategory> metaCategories = new List<AbilityMetaCategory>();
	}

	public static class AbilitiesUtil
	{
		public static readonly List<AbilityInfo> AllData = new List<AbilityInfo>();

		public static AbilityInfo GetInfo(Ability ability)
		{
			return AllData.Find(x => x.ability == ability);
		}
	}

	public class TailParams
	{
		public CardInfo tail;
	}

	public class CardModificationInfo : ICloneable
	{
		public List<Ability> abilities = new List<Ability>();
		public bool nonCopyable;

		public bool HasAbility(Ability ability)
		{
			return abilities.Contains(ability);
		}

		public object Clone()
		{
			CardModificationInfo clone = (CardModificationInfo)MemberwiseClone();
			clone.abilities = new List<Ability>(abilities);
			return clone;
		}
	}

	public class CardInfo : UnityEngine.Object, ICloneable
	{
		public string displayedName;
		public int baseAttack;
		public int baseHealth;
		public List<Ability> abilities = new List<Ability>();
		public List<Tribe> tribes = new List<Tribe>();
		public List<Trait> traits = new List<Trait>();
		public List<SpecialTriggeredAbility> specialAbilities = new List<SpecialTriggeredAbility>();
		public List<CardAppearanceBehaviour.Appearance> appearanceBehaviour = new List<CardAppearanceBehaviour.Appearance>();
		public List<CardMetaCategory> metaCategories = new List<CardMetaCategory>();
		public CardTemple temple;
		public SpecialStatIcon specialStatIcon;
		public TailParams tailParams;
		public Sprite portraitTex;
		public Sprite pixelPortrait;
		public Sprite emissivePortrait;

		public List<CardModificationInfo> Mods { get; private set; } = new List<CardModificationInfo>();

		/// <summary>
		/// Attack and Health here are only the base values; in the game they also add the stat
		/// changes of the card's mods, which this stub's CardModificationInfo does not carry.
		/// </summary>
		public int Attack => baseAttack;

		public int Health => baseHealth;

		public SpecialStatIcon SpecialStatIcon => specialStatIcon;

		// The card's own abilities, then those its mods give.
		public List<Ability> Abilities => abilities.Concat(Mods.SelectMany(x => x.abilities)).ToList();

		public object Clone()
		{
			CardInfo clone = (CardInfo)MemberwiseClone();
			clone.abilities = new List<Ability>(abilities);
			clone.tribes = new List<Tribe>(tribes);
			clone.traits = new List<Trait>(traits);
			clone.specialAbilities = new List<SpecialTriggeredAbility>(specialAbilities);
			clone.appearanceBehaviour = new List<CardAppearanceBehaviour.Appearance>(appearanceBehaviour);
			clone.metaCategories = new List<CardMetaCategory>(metaCategories);
			clone.Mods = Mods.ConvertAll(x => (CardModificationInfo)x.Clone());
			return clone;
		}
	}

	public static class CardLoader
	{
		// The game's card pool: the game's own cards that the plugin names, and every card added to it.
		public static readonly List<CardInfo> AllData = new List<CardInfo>
		{
			new CardInfo { name = "Tail_Furry" },
			new CardInfo { name = "Tail_Insect" },
			new CardInfo { name = "Ant", specialStatIcon = SpecialStatIcon.Ants, metaCategories = { CardMetaCategory.ChoiceNode } },
			new CardInfo { name = "AntQueen", specialStatIcon = SpecialStatIcon.Ants, metaCategories = { CardMetaCategory.ChoiceNode } },
			new CardInfo { name = "Sparrow" },
			new CardInfo { name = "Mantis" },
			new CardInfo { name = "MantisGod" },
			new CardInfo { name = "RingWorm" }
		};

		// Hands out a copy of the named card, or null where the pool has none.
		public static CardInfo GetCardByName(string name)
		{
			return (CardInfo)AllData.Find(x => x.name == name)?.Clone();
		}
	}

	public class CardSlot
	{
		public PlayableCard Card;
	}

	public class PlayableCard : MonoBehaviour
	{
		public CardInfo Info { get; private set; }

		public List<CardModificationInfo> TemporaryMods { get; } = new List<CardModificationInfo>();

		public bool Dead { get; private set; }

		/// <summary>
		/// The game's PlayableCard adds temporary mods and other buffs to its attack; this stub
		/// reads only Info.Attack, the base value.
		/// </summary>
		public int Attack => Info.Attack;

		public void SetInfo(CardInfo info)
		{
			Info = info;
		}

		public void RemoveTemporaryMod(CardModificationInfo mod, bool updateDisplay = true)
		{
			TemporaryMods.Remove(mod);
		}

		public IEnumerator TransformIntoCard(CardInfo evolvedInfo, Action preTransformCallback = null)
		{
			SetInfo(evolvedInfo);
			preTransformCallback?.Invoke();
			yield break;
		}

		// The card leaves its slot and the Die triggers of its own behaviours fire.
		public IEnumerator Die(bool wasSacrifice, PlayableCard killer = null, bool playSound = true)
		{
			Dead = true;
			Singleton<BoardManager>.Instance.PlayerSlotsCopy.FindAll(x => x.Card == this).ForEach(x => x.Card = null);
			foreach (TriggerReceiver receiver in GetComponents<TriggerReceiver>())
			{
				if (receiver.RespondsToDie(wasSacrifice, killer))
				{
					yield return receiver.OnDie(wasSacrifice, killer);
				}
			}
		}
	}

	public abstract class TriggerReceiver : MonoBehaviour
	{
		public virtual bool RespondsToSacrifice()
		{
			return false;
		}

		public virtual IEnumerator OnSacrifice()
		{
			yield break;
		}

		public virtual bool RespondsToUpkeep(bool playerUpkeep)
		{
			return false;
		}

		public virtual IEnumerator OnUpkeep(bool playerUpkeep)
		{
			yield break;
		}

		public virtual bool RespondsToDie(bool wasSacrifice, PlayableCard killer)
		{
			return false;
		}

		public virtual IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
		{
			yield break;
		}

		public virtual bool RespondsToOtherCardResolve(PlayableCard otherCard)
		{
			return false;
		}

		public virtual IEnumerator OnOtherCardResolve(PlayableCard otherCard)
		{
			yield break;
		}

		public virtual bool RespondsToDrawn()
		{
			return false;
		}

		public virtual IEnumerator OnDrawn()
		{
			yield break;
		}
	}

	public abstract class AbilityBehaviour : TriggerReceiver
	{
		public abstract Ability Ability { get; }

		public PlayableCard Card => GetComponent<PlayableCard>();

		// The game flashes the card here; the stand-in shows nothing.
		protected IEnumerator PreSuccessfulTriggerSequence()
		{
			yield break;
		}
	}

	public abstract class SpecialCardBehaviour : TriggerReceiver
	{
		public PlayableCard Card => GetComponent<PlayableCard>();

		public PlayableCard PlayableCard => GetComponent<PlayableCard>();
	}

	public class Singleton<T> : MonoBehaviour where T : Singleton<T>
	{
		private static T instance;

		public static T Instance => instance ?? (instance = new GameObject(typeof(T).Name).AddComponent<T>());
	}

	public class LifeManager : Singleton<LifeManager>
	{
		public int PlayerDamage { get; private set; }

		public int OpponentDamage { get; private set; }

		public IEnumerator ShowDamageSequence(int damage, int numWeights, bool toPlayer, float waitAfter = 0.125f, GameObject alternateWeightPrefab = null, float waitBeforeCalcDamage = 0f, bool changeView = true)
		{
			if (toPlayer)
			{
				PlayerDamage += damage;
			}
			else
			{
				OpponentDamage += damage;
			}
			yield break;
		}
	}

	public class ViewManager : Singleton<ViewManager>
	{
		public View CurrentView { get; private set; }

		public void SwitchToView(View view, bool immediate = false, bool lockAfter = false)
		{
			CurrentView = view;
		}
	}

	public class BoardManager : Singleton<BoardManager>
	{
		private readonly List<CardSlot> playerSlots = new List<CardSlot> { new CardSlot(), new CardSlot(), new CardSlot(), new CardSlot() };

		public List<CardSlot> PlayerSlotsCopy => new List<CardSlot>(playerSlots);
	}
}
