// Stand-in for the RIS application server (not available here): a small working store that keeps each
// lookup DataSet as a DataSet XML file <folder>/<DataSetName>.xml and serves the auto texts' content
// from <folder>/AutoTexts/AT<key>.doc (document bytes) and AT<key>.xml (document map), where it also stores them.
using System.Data;
using System.IO;
using System.Linq;

namespace RISServer
{
    /// <summary>The stored content of one auto text: the document bytes (null when it has none) and its document map XML.</summary>
    public class AutoTextContent
    {
        public byte[] Doc;
        public string Map;
    }

    public class LookupStore
    {
        private readonly object mLock = new object();

        public LookupStore(string aFolder)
        {
            Folder = aFolder;
        }

        public string Folder { get; }

        private string FileOf(DataSet aDataSet)
        {
            return Path.Combine(Folder, aDataSet.DataSetName + ".xml");
        }

        /// <summary>Fills the dataset (of the lookup's schema) with the whole stored lookup.</summary>
        public void Load(DataSet aDataSet)
        {
            lock (mLock)
            {
                if (File.Exists(FileOf(aDataSet)))
                    aDataSet.ReadXml(FileOf(aDataSet), XmlReadMode.IgnoreSchema);
                aDataSet.AcceptChanges();
            }
        }

        /// <summary>Applies the dataset's added, changed and deleted rows to the stored lookup.</summary>
        public void Save(DataSet aDataSet)
        {
            DataSet changes = aDataSet.GetChanges();
            if (changes == null)
                return;
            lock (mLock)
            {
                DataSet stored = aDataSet.Clone();
                Load(stored);
                stored.Merge(changes);
                stored.AcceptChanges();
                stored.WriteXml(FileOf(aDataSet));
            }
        }

        private string FileOf(decimal aAutoTextKey)
        {
            return Path.Combine(Folder, "AutoTexts", "AT" + aAutoTextKey);
        }

        /// <summary>The stored content of each auto text key, in the order of the keys.</summary>
        public AutoTextContent[] GetAutoTexts(decimal[] aKeys)
        {
            return aKeys.Select(key =>
            {
                string file = FileOf(key);
                return new AutoTextContent
                {
                    Doc = File.Exists(file + ".doc") ? File.ReadAllBytes(file + ".doc") : null,
                    Map = File.Exists(file + ".xml") ? File.ReadAllText(file + ".xml") : null
                };
            }).ToArray();
        }

        /// <summary>Stores the content of an auto text key, in place of any it had.</summary>
        public void SaveAutoText(decimal aKey, AutoTextContent aContent)
        {
            File.WriteAllBytes(FileOf(aKey) + ".doc", aContent.Doc);
            File.WriteAllText(FileOf(aKey) + ".xml", aContent.Map);
        }
    }
}
