using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Velneto.RISr2.Configuration;
using Velneto.RISr2.r2Common.Utils;

namespace Velneto.RISr2.DataWindow
{
    /// <summary>
    /// Reads the data window container definitions (.dwc files in the data folder). A .dwc is a
    /// DataWindowContainer element holding DataWindow elements (Name) with their Control elements
    /// (XPathExpression, optional Label, Binding "TABLE.COLUMN" of the exam's datasets, Type "Drawing",
    /// DoNotSave "true").
    /// </summary>
    public static class DSOHelper
    {
        private static readonly Dictionary<string, XmlDocument> mDefinitions = new Dictionary<string, XmlDocument>();

        /// <summary>The names of the data windows in the .dwc file.</summary>
        public static string[] GetDwNamesFromDwcXml(string aDwcFileName)
        {
            return Select(aDwcFileName, "/DataWindowContainer/DataWindow").Select(dw => dw.GetAttribute("Name")).ToArray();
        }

        /// <summary>The "DataWindow.XPathExpression" names of the controls in the .dwc file.</summary>
        public static List<string> GetNodeNamesFromDwcXml(string aDwcFileName)
        {
            return Select(aDwcFileName, "/DataWindowContainer/DataWindow/Control")
                .Select(c => ((XmlElement)c.ParentNode).GetAttribute("Name") + "." + c.GetAttribute("XPathExpression")).ToList();
        }

        private static IEnumerable<XmlElement> Select(string aDwcFileName, string aXPath)
        {
            XmlDocument definition = GetDwcXml(aDwcFileName) ?? throw new FileNotFoundException("Data window file missing", aDwcFileName);
            return definition.SelectNodes(aXPath).Cast<XmlElement>();
        }

        /// <summary>The .dwc file's definition, read once per path; null when the file is missing.</summary>
        internal static XmlDocument GetDwcXml(string aDwcFileName)
        {
            string path = Path.Combine(((SystemConfiguration)GUIConfiguration.getInstance()).DataFolder, aDwcFileName);
            lock (mDefinitions)
            {
                XmlDocument definition;
                if (!mDefinitions.TryGetValue(path, out definition) && File.Exists(path))
                {
                    definition = new XmlDocument();
                    definition.Load(path);
                    mDefinitions[path] = definition;
                }
                return definition;
            }
        }
    }
}
