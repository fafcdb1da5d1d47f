/*
 * Holds a chart's 3D view settings and turns its two view angles into rotation math. Angles are
 * kept as counts of 5-degree steps that index static sine and cosine tables, so RotatePoint does
 * no trigonometry of its own. Each public setter stores its value, may switch on Rotated or
 * Enabled, and asks the ambient owner to repaint with flags matching the change; with no ambient,
 * as on a detached clone, nothing is repainted. Persistence reads or writes the raw fields, then
 * refreshes the cached combined angle.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms {
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class Attributes3D : IPersistable, IRequiresAmbient {
		private const int DefaultAngle = 30; // Default Y and X angle
		private IAmbient ambient;
		private bool rotated;
		private bool enabled;
		private int perspective;
		private Shadow shadow;
		private int boxThickness;
		private int angleXStep; // angle x, in steps of AngleStep degrees
		private int angleYStep; // angle y, in steps of AngleStep degrees
		private double combinedAngle;
		private int depth;
		private bool cluster;
		const int AngleStep = 5; // multiples
		/// <summary>
		/// Shared by all instances: 73 entries cover 0 to 360 degrees in 5-degree steps, filled
		/// once by the first constructor.
		/// </summary>
		static double[] sinTable;
		static double[] cosTable;

		internal Attributes3D(IAmbient ambient) {
			this.ambient = ambient;
			// Both angles start at step 6; the tables are filled before UpdateCombinedAngle reads
			// them.
			angleXStep = angleYStep = DefaultAngle / AngleStep; // 6 units = 30 degrees...

			shadow = Shadow.Fixed;
			depth = 100;
			if (sinTable == null) {
				sinTable = new double[73];
				cosTable = new double[73];
				for ( int index = 0; index <= 72; index++) {
					sinTable[index] = System.Math.Sin(GeometryHelper.DegreesToRadians(index * (AngleStep)));
					cosTable[index] = System.Math.Cos(GeometryHelper.DegreesToRadians(index * (AngleStep)));
				}
			}
			UpdateCombinedAngle();
		}

		void Repaint(RepaintFlags flags) {
			if (ambient != null)
				ambient.Repaint(flags);
		}

		/// <summary>
		/// Assigns only when off, so an already enabled object gets no extra repaint from the
		/// Enabled setter.
		/// </summary>
		void EnsureEnabled() {
			if (!Enabled)
				Enabled = true;
		}

		/// <summary>
		/// Setting Rotated also runs EnsureEnabled, so the angle and perspective setters switch on
		/// both flags.
		/// </summary>
		void EnsureRotated() {
			if (!Rotated)
				Rotated = true;
		}

		/// <summary>
		/// The same calls load or save, depending on the persist object, through ref fields; angles
		/// are stored as step counts, not degrees, with defaults matching the constructor.
		/// </summary>
		void IPersistable.Serialize(bool saving, IPersistBase persist) {
			persist.Serialize("Enabled", ref enabled, false);
			persist.Serialize("Rotated", ref rotated, false);
			persist.Serialize("AngleX", ref angleXStep, DefaultAngle / AngleStep);
			persist.Serialize("AngleY", ref angleYStep, DefaultAngle / AngleStep);
			persist.Serialize("Perspective", ref perspective, 0);
			persist.Serialize("Depth", ref depth, 100);
			persist.Serialize("Cluster", ref cluster, false);
			persist.Serialize("BoxThickness", ref boxThickness, 0);
			shadow = (Shadow)persist.Serialize("Shadow", (Enum)shadow, (Enum)Shadow.Fixed);
			UpdateCombinedAngle();
		}

		internal double CombinedAngle {
			get {
				return combinedAngle;
			}
		}

		/// <summary>
		/// Adds 90 degrees to atan2(tan X, cos Y). With both angles at 30: tan 30 ≈ 0.577 and cos
		/// 30 ≈ 0.866, atan2 gives about 33.7, so the result is about 123.7.
		/// </summary>
		void UpdateCombinedAngle() {
			combinedAngle = 90.0 + GeometryHelper.RadiansToDegrees(Math.Atan2(sinTable[angleXStep] / cosTable[angleXStep], cosTable[angleYStep]));
		}

		/// <summary>
		/// Rotates about the Y axis first, then about the X axis using the z produced by the first
		/// turn; results are truncated to int. A zero step is skipped because it would leave the
		/// coordinates unchanged.
		/// </summary>
		internal void RotatePoint(ref Point3D point) {
			int x = point.x;
			int y = point.y;
			int z = point.z;
			if (angleYStep != 0) {
				point.z = (int)(z * cosTable[angleYStep] - x * sinTable[angleYStep]);
				point.x = (int)(x * cosTable[angleYStep] + z * sinTable[angleYStep]);
				z = point.z;
			}
			if (angleXStep != 0) {
				point.y = (int)(y * cosTable[angleXStep] + z * sinTable[angleXStep]);
				point.z = (int)(z * cosTable[angleXStep] - y * sinTable[angleXStep]);
			}
		}

		internal Attributes3D CloneDetached() {
			// Shallow copy; clearing ambient keeps the clone's setters from repainting the owner.
			Attributes3D clone = (Attributes3D) MemberwiseClone();
			clone.ambient = null;
			return clone;
		}

		public override string ToString() {
			return "3D Attributes";
		}

		[
		DefaultValue(false), 
		EldevexDescription("Attributes3D.Enabled"), 
		NotifyParentProperty(true)]
		public bool Enabled {
			get {
				return enabled;
			} set {
				enabled = value;
				Repaint(RepaintFlags.RepaintArea | RepaintFlags.View3D);
			}
		}

		[
		EldevexDescription("Attributes3D.BoxThickness"),
		NotifyParentProperty(true), 
		DefaultValue(0)]
		public int BoxThickness {
			get {
				return boxThickness;
			} set {
				boxThickness = value;
				EnsureEnabled();
				Repaint(RepaintFlags.Redraw);
			}
		}

		[
		DefaultValue(100), 
		EldevexDescription("Attributes3D.Depth"),
		NotifyParentProperty(true),
		RefreshProperties(RefreshProperties.All)]
		public int Depth {
			get {
				return depth;
			} set {
				depth = value;
				EnsureEnabled();
				Repaint(RepaintFlags.Redraw);
			}
		}

		[
		DefaultValue(false), 
		EldevexDescription("Attributes3D.Cluster")]
		public bool Cluster {
			get {
				return cluster;
			} set {
				cluster = value;
				EnsureEnabled();
				Repaint(RepaintFlags.Redraw | RepaintFlags.DoNotAnimate | RepaintFlags.View3D);
			}
		}

		[
		NotifyParentProperty(true),
		DefaultValue(Shadow.Fixed),
		EldevexDescription("Attributes3D.Shadows")]
		public Shadow Shadow {
			get {
				return shadow;
			} set {
				shadow = value;
				EnsureEnabled();
				Repaint(RepaintFlags.LegendNeedsUpdate);
			}
		}

		[
		NotifyParentProperty(true), 
		DefaultValue(false), 
		EldevexDescription("Attributes3D.Rotated"),
		RefreshProperties(RefreshProperties.All)]
		public bool Rotated {
			get {
				return rotated;
			} set {
				rotated = value;
				EnsureEnabled();
				Repaint(RepaintFlags.Curves | RepaintFlags.ResetCurves | RepaintFlags.Labels | RepaintFlags.RecalculateScale | RepaintFlags.LegendNeedsUpdate | RepaintFlags.Redraw | RepaintFlags.DoNotAnimate | RepaintFlags.View3D);
			}
		}

		[
		DefaultValue(30), 
		EldevexDescription("Attributes3D.AngleX"),
		NotifyParentProperty(true),
		RefreshProperties(RefreshProperties.All)]
		public int AngleX {
			get {
				return angleXStep * AngleStep;
			} set {
				GeometryHelper.NormalizeAngleInt(ref value);
				// Values above 180 are raised to at least 270 and the others are capped at 90,
				// then truncated to a whole step: 47 becomes step 9 and reads back as 45.
				angleXStep = (value>180?Math.Max(270, value):Math.Min(90, value)) / AngleStep;
				// The cached angle is refreshed before EnsureRotated, so any repaint it triggers
				// sees the new angle.
				UpdateCombinedAngle();
				EnsureRotated();
				Repaint(RepaintFlags.Redraw);
			}
		}

		[
		DefaultValue(30), 
		EldevexDescription("Attributes3D.AngleY"),
		NotifyParentProperty(true),
		RefreshProperties(RefreshProperties.All)
		]
		public int AngleY {
			get {
				return angleYStep * AngleStep;
			} set {
				GeometryHelper.NormalizeAngleInt(ref value);
				// Truncates to a whole step, as AngleX does, but with no range clamp.
				angleYStep = value / AngleStep;
				UpdateCombinedAngle();
				EnsureRotated();
				Repaint(RepaintFlags.Redraw);
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Perspective {
			get {
				return perspective;
			} set {
				perspective = value;
				EnsureRotated();
				Repaint(RepaintFlags.ResetCurves | RepaintFlags.Curves | RepaintFlags.Redraw);
			}
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient) {
			this.ambient = ambient;
		}

	}
}
