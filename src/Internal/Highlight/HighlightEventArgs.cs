using System;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal.Highlight
{
   /// <summary>
   /// Provides information for selection events.
   /// </summary>
   public class HighlightEventArgs : EventArgs
   {
      HighlightModes mode;
      /// <summary>
      /// Neither constructor sets this, so it is null until assigned through Resolver.
      /// </summary>
      IHighlightResolver resolver;
      /// <summary>
      /// Neither constructor sets this, so it stays MouseButtons.None until assigned through
      /// MouseButton.
      /// </summary>
      MouseButtons mouseButton;

      /// <summary>
      /// Initializes default instance.
      /// </summary>
      public HighlightEventArgs()
      {
      }

      /// <summary>
      /// Initializes by specifying mode.
      /// </summary>
      public HighlightEventArgs(HighlightModes mode)
      {
         // Only the mode is taken here. The parameterless constructor leaves mode at the enum's
         // zero value.
         this.mode = mode;
      }

      /// <summary>
      /// Highlight mode
      /// </summary>
      public HighlightModes Mode
      {
         get { return mode; }
         set { mode = value; }
      }

      /// <summary>
      /// Highlight resolver
      /// </summary>
      public IHighlightResolver Resolver
      {
         get { return resolver; }
         set { resolver = value; }
      }

      /// <summary>
      /// The mouse button
      /// </summary>
      public MouseButtons MouseButton
      {
         get { return mouseButton; }
         set { mouseButton = value; }
      }
   }
}
