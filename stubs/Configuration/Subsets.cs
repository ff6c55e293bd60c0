// Stand-in for the maker's framework: cloning and comparing configuration subsets by their stored values.
namespace Enterprise.Configuration.Subsets
{
	public interface IObjectCreator
	{
		T CloneObject<T>(T value);
	}

	public sealed class XmlObjectCreator : IObjectCreator
	{
		public T CloneObject<T>(T value)
		{
			return (T)SubsetXml.Deserialize(value.GetType(), SubsetXml.Serialize(value));
		}
	}

	public static class SubsetExtensions
	{
		/// <summary>
		/// Equal when every stored value, list items included, is the same.
		/// </summary>
		public static bool AreSubsetsEqual<T>(this T subset, T otherSubset)
		{
			return SubsetXml.Serialize(subset) == SubsetXml.Serialize(otherSubset);
		}
	}
}
