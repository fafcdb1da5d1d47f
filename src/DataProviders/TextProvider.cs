/*
 * Turns delimited text, read line by line from a file or a caller's TextReader, into a
 * forward-only record source whose columns are described by PropertyDescriptors. GetItemProperties
 * reads the first line, splits it with GetValueStr, guesses each column's type with GuessType, and
 * reads a second line to retype the columns when the first looks like a header. MoveNext keeps one
 * line of lookahead in line and moves it into current. Current splits current into the shared
 * values array and returns the provider itself. Each ColumnDescriptor then parses its slot of
 * values. Separators, Culture and DateFormat should be set before the first GetItemProperties or
 * MoveNext call, because column detection uses them and its result is cached.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using DravoTec.WinForms.DataProviders;
using DravoTec.WinForms.Internal;
using System.Collections;

namespace DravoTec.WinForms.DataProviders
{
    #region [TextProvider] 

    /// <summary>
    /// Generic Data Provider 
    /// </summary>
    public class TextProvider : IDataProvider
    {
        #region [Class Data] members (private)
        //--------------------------------------------------------------

        TextReader m_reader;
        /// <summary>
        /// Characters that end a field outside quotes; Initialize uses comma and tab only when none
        /// were set.
        /// </summary>
        char[] separators;
        string line;        // next line read from the reader
        string current;     // line exposed as the current record
        StringBuilder valueString;
        string fieldValue;  // last value read from a line
        /// <summary>
        /// Number of columns found in the first line, including the legend column; each record is
        /// split into exactly this many values.
        /// </summary>
        int m_nFieldCount;
        /// <summary>
        /// Set when the first line was taken as headers, either because it starts with a separator
        /// or because every field guessed as string; reported through Flags.
        /// </summary>
        bool m_bColumnHeaders;
        char decimalSeparator;
        /// <summary>
        /// True only when Open(string) created the reader, so MoveNext closes it at end of data but
        /// leaves a caller's reader open.
        /// </summary>
        bool m_bOwnsReader;
        PropertyDescriptorCollection properties;
        string dateFormat;
        /// <summary>
        /// One slot per column, refilled by Current for each record and read by
        /// ColumnDescriptor.GetValue.
        /// </summary>
        string[] values;
        CultureInfo culture;

        //--------------------------------------------------------------
        #endregion
        #region [Constructors]
        //--------------------------------------------------------------

        public TextProvider()
        {
        }

        public TextProvider(string fileName)
        {
            Open(fileName);
        }

        public TextProvider(TextReader reader)
        {
            Open(reader);
        }

        //--------------------------------------------------------------
        #endregion
        #region [Class Methods] public
        //--------------------------------------------------------------

        public void Open(string fileName)
        {
            // The reader is opened here, so this provider closes it when the data runs out.
            m_reader = File.OpenText(fileName);
            m_bOwnsReader = true;
            Initialize();
        }

        /// <summary>
        /// The caller keeps ownership of this reader; MoveNext will not close it.
        /// </summary>
        public void Open(TextReader reader)
        {
            m_reader = reader;
            m_bOwnsReader = false;
            Initialize();
        }

        /// <summary>
        /// Closes the reader even when the caller supplied it, and drops the cached columns so a
        /// new Open starts fresh.
        /// </summary>
        public void Close()
        {
            if (m_reader != null)
            {
                m_reader.Close();
                m_reader = null;
            }
            properties = null;
        }

        public string Separators 
        {
            get { return new string(separators); }
            set { separators = value.ToCharArray(); }
        }

        public string DateFormat 
        {
            get { return dateFormat; }
            set { dateFormat = value; }
        }

        public CultureInfo Culture 
        {
            get { return culture; }
            set { 
                culture = value; 
                // Only the first character of the culture's decimal separator is kept; GetValueStr
                // never treats that character as a field separator. Setting null throws
                // NullReferenceException here.
                decimalSeparator = culture.NumberFormat.NumberDecimalSeparator[0]; 
            }
        }

        //--------------------------------------------------------------
        #endregion
        #region [Interface] IDataProvider
        //--------------------------------------------------------------

        object IDataProvider.Current {
            get {
                int position = 0;
                int length = current.Length;
                // A line with more fields than m_nFieldCount has its extra fields ignored.
                for (int i = 0; i < m_nFieldCount; i++)
                {
                    FieldFlags flags = GetValueStr(current, length, ref position, false);
                    values[i] = fieldValue;
                    // Index2 means the end of the line was reached, so the remaining columns get
                    // null. For an empty line, values[0] is "" and every other slot is null.
                    if ((flags & FieldFlags.Index2) != 0)
                    {
                        // fields missing at the end of the line are empty
                        for (i++; i < m_nFieldCount; i++)
                            values[i] = null;
                    }
                }
                // The provider itself is the record; ColumnDescriptor.GetValue reads values back
                // from it.
                return this; 
            }
        }

        PropertyDescriptorCollection IDataProvider.GetItemProperties() {
 
            if (properties != null) 
                return properties;

            bool hasLegend = false;
            // DateFormat falls back to the culture's short date pattern; GuessType and GetValue
            // both use it.
            if (dateFormat == null)
                dateFormat = culture.DateTimeFormat.ShortDatePattern;

            // If the source is empty, line stays null, an empty collection is cached, and the
            // first MoveNext returns false.
            line = m_reader.ReadLine();
            if (line == null)
                return properties = new PropertyDescriptorCollection(new PropertyDescriptor[0]);

            // a line starting with a separator has an unnamed first column holding the legends
            char first = (line.Length != 0) ? line[0] : '\0';
            char[] seps = separators;
            for (int i = 0; i < seps.Length; ++i)
            {
                if (first == seps[i])
                {
                    m_bColumnHeaders = hasLegend = true;
                    break;
                }
            }

            ArrayList cachedProps = new ArrayList();
            bool allStrings = true;
            int length = line.Length;
            int position = 0;
            int index = 0;
            // Skip the leading separator; column 0 is the unnamed legend column, typed string.
            if (hasLegend)
            {
                position++;
                cachedProps.Add(new ColumnDescriptor(0, "Legend", typeof(string)));
                index++;
            }

            FieldFlags flags;
            do
            {
                flags = GetValueStr(line, length, ref position, true);
                Type type = GuessType(flags);
                string name = fieldValue.Trim();
                // Empty names fall back to the column index, so "Name,,Price" gives columns
                // "Name", "1" and "Price". When the first line is data, its values still become
                // the column names.
                cachedProps.Add(new ColumnDescriptor(index, (name.Length != 0) ? name : index.ToString(culture), type));
                if (type != typeof(string))
                    allStrings = false;
                index++;
            }
            while ((flags & FieldFlags.Index2) == 0);

            m_nFieldCount = cachedProps.Count;
            values = new string[m_nFieldCount];

            // when the first line holds the column names, the types come from the next line
            if (allStrings || m_bColumnHeaders)
            {
                // The second line replaces the lookahead, so the header line is never returned as
                // a record.
                line = m_reader.ReadLine();
                length = (line != null) ? line.Length : 0;
                position = 0;
                index = 0;
                // With a legend column, the second line's first field is consumed and that column
                // stays typed string.
                if (hasLegend)
                {
                    GetValueStr(line, length, ref position, true);
                    index++;
                }
                // If there is no second line, the types guessed from the header line stay.
                for (; line != null && index < m_nFieldCount; index++)
                {
                    flags = GetValueStr(line, length, ref position, true);
                    Type type = GuessType(flags);
                    ColumnDescriptor header = (ColumnDescriptor) cachedProps[index];
                    cachedProps[index] = new ColumnDescriptor(index, header.Name, type);
                }
                m_bColumnHeaders = true;
            }

            // convert values
            PropertyDescriptor[] arr = (PropertyDescriptor[]) cachedProps.ToArray (typeof (PropertyDescriptor));
            properties = new PropertyDescriptorCollection (arr);
            return properties;
        }

        /// <summary>
        /// Forward-only: position and count are unknown, and setting Position does nothing.
        /// </summary>
        int IDataProvider.Position {
            get { return -1; }
            set { }
        }

        int IDataProvider.Count {
            get { return  -1; }
        }

        /// <summary>
        /// Column detection runs lazily here, which also reads the first line or two into line.
        /// </summary>
        bool IDataProvider.MoveNext() {
            if (properties == null)
                ((IDataProvider)this).GetItemProperties();
            // The lookahead becomes the record, and the next line is read ahead so end of data
            // shows up as a null line.
            current = line;
            if (current == null)
            {
                if (m_bOwnsReader)
                {
                    m_reader.Close();
                    m_reader = null;
                }
                return false;
            }
            line = m_reader.ReadLine();
            return true;
        }

        DataProviderFlags IDataProvider.Flags {
            get {
                DataProviderFlags flags = DataProviderFlags.None;
                if (m_bColumnHeaders) flags |= DataProviderFlags.ColumnNames;
                return flags;
            }
        }

        /// <summary>
        /// The text is read once and never changes, so handlers are neither stored nor raised.
        /// </summary>
        event DataChangedEventHandler IDataProvider.DataChanged {
            add {}
            remove {}
        }

        //--------------------------------------------------------------
        #endregion
        #region [Class Methods] private
        //--------------------------------------------------------------

        private void Initialize()
        {
            // Separators and culture keep values set before Open; the header flag and cached
            // columns are reset for the new source.
            if (separators == null)
                separators = new char[] { ',', '\t' };
            valueString = new StringBuilder();
            m_bColumnHeaders = false;
            if (culture == null)
            {
                decimalSeparator = '.';
                culture = new CultureInfo("en-US");
            }
            properties = null;
        }

        /// <summary>
        /// Reads one field from source starting at position, leaves position after the separator
        /// that ended it, and stores the text in fieldValue. Returns Index2 when the end of source
        /// was reached, and, when guessType is set, Key if every character could belong to a number
        /// or Value otherwise.
        /// </summary>
        FieldFlags GetValueStr(string source, int length, ref int position, bool guessType) {
            int count = 0;
            bool inQuotes = false;
            bool guessedNumber = true;
            bool escaped = false;
            bool endOfField = false;
            FieldFlags flags = 0;
            valueString.Length = 0;

            while (!endOfField && position < length) 
            {          
                char chr = source [position];
                // Outside quotes a backslash toggles escaping and appends a placeholder backslash
                // that the next character may replace. Two backslashes toggle escaping back off,
                // leaving one backslash. The continue skips the reset at the bottom, so escaping
                // carries over to the next character.
                if (chr == '\\')
                {
                    if (inQuotes)
                        valueString.Append ("\\");
                    else
                    {
                        // Escape sequence found
                        escaped = !escaped;
                        if (escaped)
                        {
                            valueString.Append ('\\');
                            count++;
                            guessedNumber = false;
                        }
                    }
                    ++position;
                    continue;
                }

                if (chr == 'n')
                {
                    if (escaped)
                    {
                        // An escaped n becomes "\r\n": the placeholder turns into '\r' and '\n' is
                        // appended.
                        valueString [count - 1] = '\r';
                        valueString.Append ('\n');
                    }
                    else
                        valueString.Append ('n');
                    count++;
                    guessedNumber = false;
                }
                else if (chr == 't')
                {
                    if (escaped)
                        valueString [count - 1] = '\t';
                    else
                    {
                        valueString.Append ('t');
                        count++;
                    }
                    guessedNumber = false;
                }
                else if (chr == '"')
                {
                    // An escaped quote outside quotes becomes a literal quote; any other quote
                    // only toggles quoting and is dropped.
                    if (escaped && !inQuotes)
                        valueString [count - 1] = '"';
                    else
                        inQuotes = !inQuotes;
                    guessedNumber = false;
                }
                else if (chr == '\0')
                {
                    endOfField = true;
                }
                else if (chr != '\n' || count != 0)
                {
                    bool append = true;
                    // Digits, the decimal separator and a minus sign as the first character keep
                    // the number guess, so "-3.5" stays numeric and "3-5" does not.
                    if ((chr < '0' || chr > '9') && chr != decimalSeparator && (chr != '-' || count != 0))
                    {
                        char[] seps = separators;
                        for (int i = 0; i < seps.Length; ++i) 
                        {
                            if (chr == seps [i]) 
                            {
                                // A separator inside quotes is kept as text; outside quotes it
                                // ends the field without being appended.
                                append = inQuotes;
                                endOfField = !inQuotes;
                                break;
                            }
                        }
                        if (!endOfField)
                            guessedNumber = false;
                    }
                    if (append)
                    {
                        valueString.Append (chr);
                        count++;
                    }
                }
                // Any character other than a backslash ends an escape, so "\x" stays as a
                // backslash followed by x.
                escaped = false;
                ++position;
            }

            fieldValue = valueString.ToString();
            if (guessType)
                flags |= guessedNumber ? FieldFlags.Key : FieldFlags.Value;
            // A separator as the last character also moves position to length, so no empty field
            // follows it.
            if (position == length)
                flags |= FieldFlags.Index2;
            return flags;
        }

        // Guess the type of the value, based on the contents
        Type GuessType (FieldFlags flags)
        {
            // Key from GetValueStr means only number characters were seen.
            if ((flags & FieldFlags.Key) != 0)
                return typeof (double);
            if (fieldValue == null) 
                return typeof (string);
            DateTime dt;
            // A field is typed DateTime only when InternalHelpers.ParseDate accepts it with
            // dateFormat and the culture.
            if (InternalHelpers.ParseDate(fieldValue, dateFormat, culture, out dt))
                return typeof (DateTime);
            return typeof (string);
        }

        //--------------------------------------------------------------
        #endregion

        // Descriptor for the text columns
        private class ColumnDescriptor : TypedDescriptor {
            /// <summary>
            /// Slot of this column in the provider's values array.
            /// </summary>
            private int fIndex;

            public ColumnDescriptor (int index, string name, Type type)
                : base (name, type) {
                this.fIndex = index;
            }

            public override object GetValue (object component) {
                TextProvider info = (TextProvider) component;
                string value = info.values [fIndex];
                // Empty and missing fields read as null whatever the column type.
                if (value == null || value.Length == 0)
                    return null;

                object val = null;
                try {
                    // Text that fails to parse for the column's type is caught as FormatException,
                    // so the value reads as null.
                    switch (Type.GetTypeCode(ReportedType))
                    {
                        case TypeCode.Double:
                            val = Double.Parse (value, info.culture);
                            break;
                        case TypeCode.DateTime:
                            val = DateTime.ParseExact (value, info.dateFormat, info.culture);
                            break;
                        case TypeCode.Int32:
                            val = Int32.Parse (value, info.culture);
                            break;
                        case TypeCode.Decimal:
                        case TypeCode.String:
                        default:
                            val = value;
                            break;
                    }
                }
                catch (FormatException) { }
                return val;
            }	
        }
    }

    #endregion
}
