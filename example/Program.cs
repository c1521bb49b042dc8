using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// Does the loader's part: loads the plugins from this program's folder, then prints the cards they added.
	/// </summary>
	public static class Program
	{
		public static void Main()
		{
			int gameCards = CardManager.AllCardsCopy.Count;
			LoadPlugins(AppContext.BaseDirectory);
			// The side-deck properties, as the companion side-deck plugin reads them.
			string[] keys = new[] { "CSDIsSideDeck", "CSDSideDeckType", "CSDNumCards" }.Concat(Enumerable.Range(1, 7).Select(x => "CSDCard" + x)).ToArray();
			foreach (CardInfo card in CardManager.AllCardsCopy.Skip(gameCards))
			{
				string abilities = string.Join(", ", card.Abilities.Select(x => AbilitiesUtil.GetInfo(x)?.rulebookName ?? x.ToString()));
				string sideDeck = string.Join(" ", keys.Where(x => card.GetExtendedProperty(x) != null).Select(x => $"{x}={card.GetExtendedProperty(x)}"));
				Console.WriteLine($"{card.name} \"{card.displayedName}\" {card.Attack}/{card.Health} [{abilities}] {sideDeck}");
			}
		}

		/// <summary>
		/// Sets the plugins folder, loads the assemblies built against the loader found there and creates each
		/// [BepInPlugin] class on a GameObject, which runs its Awake.
		/// </summary>
		public static void LoadPlugins(string pluginPath)
		{
			Paths.PluginPath = pluginPath;
			string loader = typeof(BaseUnityPlugin).Assembly.GetName().Name;
			foreach (string file in Directory.GetFiles(pluginPath, "*.dll"))
			{
				Assembly assembly = Assembly.LoadFrom(file);
				if (assembly.GetReferencedAssemblies().Any(x => x.Name == loader))
				{
					foreach (Type type in assembly.GetTypes().Where(x => x.IsDefined(typeof(BepInPlugin))))
					{
						new GameObject(type.FullName).AddComponent(type);
					}
				}
			}
		}
	}
}
