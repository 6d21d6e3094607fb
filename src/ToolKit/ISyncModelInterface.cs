namespace Tortavel.ToolKit
{
	/// <summary>
	/// A player-data model that can be merged with a copy from another device.
	/// </summary>
	public interface ISyncModelInterface<T>
	{
		void Merge(T data);

		string UUID { get; }
	}
}
