// Stand-in for the maker's framework: configuration subsets kept as one XML file each in a folder.
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Enterprise.Configuration
{
	public interface IConfigurationManager
	{
		T Load<T>();
		void Save<T>(T subset);
		void Modify<T>(Action<T> modify);
	}

	/// <summary>
	/// Each Load gives a fresh copy, a new subset where none is stored; a subset interface loads
	/// the subset class that implements it.
	/// </summary>
	public sealed class XmlConfigurationManager : IConfigurationManager
	{
		public XmlConfigurationManager(string folder)
		{
			_folder = folder;
		}

		public T Load<T>()
		{
			var subsetType = typeof(T).IsInterface
				? typeof(T).Assembly.GetTypes().Single(type => type.IsClass && !type.IsAbstract && typeof(T).IsAssignableFrom(type))
				: typeof(T);
			var path = GetPath(subsetType);

			return (T)(File.Exists(path) ? SubsetXml.Deserialize(subsetType, File.ReadAllText(path)) : Activator.CreateInstance(subsetType));
		}

		public void Save<T>(T subset)
		{
			Directory.CreateDirectory(_folder);
			File.WriteAllText(GetPath(subset.GetType()), SubsetXml.Serialize(subset));
		}

		public void Modify<T>(Action<T> modify)
		{
			var subset = Load<T>();
			modify(subset);
			Save(subset);
		}

		private string GetPath(Type subsetType)
		{
			return Path.Combine(_folder, subsetType.Name + ".xml");
		}

		private readonly string _folder;
	}

	internal static class SubsetXml
	{
		public static string Serialize(object subset)
		{
			using (var writer = new StringWriter())
			{
				new XmlSerializer(subset.GetType()).Serialize(writer, subset);
				return writer.ToString();
			}
		}

		public static object Deserialize(Type subsetType, string xml)
		{
			using (var reader = new StringReader(xml))
				return new XmlSerializer(subsetType).Deserialize(reader);
		}
	}
}
