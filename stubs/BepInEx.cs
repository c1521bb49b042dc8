// Plain stand-in of the BepInEx loader: the plugin base class, its attributes, its logger and the plugins
// folder. Loading plugins is left to whoever hosts them, as the example does.
using System;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
	[AttributeUsage(AttributeTargets.Class)]
	public class BepInPlugin : Attribute
	{
		public BepInPlugin(string GUID, string Name, string Version)
		{
			this.GUID = GUID;
			this.Name = Name;
			this.Version = Version;
		}

		public string GUID { get; }

		public string Name { get; }

		public string Version { get; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class BepInDependency : Attribute
	{
		public enum DependencyFlags
		{
			HardDependency = 1,
			SoftDependency = 2
		}

		public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
		{
			this.DependencyGUID = DependencyGUID;
			this.Flags = Flags;
		}

		public string DependencyGUID { get; }

		public DependencyFlags Flags { get; }
	}

	public abstract class BaseUnityPlugin : MonoBehaviour
	{
		protected BaseUnityPlugin()
		{
			Logger = new Logging.ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
		}

		protected Logging.ManualLogSource Logger { get; }
	}

	public static class Paths
	{
		// The folder that plugins and their art are loaded from.
		public static string PluginPath { get; set; }
	}

	public static class Utility
	{
		public static bool IsNullOrWhiteSpace(string self)
		{
			return self == null || self.Trim().Length == 0;
		}
	}
}

namespace BepInEx.Logging
{
	public class ManualLogSource
	{
		public ManualLogSource(string sourceName)
		{
			SourceName = sourceName;
		}

		public string SourceName { get; }

		public void LogInfo(object data)
		{
			Console.WriteLine($"[Info   :{SourceName}] {data}");
		}
	}
}
