using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
    #region [DravoTec.WinForms.AmbientFont] class

    /// <summary>
    /// Contains information about font used in a control.
    /// </summary>
    public struct AmbientFont : IDisposable
    {
        #region [Struct Data] members
        //----------------

        /// <summary>
        /// The subject font.
        /// </summary>
        private Font font;

        //----------------
        #endregion
        #region [Struct Properties] Public
        //----------------

        /// <summary>
        /// Indicates if the font has been inherited from ambient.
        /// </summary>
        public bool IsFromAmbient
        {
            // Returns true if the font has been inherited from ambient.
            get { return font == null; }
        }

        //----------------
        #endregion
        #region [Struct Methods] public
        //----------------
	
        /// <summary>
        /// Returns one way or another (if not yet defined) contained font.
        /// </summary>
        /// <param name="ambient">The ambient data (if available).</param>
        /// <returns>The ambientd font.</returns>
        public Font Get (IAmbientDisplay ambient) 
        {
            // Order: own font first, then the ambient's, then the AdornmentPainter default when
            // there is no ambient.
            return (font == null) ? (ambient as IAmbientDisplay == null ? AdornmentPainter.GetDefaultFont() : ambient.AmbientFont) : font;
        }

        /// <summary>
        /// Sets an internal font value.
        /// </summary>
        /// <param name="font">The font to set.</param>
        public void Set (Font font) 
        {
            // Reassigning the same instance is skipped so a font still held is not handed to
            // AdornmentPainter.Dispose.
            if (this.font != font) 
            {
                // The held font belongs to this struct. The previous one goes to
                // AdornmentPainter.Dispose before being replaced.
                AdornmentPainter.Dispose(ref this.font, false);
                this.font = font;
            }
        }
 
        /// <summary>
        /// Serializes the object.
        /// </summary>
        /// <param name="tagName">The name of the tag used in serialization.</param>
        /// <param name="pers">The drawer to serialize.</param>
        public void Serialize(string tagName, IPersistBase pers)
        {
            pers.Serialize (tagName, ref font);
        }

        #region IDisposable Members		
        public void Dispose() {
            // Struct copies hold the same Font reference, so only one copy should call Dispose.
            AdornmentPainter.Dispose(ref font, false);
        }
        #endregion

        //----------------
        #endregion
    }
    #endregion
}
