/*
 * Stores a chart's personalization settings and saves or loads the chart's state as a binary
 * template in the user's isolated storage. All options are bits in one flags field. The boolean
 * properties, the compact serializer and Load all read or write that field. SetAsDefault keeps a
 * snapshot of the chart in memory, and RestoreDefault imports it once and then discards it. A
 * chart must be supplied, through the internal constructor or SetChart, before the save, load,
 * snapshot or restore methods are called.
 */
namespace DravoTec.WinForms
{
    using DravoTec.WinForms.Internal;
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.IO.IsolatedStorage;

    /// <summary>
    /// Handles persistence of chart state between application sessions.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PersonalizeAttributes : IPersistable, IDisposable
    {
        const char kLocalChar = 'S';
        const char kRoamingChar = 'L';

        /// <summary>
        /// Chart whose state is saved, loaded, snapshotted and restored; it is also the source of
        /// the fallback file name when Name is empty.
        /// </summary>
        Chart __chart;		
        string __name;
        PersonalizeFlags __flags;

        /// <summary>
        /// In-memory template written by SetAsDefault; a non-null value is what makes CanRestore
        /// true.
        /// </summary>
        Stream __defaultTemplateStream;
        string __defaultTemplatePath;

        public PersonalizeAttributes()
            : base()
        {
            __flags = PersonalizeFlags.Default;
        }

        internal PersonalizeAttributes(Chart chart)
            : this()
        {
            __chart = chart;
        }

        void IPersistable.Serialize(bool saving, IPersistBase persist)
        {
            persist.Serialize("Name", ref __name);

            // Compact mode writes the four options as separate named booleans, each with its own
            // default. Full mode writes the whole flags value and the template path.
            if (persist.Flags.HasFlag(PersistFlags.Compact))
            {
                serializeBit(persist, "AutoLoad", PersonalizeFlags.AutoLoad, false);
                serializeBit(persist, "AutoSave", PersonalizeFlags.AutoSave, false);
                serializeBit(persist, "EnableRestore", PersonalizeFlags.EnableRestore, true);
                serializeBit(persist, "Enabled", PersonalizeFlags.Enabled, true);
            }
            else
            {              
                // The persister returns the stored or loaded value, which is cast back to the
                // flags type.
                __flags = (PersonalizeFlags)persist.Serialize(null, __flags, PersonalizeFlags.None);
                persist.Serialize(null, ref __defaultTemplatePath);
            }
        }

        /// <summary>
        /// On save the current bit is written and setFlags then writes the same value back, so
        /// nothing changes. On load, the value read, or the default when the entry is absent,
        /// replaces the bit.
        /// </summary>
        private void serializeBit(IPersistBase persist, string name, PersonalizeFlags mask, bool def)
        {
            bool set = ((__flags & mask) != 0);
            persist.Serialize(name, ref set, def);
            setFlags(mask, set);
        }

        internal PersonalizeFlags Flags
        {
            get
            {
                return __flags;
            }
            set
            {
                __flags = value;
            }
        }

        void setFlags(PersonalizeFlags mask, bool set)
        {
            if (set)
                __flags |= mask;            
            else
                __flags = __flags & ~mask;            
        }

        /// <summary>
        /// Builds the isolated-storage file name, for example "/Charts/Main" gives "Charts/Main",
        /// then "Charts.Main", then "Charts.Main.chf". When Name is null or empty, the chart's
        /// UniqueID is used, so a chart must be set.
        /// </summary>
        string getFileName()
        {
            string name = __name;

            if (string.IsNullOrEmpty(name))
                name = __chart.UniqueID;
            else if (name[0] == '/') // backwards compability
                name = name.Substring(1);

            name = name.Replace("/", ".");
            return name+".chf";
        }

        internal void SetChart(Chart chart)
        {
            this.__chart = chart;
        }

        public override string ToString()
        {
            return "Personalization Attributes";
        }

        /// <summary>
        /// Gets or sets the name under which the settings are stored.
        /// </summary>
        [DefaultValue(null)]
        [EldevexDescription("PersonalizeAttributes.Name")]
        [NotifyParentProperty(true)]
        public string Name
        {
            get
            {
                return __name;
            }
            set
            {
                __name = value;
            }
        }

        /// <summary>
        /// Gets or sets a value whether to automatically load the control's state when a chart is created.
        /// </summary>
        [DefaultValue(false)]
        [EldevexDescription("PersonalizeAttributes.AutoLoad")]
        [NotifyParentProperty(true)]
        public bool AutoLoad
        {
            get
            {
                return ((__flags & PersonalizeFlags.AutoLoad) != 0);
            }
            set
            {
                setFlags(PersonalizeFlags.AutoLoad, value);
            }
        }

        /// <summary>
        /// Gets or sets a value whether to automatically save the control's state when the container closes.
        /// </summary>
        [DefaultValue(false)]
        [EldevexDescription("PersonalizeAttributes.AutoSave")]
        [NotifyParentProperty(true)]
        public bool AutoSave
        {
            get
            {
                return ((__flags & PersonalizeFlags.AutoSave) != 0);
            }
            set
            {
                setFlags(PersonalizeFlags.AutoSave, value);
            }
        }

        /// <summary>
        /// Allows loading the default templates.
        /// </summary>
        [DefaultValue(true)]
        [EldevexDescription("PersonalizeAttributes.EnableRestore")]
        [NotifyParentProperty(true)]
        public bool EnableRestore
        {
            get
            {
                return ((__flags & PersonalizeFlags.EnableRestore) != 0);
            }
            set
            {
                setFlags(PersonalizeFlags.EnableRestore, value);
            }
        }

        [Browsable(false)]
        public bool CanRestore
        {
            get
            {
                return __defaultTemplateStream != null;
            }
        }
        
        /// <summary>
        /// Gets or sets value that determines whether personalization is enabled.
        /// </summary>
        [DefaultValue(true)]
        [EldevexDescription("PersonalizeAttributes.Enabled")]
        [NotifyParentProperty(true)]
        public bool Enabled
        {
            get
            {
                return ((__flags & PersonalizeFlags.Enabled) != 0);
            }
            set
            {
                setFlags(PersonalizeFlags.Enabled, value);
            }
        }

        /// <summary>
        /// The snapshot can be restored only once: after the import the stream is closed and
        /// dropped, so CanRestore turns false until SetAsDefault is called again.
        /// </summary>
        public void RestoreDefault()
        {            
            if (!CanRestore)
                return;

            __defaultTemplateStream.Position = 0;
            __chart.Import(FileFormat.BinaryTemplate, __defaultTemplateStream);
            
            __chart.ClearTransientFlags();
            __defaultTemplateStream.Close();
            __defaultTemplateStream = null;
            __defaultTemplatePath = null;

        }

        public void SetAsDefault()
        {
            // An existing snapshot stream is rewound and written over from the start instead of
            // being replaced.
            if (__defaultTemplateStream != null)
                __defaultTemplateStream.Position = 0;
            else
                __defaultTemplateStream = new MemoryStream();

            __chart.Export(FileFormat.BinaryTemplate, __defaultTemplateStream);
            __chart.ClearTransientFlags();  
            
            __chart.ApplyRepaintFlags(RepaintFlags.ClearCaches);
        }

        /// <summary>
        /// Returns false when the user store cannot be opened, or when creating or exporting the
        /// file throws an IsolatedStorageException.
        /// </summary>
        public bool Save()
        {
            string fileName;
            IsolatedStorageFile f;
            bool result = true;
            
            try
            {
                f = IsolatedStorageFile.GetUserStoreForDomain();
            }
            catch (IsolatedStorageException)
            {
                return false;
            }

            fileName = getFileName();

            // The old file is deleted first because FileMode.CreateNew below fails if the file
            // exists. A failed delete, such as when there is no file yet, is ignored.
            try
            {
                f.DeleteFile(fileName);
            }
            catch (IsolatedStorageException)
            {
            }


            try
            {
                IsolatedStorageFileStream stream = new IsolatedStorageFileStream(fileName, FileMode.CreateNew, f);
                __chart.Export(FileFormat.BinaryTemplate, stream);
                stream.Close();
            }
            catch (IsolatedStorageException)
            {
                result = false;
            }
           
            f.Close();
            return result;
        }

        /// <summary>
        /// Returns false when the store cannot be opened or when the file is missing or unreadable,
        /// and leaves the chart as it was before the import.
        /// </summary>
        public bool Load()
        {
            IsolatedStorageFile f;
            bool result = true;            

            try
            {
                f = IsolatedStorageFile.GetUserStoreForDomain();
            }
            catch (IsolatedStorageException)
            {
                return false;
            }

            try
            {
                IsolatedStorageFileStream stream = new IsolatedStorageFileStream(getFileName(), FileMode.Open, f);
                
                // The flags in place before the import are put back afterwards, so imported data
                // does not replace this object's personalization options.
                PersonalizeFlags flags = __flags;
                __chart.Import(FileFormat.BinaryTemplate, stream);
                __flags = flags;
                
                stream.Close();
            }
            catch (IsolatedStorageException)
            {
                result = false;
            }
            catch (FileNotFoundException)
            {
                result = false;
            }
            f.Close();
            return result;
        }

        /// <summary>
        /// Closes the snapshot stream if one exists; the field itself is not cleared.
        /// </summary>
        public void Dispose()
        {
            if (__defaultTemplateStream != null)
                __defaultTemplateStream.Close();
        }
    }
}
