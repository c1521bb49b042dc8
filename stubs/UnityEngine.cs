// Plain stand-in of the Unity engine: only what the plugin and its hosts use, so that their code runs
// outside the engine. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }
	}

	public class GameObject : Object
	{
		private readonly List<Component> components = new List<Component>();

		public GameObject(string name = "GameObject")
		{
			base.name = name;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component component = (Component)Activator.CreateInstance(componentType, true);
			component.gameObject = this;
			components.Add(component);
			// As in the engine, a new component's Awake runs at once, whether it is private or public.
			MethodInfo awake = componentType.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			awake?.Invoke(component, null);
			return component;
		}

		public T GetComponent<T>()
		{
			return GetComponents<T>().FirstOrDefault();
		}

		public List<T> GetComponents<T>()
		{
			return components.OfType<T>().ToList();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		// A component bears the name of its GameObject, as in the engine.
		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public List<T> GetComponents<T>()
		{
			return gameObject.GetComponents<T>();
		}
	}

	public class MonoBehaviour : Component
	{
	}

	public class WaitForSeconds
	{
		public WaitForSeconds(float seconds)
		{
		}
	}

	public static class Random
	{
		private static readonly System.Random random = new System.Random();

		// The upper bound is excluded, as with the engine's integer Range.
		public static int Range(int minInclusive, int maxExclusive)
		{
			return random.Next(minInclusive, maxExclusive);
		}
	}

	public class Texture2D : Object
	{
		public byte[] data;
	}

	public class Sprite : Object
	{
		public Texture2D texture;
	}
}
