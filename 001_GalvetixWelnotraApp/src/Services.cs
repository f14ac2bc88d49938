/*
 * Static registry keyed by the generic type argument, so an object registered as an interface must
 * be fetched with that same interface. Registering a null object throws ArgumentNullException,
 * registering a key twice throws through Dictionary.Add, Get of an absent key throws
 * KeyNotFoundException, and Clear empties the registry.
 */
using System;
using System.Collections.Generic;

namespace Galvetix.Welnotra.App
{
    public static class Services
	{
		private static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();
		
		public static void Clear()
		{
			_services.Clear();
		}

		public static TI Get<TI>()
		{
			var key = typeof(TI);
			if (!_services.ContainsKey(key))
			{
				throw new KeyNotFoundException($"No service registered with the key {typeof(TI).Name}");
			}

			return (TI)_services[key];
		}

		public static void RegisterSingleton<TI>(TI obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException(nameof(obj));
			}
			
			_services.Add(typeof(TI), obj);
		}
	}
}
