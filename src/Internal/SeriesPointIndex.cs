/*
 * Identifies a point within a series and is compared by both indexes, ignoring inBetween.
 */
namespace DravoTec.WinForms.Internal
{
	public sealed class SeriesPointIndex
	{
		public enum InternalEnum
		{
			All = 0

		}
		public int series;
		public int point;
		public bool inBetween;
		public SeriesPointIndex(int seriesIndex, int pointIndex)
		{
			this.series = seriesIndex;
			this.point = pointIndex;
		}
		public override bool Equals(object obj)
		{
			SeriesPointIndex seriesPointIndex = obj as SeriesPointIndex;
			return seriesPointIndex != null && seriesPointIndex.series == this.series && seriesPointIndex.point == this.point;
		}
		public override int GetHashCode()
		{
			// Series 2 and point 3 give 2*65535+3 = 131073.
			return this.series * 65535 + this.point;
		}
		/// <summary>
		/// Any negative series is reported as the boxed All value; otherwise the boxed index is
		/// returned.
		/// </summary>
		public object SeriesInternal
		{
			get
			{
				if (this.series < 0)
				{
					return SeriesPointIndex.InternalEnum.All;
				}
				return this.series;
			}
		}
	}
}
