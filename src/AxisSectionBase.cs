/*
 * Holds the state shared by axis sections: an ambient reference, the grids, a text color that can
 * fall back to the ambient, and a link created on demand. SetAmbient passes a new ambient on to
 * the grids and re-initialises the link if one already exists. Property setters call Repaint,
 * which does nothing while RepaintDisable is nonzero or no ambient is set. SerializeSectionBase
 * always reads or writes the grids and link, but writes the text color only when the file contents
 * include colors and styles. HandleCommand applies text-color and grid-toggle commands and marks
 * any other command to continue.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;

using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms
{
	/// <summary>
	/// provides a common base class for derived axes.
	/// </summary>
	public abstract class AxisSectionBase : MarshalByRefObject, Internal.IRequiresAmbient, Internal.IUIObject
	{
		/// <summary>
		/// Supplies default colors and repainting; it stays null until SetAmbient runs when the
		/// parameterless constructor was used.
		/// </summary>
		private Internal.IAmbient ambient;
		private Internal.AmbientColor textColor;
		private Grids grids;
        private Link link;

		internal AxisSectionBase() : this(null)
		{
		}

		internal AxisSectionBase(Internal.IAmbient ambient)
		{
			this.ambient = ambient;
			// The grids get the same, possibly null, ambient; a later SetAmbient passes the real
			// one on.
			grids = new Grids(ambient);
			textColor = new Internal.AmbientColor(Internal.ElementColor.Text);
		}

		protected void SetAmbient(Internal.IAmbient ambient)
		{
			this.ambient = ambient;

			Internal.AmbientUtils.SetAmbient(grids, Ambient);

            // Only a link that already exists is re-initialised; otherwise the Link getter builds
            // one later from the current Ambient.
            if (link != null)
                link.Init(this, (Internal.ILinkHost)this.ambient);
		}

		void Internal.IRequiresAmbient.SetAmbient(Internal.IAmbient ambient)
		{
			SetAmbient(ambient);
		}



        /// <summary>
        /// While this is nonzero, both Repaint overloads return without repainting, so a caller can
        /// batch several changes into one repaint.
        /// </summary>
        private int repaintDisable;

        protected int RepaintDisable
        {
            get
            {
                return repaintDisable;
            }
            set
            {
                repaintDisable = value;
            }
        }

        protected void Repaint()
        {
            // This overload needs the ambient to implement IAmbientDisplay, or the cast throws.
            if (ambient != null && repaintDisable == 0)
                ((Internal.IAmbientDisplay)ambient).Repaint();
        }

        protected void Repaint(Internal.RepaintFlags flags)
        {
            if (ambient != null && repaintDisable == 0)
                ambient.Repaint(flags);
        }




		internal Internal.IAmbient Ambient
		{
			get
			{
				return ambient;
			}
		}




		protected void SerializeSectionBase(Internal.IPersistBase persistence)
		{
			FileContents contents = (FileContents)persistence.FileContents;

            // The object that Serialize returns replaces the field, so loading can swap in new
            // grid and link instances.
            grids = (Grids)persistence.Serialize("Grids", grids, "Grids");
            link = (Link)persistence.Serialize("Link", link);

			// For example, a file saved without the ColorsAndStyles flag leaves the text color at
			// its current value.
			if ((contents & FileContents.ColorsAndStyles) != 0)
				textColor.Serialize("TextColor", persistence);
        }



		/// <summary>
		/// gets or sets the axes text color.
		/// </summary>
		[NotifyParentProperty(true)]
		[Internal.EldevexDescription("AxisSectionBase.TextColor")]
		public Color TextColor
		{
			get
			{
				// The ambient is passed in so a color that was never set explicitly comes from the
				// ambient.
				return textColor.Get(ambient);
			}

			set
			{
				textColor.Set(value);
				Repaint();
			}
		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColor()
		{
			// The designer persists the color only when it was set explicitly rather than taken
			// from the ambient.
			return !textColor.IsFromAmbient;
		}


		/// <summary>
		/// gets the Grids properties for this axis.
		/// </summary>
		[NotifyParentProperty(true)]
		[Internal.EldevexDescription("AxisSectionBase.Grid")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Grids Grids
		{
			get
			{
				return grids;
			}
		}

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Link Link
        {
            get
            {
                if (link == null)
                    link = new Link(this, (Internal.ILinkHost)Ambient, false);
                return link;
            }
        }



        HitType Internal.IHitTestElement.HitType
		{
			get
			{
				return HitType.None;
			}
		}

		object Internal.IHitTestElement.ContextData
		{
			get
			{
				return null;
			}
		}

		int Internal.IUIObject.GetCommandMenu()
		{
			return -1;
		}

		void Internal.IUIObject.OnCommandEvent(object sender, Internal.CommandsEventArgs e, ref bool handled)
		{
		}

		string Internal.IUIObject.GetString(Internal.UIString id)
		{
			return null;
		}

		object Internal.IUIObject.GetValue(Internal.UIValue id)
		{
			switch (id)
			{
				default:
					break;

				case Internal.UIValue.TextColor:
					return TextColor;

                case Internal.UIValue.ILink:
                    // Returns the field, so this is null if Link was never read.
                    return link;
			}

			return null;
		}


		internal void HandleCommand(object sender, Internal.CommandsEventArgs e)
		{
			switch ((CommandId)e.nID)
			{
				case CommandId.TextColor:
                    Color color = TextColor;
                    // Keeps the current alpha and takes only the RGB values from palette entry
                    // nID2.
                    TextColor = Color.FromArgb(color.A, Ambient.GetPaletteColor(e.nID2));
					break;

				case CommandId.AxisGrid:
					Grids.Major.Visible = ! Grids.Major.Visible;
					break;
	
				default:
					// Commands not handled here are flagged so that processing can continue
					// elsewhere.
					e.bContinue = true;
					break;
			}
		}


		bool Internal.IUIObject.MouseTrack(int x, int y)
		{
            return false;
        }
    }
}
