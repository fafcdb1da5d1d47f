/*
 * Clears or rebuilds the chart's cached sub-objects and visual state, and handles zoom,
 * repaint-flag and style changes. ReleaseState works through ChartActions bits in a fixed order,
 * and the suspended flag decides whether released objects are disposed or default adornments and
 * commands are rebuilt. ApplyUserZoom turns a pixel rectangle into value ranges on every axis
 * inside one BeginUpdate/EndUpdate batch. AccumulateRepaint expands repaint flags into the flags
 * that depend on them and merges them into the engine's pending set. Palette names are built once
 * into a static array that every chart shares.
 */
using System;
using System.ComponentModel;
using DravoTec.WinForms.Adornments;
namespace DravoTec.WinForms
{
    public partial class Chart
    {
        /// <summary>
        /// Each ChartActions bit selects one group of members to release. One bit can pull in
        /// another: ExtensionUpdate adds AxisUpdate, so point attributes are always released along
        /// with series attributes.
        /// </summary>
        private void ReleaseState( ChartActions actions )
        {
            // Read once at entry. When true, branches below dispose objects for good; when false,
            // several branches install fresh defaults instead.
            bool suspended = ( this.flags & ChartStateFlags.SuspendedFlag ) != 0;
            // Layout on the frame is suppressed while members are torn down and is re-enabled by
            // the matching decrement at the end of the method.
            if ( this.frame != null )
                this.frame.IgnoreLayout++;
            if ( ( actions & ChartActions.DataUpdate ) != 0 )
                this.dataValues = this.activeDataValues = new DataValues( this );
            if ( ( actions & ChartActions.ExtensionUpdate ) != 0 ) {
                if ( this.seriesAttributes != null ) {
                    ( ( System.IDisposable )this.seriesAttributes ).Dispose();
                    this.seriesAttributes.Clear();
                    this.seriesAttributes = null;
                }
                // Added to the local mask so the point-attribute branch below also runs for this
                // call.
                actions |= ChartActions.AxisUpdate;
                if ( this.globalAttributes != null )
                    this.globalAttributes.MultiMask = 0;
            }
            if ( ( actions & ChartActions.AxisUpdate ) != 0 && this.pointAttributes != null ) {
                ( ( System.IDisposable )this.pointAttributes ).Dispose();
                this.pointAttributes.Clear();
                this.pointAttributes = null;
            }
            if ( ( actions & ChartActions.LegendUpdate ) != 0 && this.conditionalAttributes != null ) {
                ( ( System.IDisposable )this.conditionalAttributes ).Dispose();
                this.conditionalAttributes.Clear();
                this.conditionalAttributes = null;
            }
            if ( ( actions & ChartActions.TitleUpdate ) != 0 ) {
                this.panes.Clear();
                this.axisXCollection.Clear();
            }
            // One pass over the axes serves both flags, so each axis is visited once even when
            // both bits are set.
            if ( ( actions & ( ChartActions.BorderUpdate | ChartActions.BackgroundUpdate ) ) != 0 ) {
                foreach ( Axis axis in this.GetAllAxes( true ) ) {
                    if ( ( actions & ChartActions.BorderUpdate ) != 0 )
                        axis.DisposeSections();
                    if ( ( actions & ChartActions.BackgroundUpdate ) != 0 )
                        axis.DisposeGridLines();
                }
            }
            if ( ( actions & ChartActions.PaletteUpdate ) != 0 && this.titles != null ) {
                ( ( System.IDisposable )this.titles ).Dispose();
                this.titles.Clear();
                this.titles = null;
            }
            if ( ( actions & ChartActions.GalleryUpdate ) != 0 ) {
                if ( this.seriesAttributes != null )
                    this.seriesAttributes.ClearText();
                foreach ( Axis axis in this.GetAllAxes( true ) )
                    axis.ClearLabels();
            }
            // When suspended, the items are copied to an array before Reset(false), so disposal
            // walks the snapshot rather than the collection. Items that do not implement
            // IDisposable are skipped.
            if ( this.extensions != null && ( actions & ChartActions.PointUpdate ) != 0 ) {
                if ( suspended ) {
                    object[] items = new object[ this.extensions.Count ];
                    this.extensions.CopyTo( items, 0 );
                    this.extensions.Reset( false );
                    foreach ( object item in items ) {
                        System.IDisposable disposable = item as System.IDisposable;
                        if ( disposable != null )
                            disposable.Dispose();
                    }
                } else
                    this.extensions.Reset( true );
                this.extensions = null;
            }
            // Only references are dropped here. Personalization attributes are disposed only when
            // the chart is suspended, and SyncDrawWindow gets the same flag.
            if ( ( actions & ChartActions.SeriesUpdate ) != 0 ) {
                this.toolBar = null;
                this.menuBar = null;
                this.dataGrid = null;
                this.legendBox = null;
                if ( this.personalizeAttributes != null && suspended )
                    this.personalizeAttributes.Dispose();
                this.commandDispatcher = null;
                this.SyncDrawWindow( suspended );
            }
            // A suspended chart disposes and clears its background, border and adornment.
            // Otherwise the default gradient background and image border are installed again
            // through SetBackground and SetBorder.
            if ( ( actions & ChartActions.ToolBarUpdate ) != 0 ) {
                if ( suspended ) {
                    AdornmentPainter.DisposeObject( this.Background );
                    this.Background = null;
                    AdornmentPainter.DisposeObject( this.Border );
                    this.Border = null;
                    AdornmentPainter.DisposeObject( this.adornment );
                    this.adornment = null;
                } else {
                    this.ApplyDefaultBorder();
                    this.ApplyDefaultBackground();
                }
            }
            if ( ( actions & ChartActions.ConditionalUpdate ) != 0 ) {
                // The old command collection is disposed in both modes. Only a non-suspended chart
                // rebuilds it and reattaches it to any toolbar and menu bar still present.
                if ( this.commands != null ) {
                    this.commands.Dispose();
                    this.commands = null;
                }
                if ( !suspended ) {
                    this.EnsureCommandCollection( false, false, false );
                    // If SeriesUpdate was set in the same call, toolBar and menuBar are already
                    // null at this point, so no reattachment happens.
                    if ( this.toolBar != null )
                        ( ( DravoTec.WinForms.Internal.IToolBar )this.toolBar ).Commands = this.commands;
                    if ( this.menuBar != null )
                        ( ( DravoTec.WinForms.Internal.IToolBar )this.menuBar ).Commands = this.commands;
                }
            }
            if ( ( actions & ChartActions.PersonalizeUpdate ) != 0 ) {
                if ( suspended )
                    AdornmentPainter.DisposeObject( this.dataSourceSettings );
                this.dataSourceSettings = null;
            }
            if ( this.frame != null )
                this.frame.IgnoreLayout--;
        }

        internal void ApplyUserZoom( int x1, int y1, int x2, int y2 )
        {
            // Listeners see the raw, unordered corners first; setting Handled cancels the built-in
            // zoom entirely.
            UserZoomingEventArgs zoom = new UserZoomingEventArgs(  x1,  y1,  x2,  y2 );
            this.OnUserZooming( zoom );
            if ( zoom.Handled )
                return;
            Axis[] all;
            Axis axis;
            double from, to;
            // On a horizontal chart the axes are transposed, so each point's x and y are exchanged
            // before ordering.
            if ( this.engine.m_bHorizontal )  {
                AdornmentPainter.Swap( ref x1, ref y1 );
                AdornmentPainter.Swap( ref x2, ref y2 );
            }
            // Horizontal charts sort each pair descending, others ascending. Example, horizontal
            // (10,20)-(50,80): the exchange gives x1=20,y1=10,x2=80,y2=50, then sorting gives
            // x1=80,x2=20,y1=50,y2=10.
            if ( this.engine.m_bHorizontal ) {
                if ( x1 < x2 )
                    AdornmentPainter.Swap( ref x1, ref x2 );
                if ( y1 < y2 )
                    AdornmentPainter.Swap( ref y1, ref y2 );
            } else { 
                if ( x1 > x2 )
                    AdornmentPainter.Swap( ref x1, ref x2 );
                if ( y1 > y2 )
                    AdornmentPainter.Swap( ref y1, ref y2 );
            }
            // Batches the per-axis Zoom calls so they are applied together; OnUserZoom is raised
            // only after EndUpdate.
            BeginUpdate();
            all = this.GetAllAxes( true );
            for ( int i = 0; i < all.Length; i++ ) {
                axis = all[ i ];
                if ( axis == null )
                    continue;
                // Y axes take their start value from the larger pixel y2 and their end value from
                // y1. X axes map x1 and x2 in order.
                if ( axis.YAxis ) {
                    from = axis.PixelToValue( y2 );
                    to = axis.PixelToValue( y1 );
                } else { 
                    from = axis.PixelToValue( x1 );
                    to = axis.PixelToValue( x2 );
                    // When X is not numeric data and not a date axis, the range snaps inward to
                    // whole positions. For example, 1.3..4.8 becomes 2..4.
                    if ( !this.engine.m_bUseXData && !axis.LabelsFormat.IsDateTime ) {
                        from = GeometryHelper.CeilingWithTolerance( from );
                        to = GeometryHelper.FloorWithTolerance( to );
                    }
                }
                axis.Zoom( from, to );
            }
            EndUpdate();
            this.OnUserZoom( EventArgs.Empty );
        }
        internal ChartStateFlags InternalFlag { get { return this.flags; } set { this.flags = value; } }
        /// <summary>
        /// Sets or clears only IgnoreBackgroundFlag and leaves the other state bits untouched.
        /// </summary>
        internal bool	IgnoreBackground { get { return ( this.flags & ChartStateFlags.IgnoreBackgroundFlag ) != 0; }  set { if ( value ) this.flags |= ChartStateFlags.IgnoreBackgroundFlag; else this.flags &= ~ChartStateFlags.IgnoreBackgroundFlag; } }
        /// <summary>
        /// frame must be non-null. Assigning Host ties the adornment to this chart before the axes,
        /// background and control are marked for repaint.
        /// </summary>
        internal void SetBackground( DravoTec.WinForms.Internal.IAdornment adornment )
        {
            this.frame.Background = adornment;
            if ( adornment != null )
                adornment.Host = this;
            this.ApplyRepaintFlags( DravoTec.WinForms.Internal.RepaintFlags.Axes | DravoTec.WinForms.Internal.RepaintFlags.Background | DravoTec.WinForms.Internal.RepaintFlags.InvalidateControl );
        }
        /// <summary>
        /// Unlike SetBackground, this requests no repaint flags and only refreshes the
        /// double-buffer style.
        /// </summary>
        internal void SetBorder( DravoTec.WinForms.Internal.IAdornment adornment )
        {
            this.frame.Border = adornment;
            if ( adornment != null )
                adornment.Host = this;
            this.UpdateDoubleBufferStyle();
        }
        private void ApplyDefaultBackground()
        {
            this.SetBackground( new GradientBackground( GradientType.LeftRight ) );
        }
        private void ApplyDefaultBorder()
        {
            this.SetBorder( new ImageBorder( ImageBorderType.DravoTec6 ) );
        }
        /// <summary>
        /// Expands what in place and adds it to the engine's pending updates, so the caller also
        /// sees the full set. The steps cascade in order: Palette adds SoftBitmaps, SoftBitmaps
        /// adds the layout and data bits, and those then add InvalidatePlotArea. Reordering the
        /// checks would lose part of the chain.
        /// </summary>
        private void AccumulateRepaint( ref DravoTec.WinForms.Internal.RepaintFlags what )
        {
            // The Attributes bit raises AttributesChanged immediately rather than deferring it
            // with the other flags.
            if ( ( what & DravoTec.WinForms.Internal.RepaintFlags.Attributes ) != 0 )
                this.OnAttributesChanged( EventArgs.Empty );
            if ( ( what & ( DravoTec.WinForms.Internal.RepaintFlags.Palette | DravoTec.WinForms.Internal.RepaintFlags.HardBitmaps ) ) != 0 )
                what |= DravoTec.WinForms.Internal.RepaintFlags.SoftBitmaps;
            if ( ( what & DravoTec.WinForms.Internal.RepaintFlags.SoftBitmaps ) != 0 )
                what |= DravoTec.WinForms.Internal.RepaintFlags.InvalidateControl | DravoTec.WinForms.Internal.RepaintFlags.SoftLayout | DravoTec.WinForms.Internal.RepaintFlags.HardLayout | DravoTec.WinForms.Internal.RepaintFlags.SoftData | DravoTec.WinForms.Internal.RepaintFlags.HardData;
            if ( ( what & ( DravoTec.WinForms.Internal.RepaintFlags.Controls | DravoTec.WinForms.Internal.RepaintFlags.PlotArea | DravoTec.WinForms.Internal.RepaintFlags.SoftLayout | DravoTec.WinForms.Internal.RepaintFlags.HardLayout | DravoTec.WinForms.Internal.RepaintFlags.SoftData | DravoTec.WinForms.Internal.RepaintFlags.HardData ) ) != 0 )
                what |= DravoTec.WinForms.Internal.RepaintFlags.InvalidatePlotArea;
            this.engine.m_pendingUpdates |= what;
        }
        private void InitializePalettes()
        {
            // The per-instance check avoids taking the lock once names are assigned. The static
            // array is filled under a lock on the Chart type, so it is built only once.
            if ( this.paletteNames == null ) {
                lock ( typeof( Chart ) ) {
                    if ( Chart.defaultNames == null ) {
                        // The ten-slot array is filled by six GetSubPalettes calls on the shared
                        // palette instance, each with its own name and int array. Every chart then
                        // references this same array.
                        Chart.defaultNames = new string[ 10 ];
                        Chart.defaultPaletteInstance.GetSubPalettes( "Default", Chart.defaultNames, new int[ 1 ] );
                        Chart.defaultPaletteInstance.GetSubPalettes( "Schemes", Chart.defaultNames, new int[] { -1, 1, 6, 8 } );
                        Chart.defaultPaletteInstance.GetSubPalettes( "Schemes2", Chart.defaultNames, new int[] { -1, 2, 5 } );
                        Chart.defaultPaletteInstance.GetSubPalettes( "DravoTec6", Chart.defaultNames, new int[] { -1, -1, 4, 3 } );
                        Chart.defaultPaletteInstance.GetSubPalettes( "Schemes3", Chart.defaultNames, new int[] { 7 } );
                        Chart.defaultPaletteInstance.GetSubPalettes( "HighContrast", Chart.defaultNames, new int[] { 9 } );
                    }
                    this.paletteNames = Chart.defaultNames;
                }
            }
        }

        /// <summary>
        /// Returns false whenever series attributes have been released, whatever the mask holds.
        /// globalAttributes is read without a null check.
        /// </summary>
        internal bool HasMultiSelection()
        {
            return this.seriesAttributes != null && this.globalAttributes.MultiMask != 0;
        }
        private void InitializeData()
        {
            // Skipped during designer initialization and serialization, so data being loaded or
            // saved is left as is. Otherwise seriesAttributes must exist for the sync that
            // follows.
            if ( ! this.IsInitializingFromDesignerOutput && ! this.IsSerializing ) {
                ( ( DravoTec.WinForms.Internal.IDataEx )this.dataValues ).RandomIfNeeded( DravoTec.WinForms.Internal.RandomFlags.None );
                this.seriesAttributes.SyncWithData( this.activeDataValues );
            }
        }
        [ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
        [ Browsable( false ) ]
        public bool Antialiasing { 
            // Text smoothing alone counts as off. Only a non-text smoothing bit makes this true.
            get {	return (this.smoothFlags & (~ DravoTec.WinForms.Internal.SmoothFlags.Text)) != 0;}
            set { 
                // Turning it on sets All plus Text. Turning it off keeps Text smoothing unless the
                // NoTextSmoothing style is set, in which case None is used.
                this.smoothFlags = value ? DravoTec.WinForms.Internal.SmoothFlags.All | DravoTec.WinForms.Internal.SmoothFlags.Text : (this.HasChartStyle( ChartStyles.NoTextSmoothing ) ? DravoTec.WinForms.Internal.SmoothFlags.None : DravoTec.WinForms.Internal.SmoothFlags.Text);
                this.ApplyRepaintFlags( DravoTec.WinForms.Internal.RepaintFlags.Axes | DravoTec.WinForms.Internal.RepaintFlags.DataGrid | DravoTec.WinForms.Internal.RepaintFlags.InvalidateControl | DravoTec.WinForms.Internal.RepaintFlags.Specific );
            }
        }
        [ Browsable( false ) ]
        [ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
        [ RefreshProperties( RefreshProperties.All ) ]
        public Gallery Gallery { 
            get {	return this.globalAttributes.Gallery;}
            set {	this.globalAttributes.Gallery = value;}
        }
        [ Browsable( false ) ]
        [ System.ComponentModel.Editor( "DravoTec.Designer.ExternalEditor,DravoTec.Designer, Version=7.0.5764.29669",typeof( System.Drawing.Design.UITypeEditor ) ) ]
        [ TypeConverter( typeof( System.ComponentModel.ExpandableObjectConverter ) ) ]
        [ Internal.EldevexDescription( "Chart.GalleryAttributes" ) ]
        [ Category( "Attributes" ) ]
        [ DesignerSerializationVisibility( DesignerSerializationVisibility.Content ) ]
        public object GalleryAttributes { 
            // The getter returns the current gallery type object. The setter accepts either a
            // Gallery value or an IGalleryType; any other value is ignored.
            get { return this.globalAttributes.GalleryType; }
            set { 
                DravoTec.WinForms.Internal.IGalleryType galleryType = null;
                int gallery;
                int subType;
                if ( typeof( Gallery ).IsInstanceOfType( value ) ) 
                    this.Gallery = ( Gallery )value;
                else {
                    galleryType  = value as DravoTec.WinForms.Internal.IGalleryType;
                    if ( galleryType != null ) {
                        // A non-zero index identifies the gallery directly with sub-type 0. A zero
                        // result falls back to GetGalleryInfo, which supplies both the gallery and
                        // the sub-type.
                        gallery = this.Extensions.GetGalleryIndex( galleryType );
                        if ( gallery != 0 )
                            subType = 0;
                        else
                            gallery = this.extensions.GetGalleryInfo( galleryType, out subType );
                        // Gallery-change warnings are turned off only around ApplyGalleryType,
                        // then set back to true rather than to their earlier value.
                        this.globalAttributes.WarnOfGalleryChange = false;
                        this.globalAttributes.ApplyGalleryType( ( Gallery )gallery, subType, galleryType, value as DravoTec.WinForms.Internal.IGalleryTypeEx, false );
                        this.globalAttributes.WarnOfGalleryChange = true;
                        // Requests the refresh of the dependent elements, then applies a broad set
                        // of repaint flags covering layout and data.
                        this.RequestRepaint( DravoTec.WinForms.Internal.RepaintFlags.DataGrid | DravoTec.WinForms.Internal.RepaintFlags.Legend | DravoTec.WinForms.Internal.RepaintFlags.ToolBar | DravoTec.WinForms.Internal.RepaintFlags.Titles );
                        this.ApplyRepaintFlags( DravoTec.WinForms.Internal.RepaintFlags.Axes | DravoTec.WinForms.Internal.RepaintFlags.Titles | DravoTec.WinForms.Internal.RepaintFlags.ToolBar | DravoTec.WinForms.Internal.RepaintFlags.Legend | DravoTec.WinForms.Internal.RepaintFlags.DataGrid | DravoTec.WinForms.Internal.RepaintFlags.InvalidateControl | DravoTec.WinForms.Internal.RepaintFlags.InvalidatePlotArea | DravoTec.WinForms.Internal.RepaintFlags.SoftLayout | DravoTec.WinForms.Internal.RepaintFlags.HardLayout | DravoTec.WinForms.Internal.RepaintFlags.SoftData | DravoTec.WinForms.Internal.RepaintFlags.HardData );
                        // In design mode the RandomData object is updated as well, so the designer
                        // view reflects the new gallery.
                        if ( this.IsDesignMode )
                            this.RandomData.Update();
                    }
                }
            }
        }
        [ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
        [ Browsable( false ) ]
        public ChartStyles ExtraStyle {
            get { return this.chartStyles; }
            set { 
                DravoTec.WinForms.Internal.RepaintFlags invalidate =  DravoTec.WinForms.Internal.RepaintFlags.InvalidateControl | DravoTec.WinForms.Internal.RepaintFlags.InvalidatePlotArea ;
                ChartStyles old;
                // The previous style is kept so that a change in the NoTextSmoothing or Custom
                // bits can be detected and double buffering reapplied.
                old = this.chartStyles;
                this.SetChartStyles( value );
                if ( ( this.chartStyles & ChartStyles.NoTextSmoothing ) != ( old & ChartStyles.NoTextSmoothing ) || ( this.chartStyles & ChartStyles.Custom ) != ( old & ChartStyles.Custom ) ) {
                    this.ApplyDoubleBuffer();
                }
                // invalidate is fixed above, so the control and plot area are invalidated after
                // every assignment.
                if ( invalidate != 0 )
                    this.ApplyRepaintFlags( invalidate );
            }
        }
    }
}
