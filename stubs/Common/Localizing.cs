// Stand-in for the maker's framework: localized strings, read from a resource manager.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Enterprise.Common.Localizing
{
	public interface IResourceProvider
	{
		string GetString(string name);
	}

	/// <summary>
	/// Names on an enum member the resource string that localizes it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class ResourceNameAttribute : Attribute
	{
		public ResourceNameAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	public static class AttributeBasedEnumValueLocalizer<T>
	{
		public static string GetLocalizedValue(T value, IResourceProvider resourceProvider)
		{
			var attribute = typeof(T).GetField(value.ToString())?.GetCustomAttributes(typeof(ResourceNameAttribute), false).Cast<ResourceNameAttribute>().FirstOrDefault();
			if (attribute == null)
				throw new InvalidEnumValueException(value);

			return resourceProvider.GetString(attribute.Name);
		}
	}

	/// <summary>
	/// Reads the strings of a compiled .resx in the current UI culture; a missing name throws.
	/// </summary>
	public sealed class ResourceManagerResourceProvider : IResourceProvider
	{
		public ResourceManagerResourceProvider(string baseName, Assembly assembly)
		{
			_resourceManager = new ResourceManager(baseName, assembly);
		}

		public string GetString(string name)
		{
			return _resourceManager.GetString(name, CultureInfo.CurrentUICulture) ?? throw new MissingManifestResourceException("No resource string " + name);
		}

		private readonly ResourceManager _resourceManager;
	}
}
