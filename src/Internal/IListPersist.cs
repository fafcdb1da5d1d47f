namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// A collection whose items are persisted with their indexes (e.g. row and column)
	/// instead of their position in the enumeration.
	/// </summary>
	public interface IListPersist
	{
		int GetIndexes(out string[] names);
		void EnumeratedItemToIndex(object item, out int[] indexes, out object value);
		object ItemFromIndex(int[] indexes);
		void SetItem(int[] indexes, object item);
		void Clear();
	}
}
