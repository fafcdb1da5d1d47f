using System.Globalization;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Internal
{
    #region [DravoTec.WinForms.AmbientCulture] struct

    /// <summary>
    /// Represents a struct that may contain some ambient information about culture.
    /// </summary>
    public struct AmbientCulture
    {
        #region [Struct Properties] Public
        //----------------
	
        /// <summary>
        /// Determines if the object has been inherited from ambient.
        /// </summary>
        public bool IsFromAmbient
        {
            // A null culture means inheriting. Get resolves the culture actually used.
            get { return culture == null; }
        }

        //----------------
        #endregion
        #region [Struct Methods] Public
        //----------------

        /// <summary>
        /// Gets ambient culture.
        /// </summary>
        /// <param name="ambient">Ambient to consider.</param>
        public CultureInfo Get(IAmbient ambient) 
        {
            // Order: own culture first, then the ambient's, then CurrentCulture when there is no
            // ambient.
            return (culture != null) ? culture :
                (ambient == null ? CultureInfo.CurrentCulture : ambient.Culture);
        }

        /// <summary>
        /// Sets ambient cultur.
        /// </summary>
        /// <param name="culture">Culture to set.</param>
        public void Set (CultureInfo culture) 
        {
            // Passing null returns to inheriting. As a struct, a copy's Set leaves the original
            // unchanged.
            this.culture = culture;
        }

        /// <summary>
        /// Serializes existing ambient cultur.
        /// </summary>
        public void Serialize (string tagName, bool saving, IPersistBase pers) 
        {
            // An inherited culture is written as a null name. Loading null restores inheriting.
            string cultureName = (culture == null) ? null : culture.Name;
            pers.Serialize (tagName, ref cultureName);
            if (!saving) {     
                if (cultureName == null)
                    culture = null;
                else
                    culture = new CultureInfo (cultureName);
            }
        }
        //----------------
        #endregion
        #region [Struct data] members (private)
        //----------------

        /// <summary>
        /// Culture info member.
        /// </summary>
        private CultureInfo culture;

        //----------------
        #endregion
    }
    #endregion
}
