/*
 * Adds a settable highlight resolver to hit-test event arguments. The internal constructor accepts
 * any object and passes null as the hit element when the object is not an IHitTestElement. The
 * mouse constructor passes null as the base class's second argument.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;
namespace DravoTec.WinForms
{
    public class HighlightingEventArgs : HitTestEventArgs
    {
        private IHighlightResolver m_Resolver;
        public HighlightingEventArgs(IHitTestElement hitElement) : base(hitElement)
        {
        }
        internal HighlightingEventArgs(object hitObject) : base(hitObject as IHitTestElement)
        {
        }
        public HighlightingEventArgs(MouseEventArgs mouseArgs, IHitTestElement hitElement) : base(mouseArgs, null, hitElement)
        {
        }
        [Browsable(false)]
        public IHighlightResolver Resolver
        {
            get
            {
                return this.m_Resolver;
            }
            set
            {
                this.m_Resolver = value;
            }
        }
    }
}
