/*
 * Supplies designer descriptions for properties by looking up a key in a static dictionary that is
 * filled, on first use, from the XML documentation file named after the declaring assembly. The
 * keyed constructor calls GetDescription, which creates and loads the shared dictionary only while
 * Dictionary is null. Keys are the last two dotted segments of each property member name.
 */
namespace DravoTec.WinForms.Internal
{
    using System;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Xml;
    using System.Runtime.CompilerServices;
    using DravoTec.WinForms;

    [ComVisible(false)]
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class EldevexDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// Shared by every instance of the attribute; null means the file has not been loaded yet.
        /// </summary>
        static StringDictionary dict;

        public EldevexDescriptionAttribute()
        {
        }

        public EldevexDescriptionAttribute(string descriptionKey)
        {
            // The description is resolved once, when the attribute is constructed.
            base.DescriptionValue = this.GetDescription(descriptionKey);
        }

        void LoadDescriptions()
        {
            string xmlDocumentationFilename = ProductInfo.ResolvePath(Assembly.GetAssembly(this.GetType()).GetName().Name + ".xml", false);
            if (File.Exists(xmlDocumentationFilename) == false)
            {
                return;
            }


            XmlDocument oDoc = new XmlDocument();
            // With no resolver, the parser does not fetch external resources that the file
            // references.
            oDoc.XmlResolver = null;
            oDoc.Load(xmlDocumentationFilename);

            foreach (XmlNode node in oDoc.DocumentElement.ChildNodes) {

                if (node.Name != "members")
                    continue;

                foreach (XmlNode child in node.ChildNodes) {
                    XmlAttribute cname;
                    cname = child.Attributes["name"];
                    if (cname == null)
                        continue;
                    string memberName = cname.Value;
                    if (memberName == null)
                        continue;
                    if (memberName.StartsWith("P:") == false)
                        continue;

                    // Keeps the last two segments, so "P:A.Chart.Title" becomes "Chart.Title".
                    int p = memberName.LastIndexOf('.');
                    p = memberName.LastIndexOf('.', p - 1);
                    memberName = memberName.Substring(p + 1);

                    if (memberName.StartsWith("ChartCore."))
                        memberName = memberName.Replace("ChartCore.", "Chart.");

                    // When a key is duplicated, the first text is kept and the failed add is
                    // ignored.
                    try {
                        dict.Add(memberName, child.ChildNodes[0].InnerText);
                    } catch (ArgumentException) {
                    }
                }
                // Only the first members element is read.
                break;
            }
        }


        string GetDescription(string key)
        {
            if (Dictionary == null)
            {
                // The dictionary is created before loading, so a missing file or bad XML leaves it
                // empty, and loading is not tried again.
                dict = new System.Collections.Specialized.StringDictionary();
                try
                {
                    LoadDescriptions();
                }
                catch (XmlException)
                {
                }
            }

            // StringDictionary returns null for an absent key, so an unknown key becomes its own
            // description.
            string description = Dictionary[key];
            if (description != null)
                return description;

            return key;
        }


        public static StringDictionary Dictionary
        {
            get
            {
                return dict;
            }
            // Assigning null makes the next keyed attribute reload the file.
            set
            {
                dict = value;
            }
        }
    }
}
