namespace DravoTec.WinForms
{
	#region GlobalAttributes
	using System;
	using System.Diagnostics;
	using System.Windows.Forms;
	using EldevexLocalizedCategoryAttribute = DravoTec.WinForms.Internal.EldevexDescriptionAttribute;
	using ComponentModel = System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Drawing.Drawing2D;
	using System.Runtime.InteropServices;
	using DravoTec.WinForms.Internal;
	using DravoTec.WinForms.Adornments;
	using DravoTec.WinForms.Galleries;

	/// <summary>
	/// Defines or retrieves new <see cref="Gallery"/> and <see cref="Stacked"/> values for all the Series within <see cref="Chart"/> at once.
	/// </summary>
	/// <remarks>
	/// &lt;b>Defines or retrieves new values for all Series within Chart at once&lt;/b>&lt;p>
	/// The Attributes member of Chart defines/retrieves different properties for all the Series within Chart at once. 
	/// Since it works on all Series within Chart some of the attributes are not applicable and are not provided.
	///  &lt;p>&lt;b> Remarks for .NET&lt;/b>&lt;p>
	/// If you want to change these values on a per-Series basis you must use the Series attributes of <see cref="Data"/>. 
	/// &lt;p>&lt;b>Usage C#:&lt;/b>&lt;p>
	/// &lt;code>AttributesDemo()&lt;br>{{&lt;br>
	/// &sol;&sol; using gallery attributes&lt;br>
	/// chart1.Attributes.Gallery = Gallery.Lines;&lt;p>
	/// &sol;&sol; indicates how multiple series are chart1ed against each other&lt;br>
	/// chart1.Attributes.Stacked = Stacked.Percent;&lt;p>
	/// &sol;&sol; chart's new title and color&lt;br>
	/// chart1.AxisX.Title = "Agents";&lt;br>
	/// chart1.AxisY.Title = "Sales";&lt;p> 
	/// &sol;&sol; changes the color of the gallery&lt;br>
	/// chart1.Attributes.Color = Color.Salmon;&lt;br>
	/// &sol;&sol; changes the alternate color of the gallery&lt;br>	  
	/// chart1.Attributes.AlternateColor = Color.LightGreen;&lt;br>
	/// &lt;pre&gt;PointF[] pt = &lt;span class="keyword"&gt;new&lt;/span&gt; PointF[3];&lt;br&gt;
	/// &lt;br&gt;
	/// pt[0].X = &lt;span class="number"&gt;3&lt;/span&gt;;&lt;br&gt;
	/// pt[0].Y = &lt;span class="number"&gt;300&lt;/span&gt;;&lt;br&gt;
	/// pt[1].X = &lt;span class="number"&gt;5&lt;/span&gt;;&lt;br&gt;
	/// pt[1].Y = &lt;span class="number"&gt;200&lt;/span&gt;;&lt;br&gt;
	/// pt[2].X = &lt;span class="number"&gt;4&lt;/span&gt;;&lt;br&gt;
	/// pt[2].Y = &lt;span class="number"&gt;250&lt;/span&gt;;&lt;br&gt;
	/// &lt;br&gt;
	/// &lt;span class="keyword"&gt;byte&lt;/span&gt;[] tk = &lt;span class="keyword"&gt;new&lt;/span&gt; &lt;span class="keyword"&gt;byte&lt;/span&gt;[3];&lt;br&gt;
	/// &lt;br&gt;
	/// tk[0] =  (&lt;span class="keyword"&gt;byte&lt;/span&gt;)DravoTec.PointType.Start;&lt;br&gt;
	/// tk[1] =  (&lt;span class="keyword"&gt;byte&lt;/span&gt;)DravoTec.PointType.Line;&lt;br&gt;
	/// tk[2] =  (&lt;span class="keyword"&gt;byte&lt;/span&gt;)DravoTec.PointType.Bezier;&lt;br&gt;
	/// &lt;br&gt;
	/// GraphicsPath pth = &lt;span class="keyword"&gt;new&lt;/span&gt; GraphicsPath(pt, tk);&lt;br&gt;
	/// &lt;br&gt;
	/// chart1.AxisX.CustomGridPath = pth;&lt;/pre&gt;
	/// &lt;br&gt;&lt;/code&gt;/// &lt;p>&lt;b>Usage VB .Net:&lt;/b>&lt;p>
	/// &lt;code>Sub AttributesDemo()&lt;br>
	/// &lt;br&gt;
	/// &sol;&sol; using gallery attributes&lt;br>
	/// chart1.Attributes.Gallery = Gallery.Lines&lt;br>
	/// &lt;br&gt;
	/// &sol;&sol; indicates how multiple series are chart1ed against each other&lt;br>
	/// chart1.Attributes.Stacked = Stacked.Percent&lt;br>
	/// &lt;br&gt;
	/// &sol;&sol; chart1's new title and color&lt;br>
	/// chart1.AxisX.Title = "Agents"&lt;br>
	/// chart1.AxisY.Title = "Sales"&lt;br>
	/// &lt;br&gt;
	/// &sol;&sol; changes the color of the gallery&lt;br>
	/// chart1.Attributes.Color = Color.Salmon&lt;br>
	/// &sol;&sol; changes the alternate color of the gallery&lt;br>	  
	/// chart1.Attributes.AlternateColor = Color.LightGreen&lt;br>
	/// &lt;pre&gt;&lt;span class="keyword"&gt;Dim&lt;/span&gt; pt &lt;span class="keyword"&gt;As&lt;/span&gt; PointF() = &lt;span class="keyword"&gt;New&lt;/span&gt; PointF(2) {&lt;br&gt;
	/// &lt;span class="keyword"&gt;New&lt;/span&gt; PointF(3f, 300f), &lt;span class="keyword"&gt;New&lt;/span&gt; PointF(5f, 200f), &lt;span class="keyword"&gt;New&lt;/span&gt; PointF(4f, 250f)}&lt;br&gt;
	/// &lt;br&gt;
	/// &lt;span class="keyword"&gt;Dim&lt;/span&gt; tk &lt;span class="keyword"&gt;As&lt;/span&gt; &lt;span class="keyword"&gt;Byte&lt;/span&gt;() = &lt;span class="keyword"&gt;New&lt;/span&gt; &lt;span class="keyword"&gt;Byte&lt;/span&gt;(2) {DravoTec.PointType.Start, &lt;br&gt;
	/// DravoTec.PointType.Line, DravoTec.PointType.Bezier}&lt;br&gt;
	/// &lt;br&gt;
	/// &lt;span class="keyword"&gt;Dim&lt;/span&gt; pth &lt;span class="keyword"&gt;As&lt;/span&gt; &lt;span class="keyword"&gt;New&lt;/span&gt; GraphicsPath(pt, tk)&lt;br&gt;
	/// &lt;br&gt;
	/// chart1.AxisX.CustomGridPath = pth&lt;/pre&gt;
	/// &lt;br&gt;
	///	End Sub&lt;br&gt;&lt;/code&gt;
	/// </remarks>
	public sealed class GlobalAttributes : SeriesAttributes, IDisposable, IPersistable
	{		
		AttributesBase attr;
		SeriesAttributes seriesAttr;
		Chart chart;
		IGalleryType[] galleries;
		int nestingCalls;
		bool warnOfGalleryChange;
		PointLabelOrganizer pointLabelOrg;

		#region Constructor
		internal GlobalAttributes( Chart chart ) : base( chart, -1 )
		{			
			this.InitializeAmbient( chart );
			this.AttachChart( chart );
		}

		internal void InitializeAmbient( IAmbient ambient )
		{
			this.SetAmbient( ambient );
			this.attr = new AttributesBase();
			this.attr.source = this;

			this.seriesAttr = new SeriesAttributes( ambient, -1 );
			this.attr.markerFont = new Font( "Wingdings", 8 );
			this.attr.pointLabels.borderWidth = 1;
			this.attr.link = new Link( this, Ambient, Ambient.HasEvent );
			this.attr.gallery = Gallery.None;

			this.warnOfGalleryChange = true;

		}

		internal void AttachChart( Chart chart )
		{
			this.chart = chart;
			this.attr.axisX = chart.AxisX;
			this.attr.axisY = chart.AxisY;
			
			AmbientUtils.SetAmbient( this.pointLabelOrg, chart );
		}
		#endregion 

		#region Destructor
		internal AttributesBase Attributes
		{ 
			get
			{
				return this.attr;
			}
		}
		void IDisposable.Dispose()
		{
			base.Dispose();
			
			if (this.seriesAttr != null)
				((IDisposable)this.seriesAttr).Dispose();

			LayoutHelper.SetNull( ref this.attr.pointLabels.font, false );
			LayoutHelper.SetNull( ref this.attr.markerFont, true );
			this.galleries = null;
		}
		#endregion

		#region Persistance
		void IPersistable.Serialize( bool saving, IPersistBase stm )
		{			
			FileContents flags = ( FileContents )stm.FileContents;
			
			if (( flags & ( FileContents.ColorsAndStyles)) != 0)
			{					  				  
				uint mask = 0;

				if (((int)stm.Flags & 2) != 0)
				{
					mask = ( uint)this.attr.flags;

					mask = LayoutHelper.Flag( stm, "Horizontal", mask, 512u, false, true);
					mask = LayoutHelper.Flag( stm, "MultipleColors", mask, 65536u, false, true);

					if (stm.OpenElement( "Border") )
					{										
						stm.Serialize( "Width", ref this.attr.border.width, ( short )1 );
						stm.Serialize( "Color", ref this.attr.border.color  );
						this.attr.border.dashStyle = ( DashStyle )stm.Serialize( "Style", ( Enum )this.attr.border.dashStyle, ( Enum )DashStyle.Solid );
						this.attr.borderEffect= ( BorderEffect)stm.Serialize( "Effect", ( Enum )this.attr.borderEffect, ( Enum )BorderEffect.Dark );
						
						mask = LayoutHelper.Flag( stm, "Visible", mask, 67108864u, true, false);
						mask = LayoutHelper.Flag( stm, "UseForLines", mask, 1u, false, true);
						mask = LayoutHelper.Flag( stm, "BetweenSegments", mask, 33554432u, false, true);

						stm.CloseElement();
					}

					if (stm.OpenElement( "Line") )
					{												
						stm.Serialize( "Width", ref this.attr.line.width, ( short )2 );
						this.attr.line.dashStyle = ( DashStyle )stm.Serialize( "Style", ( Enum )this.attr.line.dashStyle, ( Enum )DashStyle.Solid );
						this.attr.line.startCap = ( LineCap )stm.Serialize( "StartCap", ( Enum )this.attr.line.startCap, ( Enum )LineCap.Flat );
						this.attr.line.endCap = ( LineCap )stm.Serialize( "EndCap", ( Enum )this.attr.line.endCap, ( Enum )LineCap.Flat );
						stm.CloseElement();
					}

					this.attr.flags = ( AttributesFlags )mask;
				}
				else
				{
					this.attr.flags = ( AttributesFlags)( object )stm.Serialize( null, (Enum) this.attr.flags, (Enum) AttributesFlags.None );

					if (( flags & ( FileContents.SeriesAttributes | FileContents.PerPointAttributes )) != 0)
						this.attr.multiMask = ( MultiFlag)stm.Serialize( null, ( Enum )this.attr.multiMask, ( Enum )( MultiFlag )0L );

					this.attr.border.Serialize( saving, stm );
					this.attr.borderEffect = (BorderEffect)stm.Serialize( null, ( Enum )this.attr.borderEffect, ( Enum )BorderEffect.Dark );
					this.attr.line.Serialize( saving, stm );
				}

				stm.Serialize( "Color", ref this.attr.color );
				this.attr.fillMode = ( FillMode )stm.Serialize( "FillMode", (Enum) this.attr.fillMode, (Enum) FillMode.Solid );				
			}

			if (stm.OpenElement( "PointLabels" ))
			{
				this.attr.pointLabels.Serialize( saving, stm );
				stm.CloseElement();
			}

			if (( flags & ( FileContents.General )) != 0)
			{
				this.galleries = ( IGalleryType[] )stm.Serialize( "GalleryArray", this.galleries ?? new IGalleryType[20], null, ( ObjFlags )544 );

				stm.Serialize( "Volume", ref this.attr.volume, ( short )75 );
				stm.Serialize( "MarkerSize", ref this.attr.markerSize, ( short )3 );
				this.attr.markerShape = ( MarkerShape)stm.Serialize( "MarkerShape", ( Enum )this.attr.markerShape, ( Enum )MarkerShape.Marble );
				this.attr.barShape = ( BarShape)stm.Serialize( "BarShape", ( Enum )this.attr.barShape, ( Enum )BarShape.Rectangle );

				stm.Serialize( "Picture", ref this.attr.image );

				this.attr.link = Link.Load( stm, this.attr.link );

				this.attr.stacked = ( Stacked )stm.Serialize( "Stacked", ( Enum )this.attr.stacked, (Enum) Stacked.No );

				stm.Serialize( "MarkerStep", ref this.attr.markerStep, ( short )1 );

				Gallery gallery = ( Gallery )stm.Serialize( "Gallery", ( Enum )( saving ? this.attr.gallery : Gallery.Lines ), ( Enum )Gallery.Lines );

				this.pointLabelOrg = ( PointLabelOrganizer )stm.Serialize( "PointLabelOrganizer", this.pointLabelOrg, "PointLabelOrganizer", ( ObjFlags )0 );	

				IGalleryType galType = null;

				if ((int)gallery > 20)
				{
					if (((int)stm.Flags & 2) == 0)
					{
						stm.Serialize( "GalleryIndex", ref this.attr.galleryIndex, 0 );
						this.attr.galleryType = ( IGalleryType )stm.Serialize( "GalleryAttributes", this.attr.galleryType, null, ( ObjFlags )64 );
					}

					galType = this.attr.galleryType;
				}

				if (!saving)
				{
					this.nestingCalls++;
					this.ApplyGalleryType( gallery, ( int )gallery, galType, galType as IGalleryTypeEx, true );
					AmbientUtils.SetAmbient( this.attr.galleryType, Ambient );
					this.nestingCalls--;

					foreach (IGalleryType cached in this.galleries)
					{
						if (cached != this.attr.galleryType)
							AmbientUtils.SetAmbient( cached, Ambient );
					}
				}
			}
		}
		#endregion

		#region MultiMask Property
		internal MultiFlag MultiMask
		{
			get
			{
				return this.attr.multiMask;
			}
			set
			{
				this.attr.multiMask = value;
			}
		}
		#endregion		

		#region GetAttribute/SetAttribute
			
		/// <summary>
		/// Gets inherited property from higher cascade or from global object.
		/// </summary>
		/// <param name="attributeCode">Attribute code</param>
		/// <param name="fallback">If true, then property from parent object is retrieved</param>
		/// <returns>Property value</returns>
		protected internal override object GetAttribute( AttributeCode attributeCode, bool fallback )
		{
			if (fallback)
				return base.GetInheritedAttribute( attributeCode, -1, -1, this );
			else
				return this.attr.GetAttribute( attributeCode );			
		}

		/// <summary>
		/// Sets attribute value
		/// </summary>
		/// <param name="attributeCode">Attribute code</param>
		/// <param name="attributeValue">Attribute Value</param>
		/// <returns>True is the property was changed during this operation</returns>
		protected internal override bool SetAttribute( AttributeCode attributeCode, object attributeValue )
		{									  
			if (this.nestingCalls == 0 && !this.chart.IsInitializingFromDesignerOutput)
    		{										
				#region	Warning of the Gallery change
				if (Ambient.DesignMode && this.WarnOfGalleryChange &&
					this.HasMultiFlag( AttributesBase.AttributeCodeToMultiFlag( attributeCode ) ))
				{
					string message = String.Format( Ambient.Culture, Ambient.GetStringFromTable( "ChangeGlobalProp" ), attributeCode );

					if ( MessageBox.Show( message, Ambient.GetStringFromTable( "Warning" ), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, this.chart.GetMessageBoxOptions() ) != DialogResult.Yes )
						return false;
				}
				#endregion

				if ( this.chart.TryRemoveAttribute( attributeCode ) )
					MultiMask = ( MultiFlag )0L;
			}

			this.attr.SetAttribute( attributeCode, attributeValue );
			
			return true;
		}		
		#endregion	

		#region Internals
		
		internal void ApplyGalleryType( Gallery gallery, int NumericGallery, IGalleryType attributes,
			IGalleryTypeEx extension, bool setData ) 
		{
			if (!setData && this.GalleryTypeEx != null)
				this.GalleryTypeEx.Activate( NumericGallery, false, -1, this.chart );

			this.ApplyGallery( gallery, NumericGallery, attributes, extension );
			this.SetAttrs();

			if (!setData && this.GalleryTypeEx != null)
				this.GalleryTypeEx.Activate( NumericGallery, true, -1, this.chart );
		}

		internal void StoreGalleryType( Gallery gallery, IGalleryType attributes,
			bool setData ) 
		{
			
			if (this.galleries == null)
			{
				galleries = new IGalleryType[20];
			}
			
			AmbientUtils.SetAmbient( attributes, Ambient );
			galleries[(int)gallery - 1] = attributes;

			if (setData)
			{
				this.ApplyGallery( gallery, ( int )gallery, attributes, attributes as IGalleryTypeEx );
				this.SetAttrs();
			}
		}

		void SetAttrs()
		{
			this.attr.galleryType = GalleryType;
			this.attr.galleryTypeEx = GalleryTypeEx;
			this.attr.galleryIndex = (int)Gallery;
			this.attr.typeProp = TypeProp;
		}

		internal void ResolveGalleryType( Gallery gallery, out IGalleryType attributes,
			out IGalleryTypeEx extension ) 
		{
			extension = null;

			if (gallery == this.attr.gallery && this.GalleryType != null)
			{
				attributes = this.GalleryType;
				extension = this.GalleryTypeEx;
				return;
			}

			if (this.galleries != null)
			{
				attributes = this.GetGalleryType( gallery );
				if (attributes != null)
				{
					extension = attributes as IGalleryTypeEx;
					return;
				}
			}
				
			// Get the default attributes				
			switch (gallery)
			{
				case Gallery.Lines:
				case Gallery.Step:						
					attributes = new Galleries.Line();
					break;

				case Gallery.Area:
					attributes = new Area();
					break;

				case Gallery.Scatter:													
					attributes = new Scatter();
					break;

				case Gallery.Doughnut:
				case Gallery.Pie:
					attributes = new Pie();
					break;

				case Gallery.Surface:
				case Gallery.Contour:
					attributes = new Surface();
					break;

				case Gallery.Bubble:
					attributes = new Bubble();
					break;
				
				case Gallery.HighLowClose:
				case Gallery.OpenHighLowClose:
				case Gallery.Candlestick:
					attributes = new HighLow();
					break;

				case Gallery.Curve:
				case Gallery.CurveArea:
					attributes = new Curve();
					break;

				case Gallery.Pareto:
					attributes = new Pareto();
					break;

				case Gallery.Pyramid:
					attributes = new Pyramid();
					break;
				case Gallery.Radar:
					attributes = new Radar();
					break;
				default:
					attributes = new Bar();
					break;
			}
			
			// Store the default attributes in the cache				
			this.StoreGalleryType( gallery, attributes, false );
			extension = attributes as IGalleryTypeEx;
		}

		internal bool RefreshGallery( SeriesAttributes series, Gallery gallery, bool setData )
		{
			IGalleryType attributes = null;
			IGalleryTypeEx extension;
			int numericGallery;

			if (this.chart.IsInitializingFromDesignerOutput)
				setData = false;

			if ((int)gallery > 20)
				attributes = this.chart.Extensions.GetGalleryType( ( int )gallery, out numericGallery );
			else
				numericGallery = ( int )gallery;

			int totalSeries = 1;

			if (attributes != null)
				extension = attributes as IGalleryTypeEx;
			else
				this.ResolveGalleryType( gallery, out attributes, out extension );

			int numSeries = attributes.GetNumSeries( ( int )gallery );
			GalleryProp props = attributes.GetProperties( ( int )gallery );
			int seriesIndex = series.Series;

			if (setData)
			{
				if (extension != null && !extension.CanActivate( ( int )series.Gallery, seriesIndex ))
					return false;

				if (seriesIndex != -1)
					totalSeries = ((IDualData)this.chart).Data.Series;
				else
					totalSeries = ((IDualData)this.chart).RawData.Series;

				if (numSeries > totalSeries)
					return false;

				if (seriesIndex == -1 && totalSeries % numSeries != 0)
					return false;

				if ((props & GalleryProp.NoMulti) != 0 ||
					(numSeries == totalSeries && this.GalleryTypeEx == null) ||
					((long)props & 4096L) != ((long)this.TypeProp & 4096L))
					seriesIndex = -1;
			}

			Gallery oldGallery = series.Gallery;
			IGalleryType oldAttributes = series.GalleryType;
			GalleryProp oldProps = oldAttributes.GetProperties( ( int )oldGallery );
			RepaintFlags repaint = ( RepaintFlags )2031664;

			if (seriesIndex == -1)
			{
				setData = false;

				if (((long)oldProps & 268439552L) != ((long)props & 268439552L))
					repaint |= ( RepaintFlags )4111;

				this.ApplyGalleryType( gallery, numericGallery, attributes, extension, false );
			}

			if (setData)
			{
				int oldNumSeries = oldAttributes.GetNumSeries( ( int )oldGallery );
				int first = seriesIndex;
				int i = 1;

				while (i < oldNumSeries && i <= seriesIndex &&
					this.chart.GetSeriesAttributes( seriesIndex - i ).Gallery == oldGallery)
				{
					first--;
					i++;
				}

				if (first + numSeries > totalSeries)
					return false;

				if (numSeries <= oldNumSeries)
					numSeries = oldNumSeries - oldNumSeries % numSeries;
				else
				{
					for (int j = 0; j < numSeries; j++)
					{
						if (this.chart.GetSeriesAttributes( first + j ).Gallery != oldGallery)
							return false;
					}
				}

				int current = first;
				for (i = 0; i < numSeries; i++)
					this.chart.GetSeriesAttributes( current++ ).ApplyGallery( gallery, numericGallery, attributes, extension );

				for (; i < oldNumSeries; i++)
					this.chart.GetSeriesAttributes( current++ ).ApplyGallery( Gallery.Lines, 1, null, null );
			}
			else if (seriesIndex != -1)
				series.ApplyGallery( gallery, numericGallery, attributes, extension );

			if (setData && this.chart.Data.X.HasData &&
				(props & GalleryProp.XY) == 0 && (this.TypeProp & GalleryProp.XY) != 0)
			{
				this.nestingCalls++;
				this.ApplyGalleryType( gallery, numericGallery, attributes, extension, false );
				this.nestingCalls--;
			}

			bool wasHorizontal = Ambient.ScaleInfo.m_bHorizontal;
			Ambient.ScaleInfo.m_bHorizontal = this.ComputeHorizontal();

			if (wasHorizontal != Ambient.ScaleInfo.m_bHorizontal)
				repaint |= ( RepaintFlags )524288;

			if (!setData)
				repaint |= ( RepaintFlags )32768;

			if (seriesIndex == -1 && (int)this.attr.stacked != 0 &&
				((long)oldProps & 16L) != ((long)this.GalleryType.GetProperties( ( int )gallery ) & 16L))
				repaint |= ( RepaintFlags )2097152;

			Ambient.Repaint( repaint );
			Ambient.ReloadLegendBox();
			return true;
		}

		internal IGalleryType GetGalleryType( Gallery gallery )
		{
			return this.galleries[(int)gallery - 1];
		}

		internal bool ComputeHorizontal()
		{
			if (this.attr.IsFlag( AttributesFlags.Horizontal ))
				return true;

			if ((this.attr.typeProp & GalleryProp.AlwaysHorz) == 0)
				return false;

			return !this.HasMultiFlag( MultiFlag.Gallery );
		}

		internal bool HasMultiFlag( MultiFlag flag )
		{
			return (this.MultiMask & flag) != 0;
		}

		internal SeriesAttributes GetSeriesAttributes( int series )
		{
			this.seriesAttr.Series = series;
			return this.seriesAttr;
		}

		internal void ActivateGallery( bool activate )
		{
			if (this.GalleryTypeEx != null)
				this.GalleryTypeEx.Activate( GalleryIndex, activate, -1, this.chart );
		}
		#endregion

		#region IAttributesBase 
		internal bool WarnOfGalleryChange
		{
			get
			{
				return this.warnOfGalleryChange;
			}
			set
			{
				this.warnOfGalleryChange = value;
			}
		}
		
		public override string ToString()
		{
			return "Global Attributes";
		}

		#region SerializableProperties
		
		/// <summary>
		///  Defines/retrieves horizontal/vertical orientation of the <see cref="Gallery"/>.
		/// </summary>
		/// <value>A boolean expression that evaluates to True if the Gallery's orientation is horizontal, False if vertical. The default is false.
		/// </value>
		/// <remarks>
		///	<b>Defines/retrieves horizontal/vertical orientation of the Gallery</b>
		/// <p>
		///	This property affects the orientation of the bars.
		/// </p>
		/// </remarks>
		[ ComponentModel.DesignerSerializationVisibility( ComponentModel.DesignerSerializationVisibility.Hidden ), ComponentModel.Browsable( false )]
		public bool Horizontal
		{
			get
			{
				return this.attr.IsFlag( AttributesFlags.Horizontal );
			}
			set
			{
				if (this.Horizontal != value)
				{
					this.attr.SetFlag( AttributesFlags.Horizontal, value );
					Ambient.ScaleInfo.m_bHorizontal = this.ComputeHorizontal();
					this.Repaint( ( RepaintFlags )2031679 );
				}
			}			
		}

		/// <summary>
		/// Defines/retrieves that chart stacking mode.
		/// </summary>
		/// <value>One of the values of DravoTec.WinForms.<see cref="Stacked"/> enum. The default is Stacked.No.
		/// </value>
		/// <remarks>
		/// <b>Defines/retrieves that chart stacking mode</b>
		///  <p>
		/// If you call the Stack method then the value of the Stack property becomes either <b>Stacked</b> or <b>Percent</b>, 
		/// depending on the Stacked value.			 
		/// </p>
		/// </remarks>
		[ ComponentModel.DefaultValue( Stacked.No ), EldevexLocalizedCategory( "GlobalAttributes.Stacked" ), ComponentModel.NotifyParentProperty( true ) ]
		public Stacked Stacked
		{
			get
			{
				return this.attr.stacked;
			}
			set
			{
				if (this.attr.stacked != value)
				{
					this.SetAttribute( AttributeCode.Stacked, ( object )value );					
					this.Repaint( ( RepaintFlags )2097184 );
				}
			}
		}

		/// <summary>
		/// Defines/Retrieves Series'es <see cref="Gallery"/> type.
		/// </summary>
		/// <value>
		/// Gallery on the Series, which is one of the values of DravoTec.WinForms.<see cref="Gallery"/> enum. The default is Gallery.Lines.
		/// </value>
		/// <remarks>
		/// <p>&lt;b>Defines/Retrieves Series gallery type&lt;/b>&lt;p>
		/// The Gallery property specifies the type of Gallery used to chart the plotted data. This refers to the type of graph
		/// or chart used to plot the data. For example, if the Galle<b></b>ry property is set to DravoTec.Gallery.Area, then the data 
		/// will be plotted (by default) as a simple area chart. 
		/// &lt;p>&lt;b>Changing the Gallery type of specific point&lt;/b>&lt;p>
		/// At times you may find it useful to change the Gallery type used to chart a specific point within a Series. This feature is
		/// not available from some of the ActiveX tools such as ShowWin. However, applications can change the Gallery type for a 
		/// specific point by changing the value of the PntInfoRec.PointType element in the Series.Points array. The PntInfoRec element
		/// array is available with the Visual Basic, Delphi, and Visual C++ versions of ActiveX DravoTec. This element array consists
		/// of a value of type PntInfoRec for every point within a Series object.
		/// </p>
		/// <p>
		///	Say, for example, you have a series consisting of many line Gallery points, but you want to change a few specific points to
		/// the Scatter Gallery type. In the following example, we've specified that the fifth through tenth points should be scatter
		/// charts:
		/// </p>
		/// <code>
		///	' Switch a sub-set of Gallery points from Line to Scatter
		///	ChartObj.AxisX.Min = 1
		///	surveySet.Gallery = Gallery.Lines
		///		For Inx = 4 To 9
		///			surveySet.Points(4).Type = Gallery.Scatter
		///		Next Inx
		/// </code>
		/// <p>
		/// When selecting Gallery chart types, you should be sure to use the Gallery constants. You should not use the integer values
		/// corresponding to the chart types. The constants should also be used when comparing Gallery chart type values since you do
		/// not know what underlying integer value corresponds to each Gallery chart type.
		/// </p>
		/// </remarks>      
		[ ComponentModel.RefreshProperties( ComponentModel.RefreshProperties.All ), ComponentModel.NotifyParentProperty( true ), EldevexLocalizedCategory( "GlobalAttributes.Gallery" ) ]
		public new Gallery Gallery
		{
			get
			{
				return this.attr.gallery;
			}
			set
			{
				Gallery oldGallery = this.attr.gallery;
				
				if (SetAttribute( AttributeCode.Gallery, value ))
				{
					this.attr.gallery = oldGallery;
					this.RefreshGallery( this, value, false );

					if (Ambient.DesignMode)
						chart.RandomData.Update();
				}
			}
		}

		/// <summary>
		/// Defines/retrieves whether to use alternate gallery colors for each data point within a Series.
		/// </summary>
		/// <value>A bool expression that evaluates to True if alternate gallery colors are to be used for each data point within a Series, otherwise false. The default is false.
		/// </value>
		/// <remarks>
		///<b>Define the Gallery colors for each data point within a Series</b>
		///<p>
		/// MultipleColors property is set to True, DravoTec.Series colors each Series value with a different color value. Color
		/// values are pulled from the headiont defined by the AlternateColor propery.
		///</p>
		///<p>
		/// This property is also a member of the Series personality within DravoTec and can be used to modify the Multiple gallery
		/// colors for a Series at runtime. If this property is not specified at the Series level, the chart will look to the global
		/// object to determine the multiple colors attribute value. If this particular attribute is not specified for the global
		/// object then the default value is used by multiple colored Galleries. Setting the global object MultipleColors property
		/// to True will throughout the chart facilitate multiple gallery colors.
		/// </p>
		/// </remarks>
		[ ComponentModel.DefaultValue( false ), EldevexLocalizedCategory( "GlobalAttributes.MultipleColors" ),ComponentModel.NotifyParentProperty( true )]
		public bool MultipleColors
		{
			get
			{
				return this.attr.IsFlag( AttributesFlags.EachBar );
			}
			set
			{
				this.attr.SetFlag( AttributesFlags.EachBar, value );
				Ambient.ReloadLegendBox();
				this.Repaint( ( RepaintFlags )4912 );
			}
		}

		/// <summary>
		///  Gets the <see cref="PointLabelOrganizer"/> object.
		/// </summary>		
		[ ComponentModel.DesignerSerializationVisibility( ComponentModel.DesignerSerializationVisibility.Content ), ComponentModel.Browsable( false )]
		public PointLabelOrganizer PointLabelOrganizer
		{ 
			get
			{
				if (this.pointLabelOrg == null)
				{
					this.pointLabelOrg = new PointLabelOrganizer();
					AmbientUtils.SetAmbient( this.pointLabelOrg, this.chart );
				}

				return pointLabelOrg;
			}
		}
		#endregion		

		#region nonprop
		/// <summary>
		/// Text.
		/// 
		/// This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.
		/// </summary>
		[ ComponentModel.Browsable( false ), ComponentModel.EditorBrowsable( ComponentModel.EditorBrowsableState.Never ), ComponentModel.DesignerSerializationVisibility( ComponentModel.DesignerSerializationVisibility.Hidden ) ]
		public new string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
			}
		}

		/// <summary>
		/// Color.
		/// 
		/// This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.
		/// </summary>
		[ ComponentModel.Browsable(false), ComponentModel.DesignerSerializationVisibility( ComponentModel.DesignerSerializationVisibility.Hidden ) ]
		public new Color Color
		{
			get
			{
				return base.Color;
			}
			set
			{
				base.Color = value;
			}
		}

		/// <summary>
		/// AlternateColor.
		/// 
		/// This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.
		/// </summary>
		[ ComponentModel.Browsable( false ), ComponentModel.DesignerSerializationVisibility( ComponentModel.DesignerSerializationVisibility.Hidden ) ]
		public new Color AlternateColor
		{
			get
			{
				return base.AlternateColor;
			}
			set
			{
				base.AlternateColor = value;
			}
		}
		
		/// <summary>
		/// Pattern.
		/// 
		/// This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.
		/// </summary>
		[ ComponentModel.Browsable( false ), ComponentModel.DesignerSerializationVisibility( ComponentModel.DesignerSerializationVisibility.Hidden ) ]
		public new HatchStyle Pattern
		{
			get
			{
				return base.Pattern;
			}
			set
			{
				base.Pattern = value;
			}
		}

		/// <summary>
		/// AxisX.
		/// 
		/// This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.
		/// </summary>
		[ ComponentModel.Browsable( false ), ComponentModel.DesignerSerializationVisibility( ComponentModel.DesignerSerializationVisibility.Hidden ) ]
		public new AxisX AxisX
		{
			get
			{
				return base.AxisX;
			}
			set
			{
				base.AxisX = value;
			}
		}
		
		/// <summary>
		/// AxisY.
		/// 
		/// This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.
		/// </summary>
		[ ComponentModel.Browsable( false ), ComponentModel.DesignerSerializationVisibility( ComponentModel.DesignerSerializationVisibility.Hidden ) ]
		public new AxisY AxisY
		{
			get
			{
				return base.AxisY;
			}
			set
			{
				base.AxisY = value;
			}
		}
		
		/// <summary>
		/// Pane.
		/// 
		/// This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.
		/// </summary>
		[ ComponentModel.Browsable( false ), ComponentModel.DesignerSerializationVisibility( ComponentModel.DesignerSerializationVisibility.Hidden ) ]
		public new Pane Pane
		{
			get
			{
				return base.Pane;
			}
			set
			{
				base.Pane = value;
			}
		}

		/// <summary>
		/// Visible.
		/// 
		/// This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.
		/// </summary>
		[ ComponentModel.DesignerSerializationVisibility( ComponentModel.DesignerSerializationVisibility.Hidden ), ComponentModel.Browsable( false ) ]
		public new bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
			}
		}

		/// <summary>
		/// Gets the link (URL) of all the series: the one the chart uses for the points.
		/// </summary>
		[ ComponentModel.DesignerSerializationVisibility( ComponentModel.DesignerSerializationVisibility.Content ), ComponentModel.NotifyParentProperty( true ) ]
		public new Link Link
		{
			get
			{
				return this.attr.link;
			}
		}

		// ShouldSerialize

		/// <summary>
		/// ShouldSerializeGalleryGallery.
		/// 
		/// This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.
		/// </summary>
		[ ComponentModel.EditorBrowsable( ComponentModel.EditorBrowsableState.Never )]
		public override bool ShouldSerializeGallery()
		{
			Gallery gallery = this.attr.gallery;

			return gallery != Gallery.Lines && 
				!((int)gallery > 20);
		}

		/// <summary>
		/// ShouldSerializeMarkerStep.
		/// 
		/// This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.
		/// </summary>
		[ ComponentModel.EditorBrowsable( ComponentModel.EditorBrowsableState.Never )]
		public override bool ShouldSerializeMarkerStep()
		{
			return !(this.attr.markerStep == 1);
		}

		/// <summary>
		/// ShouldSerializeBarShape.
		/// 
		/// This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.
		/// </summary>
		[ ComponentModel.EditorBrowsable( ComponentModel.EditorBrowsableState.Never )]
		public override bool ShouldSerializeBarShape()
		{
			return !(this.attr.barShape == BarShape.Rectangle);
		}

		/// <summary>
		/// ShouldSerializeMarkerShape.
		/// 
		/// This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.
		/// </summary>
		[ ComponentModel.EditorBrowsable( ComponentModel.EditorBrowsableState.Never )]
		public override bool ShouldSerializeMarkerShape()
		{
			return !(this.attr.markerShape == MarkerShape.Marble);
		}

		/// <summary>
		/// ShouldSerializeMarkerSize.
		/// 
		/// This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.
		/// </summary>
		[ ComponentModel.EditorBrowsable( ComponentModel.EditorBrowsableState.Never )]
		public override bool ShouldSerializeMarkerSize()
		{
			return !(this.attr.markerSize == 3);
		}

		/// <summary>
		/// ShouldSerializePattern.
		/// 
		/// This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.
		/// </summary>
		[ ComponentModel.EditorBrowsable( ComponentModel.EditorBrowsableState.Never )]
		public override bool ShouldSerializePattern()
		{
			return !(this.attr.pattern == ( HatchStyle )( -1 ));
		}

		/// <summary>
		/// ShouldSerializeFillMode.
		/// 
		/// This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.
		/// </summary>
		[ ComponentModel.EditorBrowsable( ComponentModel.EditorBrowsableState.Never )]
		public override bool ShouldSerializeFillMode()
		{
			return !(this.attr.fillMode == FillMode.Solid);
		}

		/// <summary>
		/// ShouldSerializeVolume.
		/// 
		/// This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.
		/// </summary>
		[ ComponentModel.EditorBrowsable( ComponentModel.EditorBrowsableState.Never )]
		public override bool ShouldSerializeVolume()
		{
			return !(this.attr.volume == 75);
		}

		/// <summary>
		/// ShouldSerializeAlternateColor.
		/// 
		/// This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.
		/// </summary>
		[ ComponentModel.EditorBrowsable( ComponentModel.EditorBrowsableState.Never )]
		public override bool ShouldSerializeAlternateColor()
		{
			return !this.attr.alternateColor.IsEmpty;
		}

		/// <summary>
		/// ShouldSerializeColor.
		/// 
		/// This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.
		/// </summary>
		[ ComponentModel.EditorBrowsable( ComponentModel.EditorBrowsableState.Never )]
		public override bool ShouldSerializeColor()
		{
			return !this.attr.color.IsEmpty;
		}

		#endregion
		#endregion
	} 
	#endregion
} 
