/*
 * Describes a named property whose type is fixed at construction and whose value is the component
 * itself, which suits a column standing for the whole item; subclasses override GetValue to read
 * something narrower.
 */
using System;
using System.Windows;

namespace DravoTec.WinForms.Internal
{
    public class TypedDescriptor : BasicDescriptor
    {
        protected System.Type ReportedType;
        
        public TypedDescriptor(string sName, System.Type type) : base(sName)
        {
            ReportedType = type;
        }
        
        public override System.Type PropertyType
        {
            get {
                return ReportedType;
            }
        }
        
        public override object GetValue(object component)
        {
            return component;
        }
    }
}
