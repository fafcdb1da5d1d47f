namespace DravoTec.WinForms.Internal
{
    #region [DravoTec.WinForms.AmbientUtils] class

    /// <summary>
    /// Contains functions used for setting an ambient.
    /// </summary>
    public sealed class AmbientUtils
    {
        /// <summary>
        /// Sets an ambient.
        /// </summary>
        /// <param name="obj">The object where the evironment is set.</param>
        /// <param name="ambient">The evironment to set.</param>
        public static void SetAmbient (object obj, IAmbient ambient) 
        {
            // Null objects are ignored.
            if (obj == null)
                return;
            IRequiresAmbient requiresAmbient = obj as IRequiresAmbient;
            // Objects not implementing IRequiresAmbient are skipped silently, so any object can be
            // passed.
            if (requiresAmbient != null)
                requiresAmbient.SetAmbient (ambient);
        }

        /// <summary>
        /// Sets a frame ambient.
        /// </summary>
        /// <param name="obj">The object where the evironment is set.</param>
        /// <param name="ambient">The evironment to set.</param>
        public static void SetFrameAmbient (object obj, IFrameAmbient ambient) 
        {
            if (obj == null)
                return;
            IRequiresFrameAmbient requiresAmbient = obj as IRequiresFrameAmbient;
            if (requiresAmbient != null)
                requiresAmbient.SetAmbient (ambient);
        }

        /// <summary>
        /// Private constructor: the class only holds static methods.
        /// </summary>
        private AmbientUtils() 
        {}
    }
    #endregion
}
