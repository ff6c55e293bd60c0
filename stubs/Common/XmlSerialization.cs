// Stand-in for the maker's framework: XML serializers over System.Xml.Serialization.
using System.IO;
using System.Xml.Serialization;

namespace Enterprise.Common.XmlSerialization
{
	public interface IXmlSerializer<out T>
	{
		T Deserialize(string xml);
	}

	public interface IXmlSerializerProvider
	{
		IXmlSerializer<T> GetXmlSerializer<T>();
	}

	public sealed class XmlSerializerProvider : IXmlSerializerProvider
	{
		public IXmlSerializer<T> GetXmlSerializer<T>()
		{
			return new Serializer<T>();
		}

		private sealed class Serializer<T> : IXmlSerializer<T>
		{
			public T Deserialize(string xml)
			{
				using (var reader = new StringReader(xml))
					return (T)_serializer.Deserialize(reader);
			}

			private readonly XmlSerializer _serializer = new XmlSerializer(typeof(T));
		}
	}
}
