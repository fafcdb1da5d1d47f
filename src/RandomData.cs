/*
 * Presents random-data settings in a property grid. Series count, point count, file name and
 * compaction are forwarded to a DataValues object, and only the style flags are kept here.
 * Changing Series, Points or Style regenerates the data through DataValues.ResizeAndRandomize
 * unless the Disabled style bit is set.
 */
using System.ComponentModel;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	[DisplayName("Data")]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class RandomData : IPersistable {
		private DataValues _values;
		
		private RandomDataStyles _style;
		
		/// <summary>
		/// Leaves _values null; Attach must supply one before any property that reads it is used.
		/// </summary>
		public RandomData() {
		}
		
		internal RandomData(DataValues values) {
			_values = values;
		}
		
		private bool DesignMode {
			get {
				return _values.Ambient.DesignMode;
			}
		}
		
		public void Update() {
			Regenerate(0, 0, RandomFlags.Invalidate);
		}
		
		private void Regenerate(int series, int points, RandomFlags flags) {
			if ((_style & RandomDataStyles.Disabled) != 0) {
				return;
			}
			_values.ResizeAndRandomize(series, points, flags);
		}
		
		internal void Attach(DataValues values) {
			_values = values;
		}
		
		public override string ToString() {
			return "Data Settings";
		}
		
		[DefaultValue(null), NotifyParentProperty(true), Browsable(false)]
		public string File {
			get {
				return _values.RandomDataFile;
			}
			set {
				_values.RandomDataFile = value;
			}
		}
		
		[NotifyParentProperty(true), EldevexDescription("Data.Series"), DefaultValue(3)]
		public int Series {
			get {
				return _values.Series;
			}
			set {
				// Passes the new series count with zero for points; the Points setter passes them
				// the other way round.
				Regenerate(value, 0, RandomFlags.Invalidate);
			}
		}
		
		[EldevexDescription("Data.Points"), NotifyParentProperty(true), DefaultValue(10)]
		public int Points {
			get {
				return _values.Points;
			}
			set {
				Regenerate(0, value, RandomFlags.Invalidate);
			}
		}
		
		[NotifyParentProperty(true), DefaultValue(RandomDataStyles.None), Browsable(false)]
		public RandomDataStyles Style {
			get {
				return _style;
			}
			set {
				RandomDataStyles previous = _style;
				_style = value;
				// The XOR of old and new style equals Disabled only when that bit alone flipped,
				// and then regeneration is skipped. Any other change, including setting the same
				// value again, regenerates.
				if ((_style ^ previous) != RandomDataStyles.Disabled) {
					Regenerate(0, 0, RandomFlags.Invalidate);
				}
			}
		}
		
		[NotifyParentProperty(true), DefaultValue(0d), EldevexDescription("Data.CompactedBy")]
		public double CompactedBy {
			get {
				return _values.CompactedBy;
			}
			set {
				_values.CompactedBy = value;
			}
		}
		
		public void Reset() {
			// Style is cleared first so a Disabled bit cannot block regeneration at the defaults
			// of 3 series and 10 points.
			_style = RandomDataStyles.None;
			Regenerate(3, 10, RandomFlags.Invalidate);
		}
		
		void IPersistable.Serialize(bool saving, IPersistBase persist) {
			// Persists only the style; the other settings are held by DataValues.
			_style = (RandomDataStyles)persist.Serialize("RandomDataStyles", _style, RandomDataStyles.None);
		}
	}
}
