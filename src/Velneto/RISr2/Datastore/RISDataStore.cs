using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using r2Common.Fields;
using RISServer;
using Velneto.RISr2.Configuration;
using Velneto.RISr2.Datastore.WebReference;
using Velneto.RISr2.r2Common.Utils;

namespace Velneto.RISr2.Datastore
{
    /// <summary>
    /// The client's lookup datasets: a cache of the typed lookups, read from and saved to the RIS
    /// application server's store in the data folder that the settings name.
    /// </summary>
    public class RISDataStore
    {
        public delegate void LookupTableChangedHandler(List<string> aLookups);

        /// <summary>Raised after an update with the upper-cased names of the changed lookups.</summary>
        public event LookupTableChangedHandler LookupTableChanged;

        private static readonly RISDataStore mInstance = new RISDataStore();
        private readonly Dictionary<string, DataSet> mLookups = new Dictionary<string, DataSet>();
        private LookupStore mStore;

        public static RISDataStore getInstance()
        {
            return mInstance;
        }

        /// <summary>The store of the current settings' data folder; another folder starts an empty cache.</summary>
        private LookupStore Store
        {
            get
            {
                string folder = ((SystemConfiguration)GUIConfiguration.getInstance()).DataFolder;
                if (mStore == null || mStore.Folder != folder)
                {
                    mStore = new LookupStore(folder);
                    mLookups.Clear();
                }
                return mStore;
            }
        }

        /// <summary>The cached lookup whose typed DataSet class name, upper-cased, is the upper-cased aName.</summary>
        public DataSet getLookupTable(string aName)
        {
            lock (mLookups)
            {
                LookupStore store = Store;
                string name = aName.ToUpper();
                DataSet lookup;
                if (!mLookups.TryGetValue(name, out lookup))
                {
                    Type type = typeof(RISDataStore).Assembly.GetTypes().First(t => t.IsSubclassOf(typeof(DataSet))
                        && t.Namespace == typeof(WebReference.AutoText).Namespace && t.Name.ToUpper() == name);
                    lookup = (DataSet)Activator.CreateInstance(type);
                    store.Load(lookup);
                    mLookups[name] = lookup;
                }
                return lookup;
            }
        }

        /// <summary>
        /// Fills aTarget with the rows of its lookup's table named like aTable whose column named like
        /// aColumn equals aKey, and with the rows those relate to in the lookup's other tables.
        /// </summary>
        public void getLookupTable(DataSet aTarget, DataTable aTable, DataColumn aColumn, decimal aKey)
        {
            DataTable source = getLookupTable(aTarget.DataSetName).Tables[aTable.TableName];
            List<DataRow> rows = new List<DataRow>();
            foreach (DataRow row in source.Rows)
            {
                if (row.RowState == DataRowState.Deleted || !aKey.Equals(row[aColumn.ColumnName]))
                    continue;
                rows.Add(row);
                foreach (DataRelation relation in source.ParentRelations)
                    rows.AddRange(row.GetParentRows(relation));
                foreach (DataRelation relation in source.ChildRelations)
                    rows.AddRange(row.GetChildRows(relation));
            }
            aTarget.Clear();
            aTarget.Merge(rows.ToArray());
        }

        /// <summary>Fills aDataSet with the whole lookup named by its DataSetName.</summary>
        public void loadLookupTable(DataSet aDataSet)
        {
            aDataSet.Clear();
            aDataSet.Merge(getLookupTable(aDataSet.DataSetName));
        }

        /// <summary>Saves the added, changed and deleted rows to the store, then raises LookupTableChanged.</summary>
        public void updateLookupTable(DataSet aDataSet)
        {
            string name = aDataSet.DataSetName.ToUpper();
            lock (mLookups)
            {
                Store.Save(aDataSet);
                aDataSet.AcceptChanges();
                // Another instance than the cached one leaves the cache stale: it is read again on next use.
                DataSet cached;
                if (mLookups.TryGetValue(name, out cached) && cached != aDataSet)
                    mLookups.Remove(name);
            }
            if (LookupTableChanged != null)
                LookupTableChanged(new List<string> { name });
        }

        /// <summary>
        /// Per key, the auto text's stored content: Doc (document bytes) and Map (document map XML). An
        /// auto text with no stored document gets one made from its TEXT.
        /// </summary>
        public AutoTextContent[] getAutoTextByAutoTextKeys(decimal[] aKeys)
        {
            lock (mLookups)
            {
                AutoTextContent[] content = Store.GetAutoTexts(aKeys);
                AutoText lookup = (AutoText)getLookupTable("AUTOTEXT");
                for (int i = 0; i < aKeys.Length; i++)
                    if (content[i].Doc == null)
                        content[i] = ContentOf(Convert.ToString(lookup.AUTO_TEXT.FindByAUTO_TEXT_KEY(aKeys[i])["TEXT"]));
                return content;
            }
        }

        /// <summary>Stores a document of aText (with no fields) as the auto text's content, in place of any it had.</summary>
        public void updateAutoText(decimal aKey, string aText)
        {
            lock (mLookups)
                Store.SaveAutoText(aKey, ContentOf(aText));
        }

        private static AutoTextContent ContentOf(string aText)
        {
            string file = Path.GetTempFileName();
            WordHost.Document doc = new WordHost.Document();
            doc.Replace(WordHost.Story.Main, 0, 0, aText);
            doc.SaveAs(file);
            AutoTextContent content = new AutoTextContent { Doc = File.ReadAllBytes(file), Map = new DocumentMap().Serialize() };
            File.Delete(file);
            return content;
        }
    }
}
