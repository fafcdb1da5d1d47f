/*
 * Saves and loads the chart through an IPersistBase, and also serves as adornment host,
 * deserialization callback and source of culture-specific resources. SerializeContents is a single
 * routine for both directions: each Serialize call's result is assigned back, so one line writes a
 * field on save and replaces it on load. A pass checks the header, suspends frame layout, detaches
 * the gallery and extensions through ClearAmbientLink, then handles the header fields and the
 * sections selected by FileContents bits. On save it ends with RestoreAmbientLink; on load it ends
 * with OnDeserialization, which relinks every child object to the chart and restores that link.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms {
	public partial class Chart : Control, IDeserializationCallback, IFrameClient, IAdornmentHost, IContainerX, IDualData, IDataAmbient, IPaintDCHost, IPersistable, ISerializable, ISupportInitialize, IChartComponent {

		/// <summary>
		/// Written as the build on save; a file with a larger build is rejected on load, and a
		/// build below 2 skips the Zoom entry.
		/// </summary>
		private const int CurrentBuild = 10;
		/// <summary>
		/// Bits of flags cleared before saving; on load, the stored value's bits in this mask are
		/// copied into persist.Flags.
		/// </summary>
		private const ChartStateFlags PersistedStateMask = (ChartStateFlags)0xE0;
		/// <summary>
		/// Bits taken from the stored flags on load.
		/// </summary>
		private const ChartStateFlags StoredStateMask = (ChartStateFlags)0xFFFF;
		/// <summary>
		/// Bits kept from the in-memory flags on load, so reading a file leaves them unchanged.
		/// </summary>
		private const ChartStateFlags RuntimeStateMask = (ChartStateFlags)0x7FFF0000;

		#region IAdornmentHost Members

		/// <summary>
		/// Only Title is answered, with the measured height of the title chosen by
		/// GetTitleForElement; any other element, or no matching title, yields null.
		/// </summary>
		object IAdornmentHost.GetElementInfo(IGraphicsEx g, AdornmentElement element) {
			switch(element) {
				case AdornmentElement.Title:
					Title title = GetTitleForElement(element);
					if(title == null) return null;
					return title.MeasureHeight(g);
			}
			return null;
		}

		/// <summary>
		/// Only BackColor is handled: a Color is set directly, and any other value is cast to
		/// ElementColor, so a value of another type fails the cast.
		/// </summary>
		void IAdornmentHost.SetElementInfo(AdornmentElement element, object value) {
			switch(element) {
				case AdornmentElement.BackColor:
					if(value is Color) backColorAmbient.Set((Color)value);
					else backColorAmbient.Element = (ElementColor)value;
					break;
			}
		}

		/// <summary>
		/// With graphics the title is drawn and flag b is set; with null graphics only flag f is
		/// set. Either way the title is passed to frame.AddObjectToShow.
		/// </summary>
		void IAdornmentHost.DrawElement(IGraphicsEx graphics, AdornmentElement element, ref Rectangle rectangle) {
			Title title = GetTitleForElement(element);
			if(title == null) return;
			if(graphics != null) {
				SeriesMarkPainter painter = new SeriesMarkPainter(graphics);
				title.DrawElement(painter, null, ref rectangle, true, HighlightState.Normal);
				title.Flags |= TitleFlags.b;
			} else {
				title.Flags |= TitleFlags.f;
			}
			frame.AddObjectToShow(title);
		}

		/// <summary>
		/// Nothing is painted while frame is null.
		/// </summary>
		void IAdornmentHost.PaintBackground(ref PaintInfo pi, ref Rectangle bounds, DockBorder inflate) {
			if(frame != null)
				AdornmentPainter.FillRectangle(ref pi, ref bounds, frame.Background, BackColor);
		}

		IFrameAmbient IAdornmentHost.FrameAmbient {
			get {
				return this;
			}
		}

		/// <summary>
		/// Returns null when no titles exist or the element is not Title; otherwise the top-docked
		/// title matched with TitleFlags.c.
		/// </summary>
		private Title GetTitleForElement(AdornmentElement element) {
			if(titles == null) return null;
			switch(element) {
				case AdornmentElement.Title:
					return titles.FindTitleByDock(DockArea.Top, TitleFlags.c);
				default:
					return null;
			}
		}

		private void AttachAdornment(IAdornment item) {
			if(item != null)
				item.Host = this;
		}
		#endregion
		#region IDeserializationCallback Members

		/// <summary>
		/// Runs after .NET deserialization and at the end of every load through SerializeContents.
		/// Global attributes are attached first because the scale orientation is computed from
		/// them; then each child collection gets this chart as its ambient. RestoreAmbientLink
		/// clears the serializing state before data compaction, layout and conditional
		/// recalculation, and the full repaint comes last so it reflects all of them.
		/// </summary>
		void IDeserializationCallback.OnDeserialization(object sender) {
			globalAttributes.AttachChart(this);
			scaleEngine.m_bHorizontal = globalAttributes.ComputeHorizontal();
			((IAmbient)this).ReloadLegendBox();
			DravoTec.WinForms.Internal.AmbientUtils.SetAmbient(titles, this);
			DravoTec.WinForms.Internal.AmbientUtils.SetAmbient(dataValues, this);
			DravoTec.WinForms.Internal.AmbientUtils.SetAmbient(seriesAttributes, this);
			DravoTec.WinForms.Internal.AmbientUtils.SetAmbient(pointAttributes, this);
			DravoTec.WinForms.Internal.AmbientUtils.SetAmbient(printer, this);
			DravoTec.WinForms.Internal.AmbientUtils.SetAmbient(conditionalAttributes, this);
			DravoTec.WinForms.Internal.AmbientUtils.SetAmbient(panes, this);
			DravoTec.WinForms.Internal.AmbientUtils.SetAmbient(axisXCollection, this);
			DravoTec.WinForms.Internal.AmbientUtils.SetAmbient(dataGrid, this);
			DravoTec.WinForms.Internal.AmbientUtils.SetAmbient(legendBox, this);
			DravoTec.WinForms.Internal.AmbientUtils.SetAmbient(toolBar, this);
			DravoTec.WinForms.Internal.AmbientUtils.SetAmbient(menuBar, this);
			DravoTec.WinForms.Internal.AmbientUtils.SetAmbient(marginSettings, this);
			DravoTec.WinForms.Internal.AmbientUtils.SetAmbient(attributes3D, this);
			AttachAdornment(adornment);
			AttachAdornment(frame.Border);
			AttachAdornment(frame.Background);
			if(dataSourceSettings != null) dataSourceSettings.AttachChart(this);
			if(personalizeAttributes != null) personalizeAttributes.SetChart(this);
			RestoreAmbientLink();
			// A nonzero CompactedBy is applied again with the same value.
			if(dataValues.CompactedBy != 0)
				dataValues.Compact(dataValues.CompactedBy);
			ApplyDoubleBuffer();
			ApplyPendingLayout();
			if(conditionalAttributes != null) conditionalAttributes.Recalculate();
			ApplyRepaintFlags(RepaintFlags.All);
		}
		#endregion
		#region CultureInfo

		/// <summary>
		/// Uses the current UI culture while the culture is inherited, otherwise the culture stored
		/// on the chart.
		/// </summary>
		internal CultureInfo CultureResource {
			get {
				return ambientCulture.IsFromAmbient ? CultureInfo.CurrentUICulture : ambientCulture.Get(null);
			}
		}
		/// <summary>
		/// GetResourceSet is asked to create the set if needed and to fall back to parent cultures.
		/// </summary>
		internal ResourceSet GetResourceSetFor(string name, Type type) {
			ResourceManager manager = CreateResourceManager(name, type);
			return manager.GetResourceSet(CultureResource, true, true);
		}
		internal static ResourceManager CreateResourceManager(string name, Type type) {
			return new ResourceManager(ResourceKey(name), typeof(Chart).Assembly, type);
		}
		/// <summary>
		/// Example: "Chart" becomes "_Chart_pers"; the invariant culture keeps the key independent
		/// of the user's locale.
		/// </summary>
		internal static String FormatPersistKey(string name) {
			return String.Format(CultureInfo.InvariantCulture, "_{0}_pers", name);
		}
		/// <summary>
		/// Loaded once and cached, so a later change of CultureResource does not affect the cached
		/// set.
		/// </summary>
		internal void EnsureResourceSet() {
			if(stringResources == null) {
				stringResources = GetResourceSetFor("CfxStrings", null);
			}
		}
		#endregion
		#region LicenseAllowsChartX
		internal bool HasLicenseError {
			get {
				// True whenever the usage flags are anything other than ResourceKind.Text.
				return (licenseInfo.GetUsageFlags() != ResourceKind.Text);
			}
		}
		#endregion
		/// <summary>
		/// True between ClearAmbientLink and RestoreAmbientLink.
		/// </summary>
		internal bool IsSerializing {
			get {
				return (flags & ChartStateFlags.n) != 0;
			}
		}

		#region IPersist Members

		void IPersistable.Serialize(bool saving, IPersistBase persist) {
			SerializeContents(saving, persist);
		}

		private void SerializeContents(bool saving, IPersistBase persist) {
			int build = CurrentBuild;
			bool isTemplate = (persist.Flags & PersFlags.Template) != 0;
			// The persist must accept the "CFX7" signature; otherwise a FormatException with a
			// localized message is thrown.
			if(!persist.Start(this, "CFX7", PersFlags.None))
				throw new System.FormatException(GetLocalizedString("InvalidFileFormat"));
			// Balanced by the decrement after all sections are handled.
			frame.IgnoreLayout++;

			// When saving a template, an empty conditional-attributes collection is dropped and
			// the legend box is reloaded to match.
			if(saving && (persist.Flags & PersFlags.Template) != 0 && conditionalAttributes != null && conditionalAttributes.Count == 0) {
				conditionalAttributes = null;
				((IAmbient)this).ReloadLegendBox();
			}

			ClearAmbientLink();
			FileContents contents = (FileContents)persist.FileContents;
			// Templates skip the header, so build stays CurrentBuild and contents come from
			// persist.FileContents.
			if(!isTemplate) {
				persist.Serialize("_Build", ref build, build);
				// Example: a file with build 11 is rejected, while build 10 or lower is accepted.
				if(build > CurrentBuild)
					throw new System.FormatException(GetLocalizedString("InvalidFileVersion"));
				persist.Serialize("CodePage", ref codePage, 0);
				contents = (FileContents)persist.Serialize(null, contents, contents);
				// On load the file's content mask replaces the one on persist.
				if(!saving)
					persist.FileContents = (int)contents;
				// On save the PersistedStateMask bits are cleared and flag b is set before flags
				// are written.
				if(saving) {
					flags &= ~PersistedStateMask;
					flags |= ChartStateFlags.b;
				}
				ChartStateFlags storedFlags = (ChartStateFlags)persist.Serialize("InternalFlags", flags, flags);
				if(!saving) {
					// Example: stored 0x000000A5 with in-memory 0x00030010 gives persist.Flags an
					// extra 0xA0 and flags 0x000300A5.
					persist.Flags |= (PersFlags)(int)(storedFlags & PersistedStateMask);
					flags = (storedFlags & StoredStateMask) | (flags & RuntimeStateMask);
				}
			}
			// Exposes the file's build on persist for the rest of the pass.
			persist.FileVersion = build;

			if((contents & FileContents.License) != 0 && !isTemplate)
				SerializeLicense(saving, persist);

			if((contents & FileContents.General) != 0) {
				// The third argument of these calls is the default value.
				smoothFlags = (SmoothFlags)persist.Serialize("Antialiasing", smoothFlags, SmoothFlags.Smooth | SmoothFlags.SmoothingMode | SmoothFlags.PixelOffsetMode);
				fileContentsMask = (FileContents)persist.Serialize("TemplateMask", fileContentsMask, FileContents.Template);
				marginSettings = (Margins)persist.Serialize("Margins", marginSettings, "Margins", ObjFlags.Optional);
				attributes3D = (Attributes3D)persist.Serialize("View3D", attributes3D, "Attributes3D", ObjFlags.None);
				axesStyleSetting = (AxesStyle)persist.Serialize("AxesStyle", axesStyleSetting, AxesStyle.FlatFrame);
				SerializeStyles(saving, persist, isTemplate);
				persist.Serialize("ToolTipFormat", ref templateName);
				personalizeAttributes = (PersonalizeAttributes)persist.Serialize("Personalize", personalizeAttributes, "PersonalizeAttributes", DravoTec.WinForms.Internal.ObjFlags.Existing);
				if(!isTemplate)
					SerializeStringTable(saving, persist);
				ambientCulture.Serialize("Culture", saving, persist);
				highlightAttributes = (HighlightAttributes)persist.Serialize("Highlight", highlightAttributes, "HighlightAttributes", ObjFlags.ReadOnly);
			}

			if((contents & FileContents.ColorsAndStyles) != 0) {
				backColorAmbient.Serialize("BackColor", persist);
				plotAreaColorAmbient.Serialize("PlotAreaColor", persist);
				foreColorAmbient.Serialize("ForeColor", persist);
				persist.Serialize("PageColor", ref pageColorValue);
				adornment = (IAdornment)persist.Serialize("InsideBackObject", adornment, null, ObjFlags.Interface);
			}
			if((contents & FileContents.Fonts) != 0)
				persist.Serialize("Font", ref chartFont);

			// Data is never part of a template; after loading, the active data becomes the loaded
			// values and random data is attached to them.
			if((contents & FileContents.Data) != 0 && !isTemplate) {
				dataValues = (DataValues)persist.Serialize("Data", dataValues, "DataValues", DravoTec.WinForms.Internal.ObjFlags.None);
				randomData = (RandomData)persist.Serialize("RandomData", randomData, "RandomData", DravoTec.WinForms.Internal.ObjFlags.None);
				if(!saving) {
					activeDataValues = dataValues;
					if(randomData != null)
						randomData.Attach(dataValues);
				}
				scaleEngine.k();
			}

			// Panes and X axes are handled for every content mask.
			panes = (PaneCollection)persist.Serialize("Panes", panes, "PaneCollection", ObjFlags.ReadOnly | ObjFlags.Ambient);
			axisXCollection = (AxisXCollection)persist.Serialize("AxesX", axisXCollection, "AxisXCollection", ObjFlags.ReadOnly | ObjFlags.Ambient);
			if((contents & FileContents.ScrollZoomInfo) != 0 && build >= 2)
				persist.Serialize("Zoom", ref isLoading, false);
			conditionalAttributes = (ConditionalAttributesCollection)persist.Serialize("ConditionalAttributes", conditionalAttributes, "ConditionalAttributesCollection", ObjFlags.Ambient);

			// A full load (no Merge) disposes the global attributes and reinitializes them before
			// reading, while a merge reads onto the existing object.
			if(!saving && (persist.Flags & PersFlags.Merge) == 0) {
				DravoTec.WinForms.AdornmentPainter.DisposeObject(globalAttributes);
				globalAttributes.InitializeAmbient(this);
			}
			globalAttributes = (GlobalAttributes)persist.Serialize("AllSeries", globalAttributes, "GlobalAttributes", ObjFlags.None);

			if((contents & FileContents.SeriesAttributes) != 0) {
				// When loading and no series collection exists, one is created and synced with the
				// active data before being filled.
				if(!saving && seriesAttributes == null && persist.CanSerialize("series")) {
					seriesAttributes = new SeriesAttributesCollection(this);
					seriesAttributes.SyncWithData(activeDataValues);
				}
				seriesAttributes = (SeriesAttributesCollection)persist.Serialize("Series", seriesAttributes, "SeriesAttributesCollection", ObjFlags.Ambient);
			}

			if((contents & FileContents.PerPointAttributes) != 0) {
				// conditionalAttributes already holds the loaded value here; while it is
				// non-empty, per-point attributes are not read or written, and on load they are
				// discarded.
				if(conditionalAttributes != null && conditionalAttributes.Count != 0) {
					if(!saving)
						pointAttributes = null;
				} else {
					if(!saving && pointAttributes == null && persist.CanSerialize("Points"))
						pointAttributes = new PointAttributesCollection(this);
					pointAttributes = (PointAttributesCollection)persist.Serialize("Points", pointAttributes, "PointAttributesCollection", DravoTec.WinForms.Internal.ObjFlags.Ambient);
				}
			}

			if((contents & FileContents.Titles) != 0)
				titles = (TitleCollection)persist.Serialize("Titles", titles, "TitleCollection", DravoTec.WinForms.Internal.ObjFlags.Ambient);
			if((contents & FileContents.ColorsAndStyles) != 0)
				SerializePalette(saving, persist, isTemplate);
			if((contents & FileContents.PrinterInfo) != 0)
				printer = (Printer)persist.Serialize("Printer", printer, "Printer", ObjFlags.None);
			if((contents & FileContents.Extensions) != 0)
				SerializeExtensions(saving, persist, (contents & FileContents.ReuseExtensions) != 0);
			if((contents & FileContents.DockableBars) != 0)
				SerializeLayout(saving, persist, isTemplate);
			if((contents & FileContents.DataBind) != 0)
				dataSourceSettings = (DataSourceSettings)persist.Serialize("DataSourceSettings", dataSourceSettings, "DataSourceSettings", ObjFlags.None);

			// The persist is disposed here, so the caller must not use it after this method
			// returns.
			frame.IgnoreLayout--;
			((IDisposable)persist).Dispose();

			// Saving only restores the link; loading goes through OnDeserialization and then
			// requests a delayed redraw for templates or files without a Scale section.
			if(saving) {
				RestoreAmbientLink();
				return;
			}
			((IDeserializationCallback)this).OnDeserialization(null);
			if(isTemplate || (contents & FileContents.Scale) == 0)
				ApplyRepaintFlags(RepaintFlags.DelayRedraw);
		}

		/// <summary>
		/// Sets the flag read by IsSerializing, deactivates the gallery and detaches the
		/// extensions; RestoreAmbientLink undoes each step in reverse order.
		/// </summary>
		private void ClearAmbientLink() {
			flags |= ChartStateFlags.n;
			globalAttributes.ActivateGallery(false);
			if(extensions != null)
				extensions.AttachTo(null);
		}

		private void RestoreAmbientLink() {
			flags &= ~ChartStateFlags.n;
			if(extensions != null)
				extensions.AttachTo(this);
			globalAttributes.ActivateGallery(true);
		}

		/// <summary>
		/// Handles the license key and the usage flags under empty entry names.
		/// </summary>
		private void SerializeLicense(bool saving, IPersistBase persist) {
			string gLicenSign = licenseInfo.LicenseKey;
			persist.Serialize("", ref gLicenSign);
			ResourceKind result = licenseInfo.GetUsageFlags();
			result = (ResourceKind)persist.Serialize("", result, ResourceKind.Text);
		}

		#endregion
	}
}
