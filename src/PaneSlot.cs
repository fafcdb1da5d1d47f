namespace DravoTec.WinForms
{
	/// <summary>
	/// Where the painter is in a pane: the cluster (depth row) and the village (side-by-side column) of the current series.
	/// </summary>
	internal struct PaneSlot
	{
		public int clusterID;
		public int villageID;
	}
}
