// Stand-in for uFrame's IOC container (uFrame is not available here): instances by type and name, [Inject] filling.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using uFrame.Kernel;

namespace uFrame.IOC
{
	public class UFrameContainer : IUFrameContainer
	{
		sealed class Entry
		{
			public Type Type;
			public string Name;
			public object Instance;
		}

		// In registration order: ResolveAll and InjectAll keep it.
		readonly List<Entry> entries = new List<Entry>();

		public void RegisterInstance<T>(T instance, string name = null)
		{
			RegisterInstance(typeof(T), instance, name);
		}

		public void RegisterInstance(Type baseType, object instance, string name = null)
		{
			var entry = entries.FirstOrDefault(e => e.Type == baseType && e.Name == name);
			if (entry == null) entries.Add(new Entry { Type = baseType, Name = name, Instance = instance });
			else entry.Instance = instance;
		}

		public void RegisterService(ISystemService service)
		{
			RegisterInstance(typeof(ISystemService), service, service.GetType().Name);
			RegisterInstance(service.GetType(), service);
		}

		public T Resolve<T>(string name = null, bool requireInstance = false, params object[] args) where T : class
		{
			return (T)Resolve(typeof(T), name, requireInstance, args);
		}

		// Only registered instances are handed out; an unknown type resolves to null.
		public object Resolve(Type baseType, string name = null, bool requireInstance = false, params object[] args)
		{
			// requireInstance and args are ignored and nothing is ever constructed. uFrame's
			// container can create an instance of a mapped type with those arguments.
			var entry = entries.FirstOrDefault(e => e.Type == baseType && e.Name == name)
				?? (name == null ? entries.FirstOrDefault(e => e.Type == baseType) : null)
				?? (name == null ? entries.FirstOrDefault(e => e.Instance != null && baseType.IsInstanceOfType(e.Instance)) : null);
			return entry?.Instance;
		}

		public IEnumerable<T> ResolveAll<T>()
		{
			return entries.Select(e => e.Instance).OfType<T>().Distinct().ToList();
		}

		public void Inject(object obj)
		{
			if (obj == null) return;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var type = obj.GetType(); type != null && type != typeof(object); type = type.BaseType)
			{
				foreach (var field in type.GetFields(flags))
				{
					var attr = field.GetCustomAttribute<InjectAttribute>();
					if (attr == null) continue;
					var value = Resolve(field.FieldType, attr.Name);
					if (value != null) field.SetValue(obj, value);
				}
				foreach (var property in type.GetProperties(flags))
				{
					var attr = property.GetCustomAttribute<InjectAttribute>();
					if (attr == null || !property.CanWrite) continue;
					var value = Resolve(property.PropertyType, attr.Name);
					if (value != null) property.SetValue(obj, value, null);
				}
			}
		}

		public void InjectAll()
		{
			foreach (var instance in entries.Select(e => e.Instance).Where(i => i != null).Distinct().ToList())
				Inject(instance);
		}
	}
}
