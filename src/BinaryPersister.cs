/*
 * Writes an object graph to a stream in a positional binary layout. Start writes the header and
 * root assembly, and then each Serialize call appends its value with no name, so the order of
 * calls is the layout. Objects, fonts, types and assemblies get ids from one ObjectIDGenerator; a
 * reference seen before is written as its id alone, and null is written as id 0. WriteObject,
 * WriteType, WriteCollection, WriteArray and WriteValue call one another recursively and tag each
 * object form with a leading byte, while IPersistable objects write their own members back through
 * this persister. ObjectIdCache is a separate lookup from id to object.
 */
using System;
using System.Runtime.Serialization;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;

#nullable disable

namespace DravoTec.WinForms
{
    /// <summary>
    /// Start must run before any value is written, because it sets rootAssembly, which WriteType
    /// compares against, and writes the header that comes before every value.
    /// </summary>
    internal sealed class BinaryPersister : PersistBase, DravoTec.WinForms.Internal.IPersistBase
    {
        /// <summary>
        /// Wraps the caller's stream; Dispose flushes it but does not close it.
        /// </summary>
        private System.IO.BinaryWriter writer;
        /// <summary>
        /// One generator numbers objects, fonts, types and assemblies alike, so their ids share one
        /// sequence and the same instance keeps the same id for the life of this persister.
        /// </summary>
        private System.Runtime.Serialization.ObjectIDGenerator idGenerator;
        /// <summary>
        /// Set by Start; types from this assembly get an empty assembly name in WriteType, since
        /// the header already carries the full name.
        /// </summary>
        private System.Reflection.Assembly rootAssembly;

        public BinaryPersister(System.IO.Stream stream)
        {
            writer = new BinaryWriter(stream);
            idGenerator = new ObjectIDGenerator();
            // Turns on assembly caching, so GetAssemblyName passes true to SerializationHelper
            // unless the base flags are changed later.
            persFlags |= Internal.PersFlags.cachedAssemblies;
        }

        string GetAssemblyName(Assembly assembly)
        {
            return SerializationHelper.GetAssemblyName(assembly, ((int)persFlags & (int)Internal.PersFlags.cachedAssemblies) != 0);
        }

        /// <summary>
        /// Each primitive overload writes the raw value at its fixed width (bool 1 byte, short 2,
        /// int and float 4, double 8) and returns true; name and default are ignored, so a value is
        /// written even when it equals its default.
        /// </summary>
        public bool Serialize(string name, ref bool value, bool defaultValue)
        {
            writer.Write(value);
            return true;
        }

        bool Internal.IPersistBase.Serialize(string name, ref int value, int defaultValue)
        {
            writer.Write(value);
            return true;
        }

        bool Internal.IPersistBase.Serialize(string name, ref short value, short defaultValue)
        {
            writer.Write(value);
            return true;
        }

        bool Internal.IPersistBase.Serialize(string name, ref double value, double defaultValue)
        {
            writer.Write(value);
            return true;
        }

        bool Internal.IPersistBase.Serialize(string name, ref System.Single value, System.Single defaultValue)
        {
            writer.Write(value);
            return true;
        }

        public bool Serialize (string name, ref string value)
        {
            // A flag byte comes before the text so that null is recorded: null writes only a 0
            // byte, while "ab" writes 1, then BinaryWriter's length prefix 2 and the UTF-8 bytes.
            byte hasValue = 0;
            if (value != null)
                hasValue = 1;

            writer.Write(hasValue);
            if (value != null)
                writer.Write(value);
            return true;
        }

        bool Internal.IPersistBase.Serialize(string name, ref System.Drawing.Color value)
        {
            // Two constant 1 bytes lead every color, then a 16-bit code: -2 for an empty color,
            // the KnownColor number for a system color, or -1 followed by A, R, G, B. Example:
            // FromArgb(255, 10, 20, 30) writes 1, 1, -1, 255, 10, 20, 30.
            writer.Write((byte)1);
            writer.Write((byte)1);
            if (value.IsEmpty) {
                writer.Write((System.Int16)(-2));
                return true;
            }

            // Only system colors are stored by number; a named color that is not a system color,
            // such as Color.Red, falls through and is stored as ARGB.
            if (value.IsSystemColor) {
                writer.Write((System.Int16)(int)value.ToKnownColor());
                return true;
            }

            writer.Write((System.Int16)(-1));
            writer.Write(value.A);
            writer.Write(value.R);
            writer.Write(value.G);
            writer.Write(value.B);
            return true;
        }

        bool Internal.IPersistBase.Serialize(string name, ref System.Drawing.Point value)
        {
            writer.Write(value.X);
            writer.Write(value.Y);
            return true;
        }

        bool Internal.IPersistBase.Serialize(string name, ref Image value)
        {
            // Null is an int length of 0 with no bytes after it; otherwise an int byte count comes
            // before the encoded image.
            if (value == null) {
                writer.Write(0);
                return true;
            }

            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            // Saving in the image's own RawFormat can throw for formats that have no GDI+ encoder,
            // so either exception falls back to PNG.
            try
            {
                value.Save(stream, value.RawFormat);
            }
            catch (ArgumentException)
            {
                value.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                value.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            }

            byte[] array = stream.ToArray();
            writer.Write(array.Length);
            writer.Write(array);
            return true;
        }

        bool Internal.IPersistBase.Serialize(string name, ref Font value)
        {
            // Only the first occurrence of a font writes a body after its id; a repeated font
            // writes the id alone, and null writes 0L. The body is int 1, the name as a flagged
            // string, the size in points as a float, then the style through WriteEnum.
            if (WriteObjectId(value)) {
                FontStyle style = value.Style;
                string fontName = value.Name;
                int size = 1;
                float sizeInPoints = value.SizeInPoints;
                ((DravoTec.WinForms.Internal.IPersistBase)this).Serialize(name, ref size, 1);
                Serialize(name, ref fontName);
                ((DravoTec.WinForms.Internal.IPersistBase)this).Serialize(name, ref sizeInPoints, 8);
                WriteEnum(name, style, FontStyle.Regular);
            }
            return true;
        }

        public System.Enum WriteEnum (string name, System.Enum value, System.Enum defaultValue)
        {
            // FontStyle and other int-based enums take 4 bytes; any other underlying type is
            // widened through ToInt64 to 8 bytes, so an enum based on byte still takes 8.
            if (System.Enum.GetUnderlyingType(value.GetType()) == typeof(int)) {
                writer.Write(System.Convert.ToInt32(value, culture));
                return value;
            }

            writer.Write(System.Convert.ToInt64(value, culture));
            return value;
        }

        Enum DravoTec.WinForms.Internal.IPersistBase.Serialize(string name, Enum value, Enum defaultValue)
        {
            return WriteEnum(name, value, defaultValue);
        }

        public object Serialize(string name, object value, string typeName, DravoTec.WinForms.Internal.ObjFlags flags)
        {
            // A null or already written object ends with its id, so shared references and cycles
            // are stored once, and later uses point back to that id.
            if (!WriteObjectId(value)) {
                return value;
            }

            // A type name sets saveBaseAssemblyName, which makes WriteType write only the type id
            // and a false flag.
            if (typeName != null)
                flags |= Internal.ObjFlags.saveBaseAssemblyName;

            WriteObject(value, flags);
            return value;
        }

        public bool Start(object root, string header, DravoTec.WinForms.Internal.PersFlags flags)
        {
            // Layout: the header characters with no length prefix, a 16-bit zero, a 32-bit zero,
            // the root assembly name, then the root type's namespace, which is empty when the type
            // has none. The header length is therefore not recorded in the stream.
            System.UInt16 magic = 0;
            System.Int32 instanceLength = 0;
            
            writer.Write(header.ToCharArray());
            writer.Write(magic);
            writer.Write(instanceLength);
            Type type = root.GetType();
            rootAssembly = type.Assembly;
            writer.Write(GetAssemblyName(rootAssembly));
            string namespace_ = type.Namespace;
            if (namespace_ == null)
                namespace_ = System.String.Empty;
            writer.Write(namespace_);
            return true;
        }

        public void Dispose()
        {
            writer.Flush();
        }

        public bool CanSerialize(string name)
        {
            return true;
        }

        /// <summary>
        /// Returns true only the first time an instance is seen; generator ids start at 1, which
        /// leaves 0 free to mean null.
        /// </summary>
        private bool WriteObjectId(object value)
        {
            long id;
            bool result;

            if (value == null) {
                writer.Write(0L);
                return false;
            }
            id = idGenerator.GetId(value, out result);
            writer.Write(id);
            return result;
        }

        /// <summary>
        /// Writes the type id, then a flag that is true when the assembly is to be written. A type
        /// seen before stops there, and with saveBaseAssemblyName set the method also stops and
        /// returns true. Otherwise the assembly id follows, plus on first sight the assembly name
        /// (empty for rootAssembly), then the namespace and the rest of the full name.
        /// </summary>
        private bool WriteType (Type type, out long id, DravoTec.WinForms.Internal.ObjFlags flags)
        {
            bool result;

            id = idGenerator.GetId(type, out result);
            writer.Write(id);
            if (id == 0L)
                return true;

            bool saveAssembly = (flags & DravoTec.WinForms.Internal.ObjFlags.saveBaseAssemblyName) == DravoTec.WinForms.Internal.ObjFlags.none;
            writer.Write(saveAssembly);
            if (!result)
                return false;

            if (saveAssembly) {
                Assembly assembly = type.Assembly;
                bool newAssembly;
                long assemblyId = idGenerator.GetId(assembly, out newAssembly);
                writer.Write(assemblyId);
                if (newAssembly) {
                    if (assembly != rootAssembly) {
                        writer.Write(GetAssemblyName(assembly));
                    } else {
                        writer.Write(string.Empty);
                    }
                }
            }
            else
                return result;

            string namespace_ = type.Namespace;
            if (namespace_ == null)
                namespace_ = string.Empty;
            writer.Write(namespace_);
            // The remainder keeps the separating dot: Foo.Bar.Baz in namespace Foo.Bar writes
            // ".Baz", and a type with no namespace writes its whole full name.
            string typeName = type.FullName.Substring(namespace_.Length);
            writer.Write(typeName);
            return result;
        }


        private bool WriteType (Type type)
        {
            long id;
            return WriteType(type, out id, DravoTec.WinForms.Internal.ObjFlags.none);
        }

        private void WriteCollection(Type type, object value)
        {
            // A value that is not IEnumerable writes nothing here, not even the end marker.
            IEnumerable enumerable = value as IEnumerable;
            DravoTec.WinForms.Internal.IListPersist listPersist = value as DravoTec.WinForms.Internal.IListPersist;
            if (enumerable == null)
                return;

            // The element type comes from a public int indexer named Item; without one the code
            // stays Object, and each item is written by its runtime type.
            PropertyInfo item = type.GetProperty("Item", new Type[] { typeof(Int32) });
            Type itemType = null;
            TypeCode typeCode = TypeCode.Object;
            if (item != null) {
                itemType = item.PropertyType;
                typeCode = Type.GetTypeCode(itemType);
            }
            writer.Write((short)(int)typeCode);
            // Each item is preceded by byte 1 and the list ends with byte 0, so no count is
            // written ahead of the items.
            foreach (object element in enumerable) {
                writer.Write((byte)1);
                object itemValue = element;
                bool writeValue = true;
                // For IListPersist lists, the item's index path is written first as an inline int
                // array; a null path is only id 0, and the item value is then left out.
                if (listPersist != null) {
                    int[] indices;
                    listPersist.EnumeratedItemToIndex(element, out indices, out itemValue);
                    Serialize(null, indices, null, DravoTec.WinForms.Internal.ObjFlags.inline);
                    if (indices == null)
                        writeValue = false;
                }

                if (writeValue)
                    WriteValue(itemValue, itemType, null, false);
            }

            writer.Write((byte)0);
        }

        private void WriteArray (Type type, object value)
        {
            Array array = (Array)value;
            // Layout: the hasElementType flag, the element type code and, for Object, the element
            // type; then a constant int 1 and the length of dimension 0. Example: new int[] {3, 4}
            // writes true, 9, 1, 2, 3, 4.
            bool hasElementType = type.HasElementType;
            writer.Write(hasElementType);
            Type elementType = null;
            TypeCode typeCode = TypeCode.Object;
            if (hasElementType) {
                elementType = type.GetElementType();
                typeCode = Type.GetTypeCode(elementType);
                writer.Write((short)(int)typeCode);
                if (typeCode == TypeCode.Object)
                    WriteType(elementType);
            }

            writer.Write(1);
            int length = array.GetLength(0);
            writer.Write(length);
            // Int32 and Double arrays take a fast path of raw values with no tags per element;
            // other arrays go through WriteValue, which puts a type code before each element when
            // the element type is known.
            switch (typeCode) {
                case TypeCode.Int32: {
                    int[] numArray = (int[])value;
                    for (int i = 0; i < length; i++)
                        writer.Write(numArray[i]);
                    return;
                }
                case TypeCode.Double: {
                    double[] numArray = (double[])value;
                    for (int i = 0; i < length; i++)
                        writer.Write(numArray[i]);
                    return;
                }
            }

            foreach (object element in array)
                WriteValue(element, elementType, null, hasElementType);
        }

        private void WriteObject (object value, Internal.ObjFlags flags)
        {
            long id;
            bool typeWritten = false;
            Type type = value.GetType();
            // Tag bytes: 2 collection, 4 inline or array, 0 IPersistable, 3 a collection that is
            // not IPersistable, 5 anything else, with no contents written. One object can write
            // several tags: an IPersistable list writes 2, type, items, 0, then its own members.
            if ((flags & DravoTec.WinForms.Internal.ObjFlags.collection) != DravoTec.WinForms.Internal.ObjFlags.none && value is IEnumerable) {
                writer.Write((byte)2);
                WriteType(type, out id, flags);
                typeWritten = true;
                WriteCollection(type, value);
            }

            if ((flags & DravoTec.WinForms.Internal.ObjFlags.inline) != DravoTec.WinForms.Internal.ObjFlags.none || type.IsArray) {
                writer.Write((byte)4);
                WriteArray(type, value);
                return;
            }

            Internal.IPersistable o = value as Internal.IPersistable;
            if (o != null) {
                writer.Write((byte)0);
                if (!typeWritten)
                    WriteType(type, out id, flags);
                // The object writes its members back through this persister's Serialize calls, so
                // its own call order becomes part of the layout.
                o.Serialize(true, this);
                return;
            }

            if (typeWritten) {
                writer.Write((byte)3);
                return;
            }

            writer.Write((byte)5);
        }

        private void WriteValue(object value, Type type, string name, bool writeTypeCode)
        {
            TypeCode typeCode;
            // A null value gets TypeCode.Empty, which writes at most the code itself and no
            // payload.
            if (value == null) {
                typeCode = TypeCode.Empty;
            } else {
                if (type == null)
                    type = value.GetType();
                typeCode = Type.GetTypeCode(type);
            }

            if (writeTypeCode)
                writer.Write((Int16)(int)typeCode);

            // Values of type Object carry a form tag: 1 for Color or another struct, 4 for Point
            // with X and Y, 3 for arrays, and 2 for references, which go through Serialize so that
            // repeats are written as ids.
            if (typeCode == TypeCode.Object) {
                if (type.IsEnum) {
                    writer.Write((byte)0);
                    WriteType(type);
                    WriteValue(value, Enum.GetUnderlyingType(type), name, writeTypeCode);
                    return;
                }

                if (type.IsValueType) {
                    if (value is Color) {
                        writer.Write((byte)1);
                        Color color = (Color)value;
                        ((DravoTec.WinForms.Internal.IPersistBase)this).Serialize(name, ref color);
                        return;
                    }

                    if (value is Point) {
                        Point point = (Point)value;
                        writer.Write((byte)4);
                        writer.Write(point.X);
                        writer.Write(point.Y);
                        return;
                    }

                    // A struct other than Color or Point goes to WriteObject, where it is written
                    // as IPersistable or else as tag 5 with no contents.
                    writer.Write((byte)1);
                    WriteObject(value, DravoTec.WinForms.Internal.ObjFlags.none);
                    return;
                }

                if (type.IsArray) {
                    writer.Write((byte)3);
                    WriteArray(type, value);
                    return;
                }

                writer.Write((byte)2);
                Serialize(name, value, null, DravoTec.WinForms.Internal.ObjFlags.none);
                return;
            }

            switch (typeCode) {
                case TypeCode.Boolean: {
                    writer.Write((bool)value);
                    return;
                }

                case TypeCode.Char: {
                    writer.Write((char)value);
                    return;
                }

                case TypeCode.SByte: {
                    writer.Write((sbyte)value);
                    return;
                }

                case TypeCode.Byte: {
                    writer.Write((byte)value);
                    return;
                }

                case TypeCode.Int16: {
                    writer.Write((short)value);
                    return;
                }

                case TypeCode.UInt16: {
                    writer.Write((System.UInt16)value);
                    return;
                }

                case TypeCode.Int32: {
                    writer.Write((int)value);
                    return;
                }

                case TypeCode.UInt32: {
                    writer.Write((System.UInt32)value);
                    return;
                }

                case TypeCode.Int64: {
                    writer.Write((long)value);
                    return;
                }

                case TypeCode.UInt64: {
                    writer.Write((System.UInt64)value);
                    return;
                }

                case TypeCode.Single: {
                    writer.Write((float)value);
                    return;
                }

                case TypeCode.Double: {
                    writer.Write((double)value);
                    return;
                }

                case TypeCode.Decimal: {
                    writer.Write((Decimal)value);
                    return;
                }

                // DateTime is stored as the double that LayoutHelper.DateToDouble returns.
                case TypeCode.DateTime: {
                    DateTime dateTime = (DateTime)value;
                    writer.Write(LayoutHelper.DateToDouble(dateTime));
                    return;
                }

                // Type codes not listed here, such as DBNull, write no payload.
                case TypeCode.String: {
                    writer.Write((string)value);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Maps ids back to objects; GetObject returns null for an id that was never set, and SetObject
    /// replaces any object already held under that id.
    /// </summary>
    internal sealed class ObjectIdCache
    {
        private System.Collections.Generic.Dictionary<long, object> objects;

        public ObjectIdCache()
        {
            objects = new System.Collections.Generic.Dictionary<long, object>();
        }

        public object GetObject (long id)
        {
            objects.TryGetValue(id, out object value);
            return value;
        }

        public void SetObject(object value, long id)
        {
            objects[id] = value;
        }
    }
}
