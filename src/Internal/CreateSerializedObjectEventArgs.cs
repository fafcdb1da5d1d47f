/*
 * Carries a type and an assembly to event handlers and returns the object a handler creates
 * through Object, the only settable member.
 */
using System;
using System.Reflection;

namespace DravoTec.WinForms.Internal
{
    public class CreateSerializedObjectEventArgs : System.EventArgs
    {
        private System.Type type;
        private System.Reflection.Assembly mainAssembly;
        private object createdObject;

        public CreateSerializedObjectEventArgs(System.Type type, System.Reflection.Assembly mainAssembly)
        {
            this.type = type;
            this.mainAssembly = mainAssembly;
        }

        public System.Type Type
        {
            get { return this.type; }
        }

        public System.Reflection.Assembly MainAssembly
        {
            get { return this.mainAssembly; }
        }

        public object Object
        {
            get { return this.createdObject; }
            // Stores any value unchecked; it stays null until a handler assigns it, and nothing
            // ties it to Type.
            set { this.createdObject = value; }
        }
    }
}
