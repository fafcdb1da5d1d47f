/*
 * Type converter that lets the designer serializer rebuild a value by calling its type's public
 * parameterless constructor. Every other destination type goes to ExpandableObjectConverter, which
 * also lets the property grid expand the value.
 */
namespace DravoTec.WinForms.Internal
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design.Serialization;
    using System.Globalization;
    using System.Reflection;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public class InstanceDescriptorConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return ((destinationType == typeof(InstanceDescriptor)) || base.CanConvertTo(context, destinationType));
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != typeof(InstanceDescriptor))
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }
            // IsComplete is false, so the serializer must also write out the object's property
            // values.
            return new InstanceDescriptor(value.GetType().GetConstructor(Type.EmptyTypes), null, false);
        }
    }
}
