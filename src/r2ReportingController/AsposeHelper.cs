/*
 * Wraps an Aspose.Words document as a printing system for reports. It opens a template, fills its
 * bookmarked fields from a data-window container and data set, strips bracket delimiters, and then
 * saves, prints or finalizes the result. Fields are found through bookmarks named "START" plus the
 * field id, and each write lifts the read-only protection, replaces the bookmark content and
 * protects again with the same password. OpenExistingDocument has to run before the field methods,
 * because it sets the document, the map and the cached bookmark collection they read.
 * PopulateDocument fills status, data and carbon-copy fields in that order, and SetCCFields and
 * UndoCCFields share a dictionary of saved text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;

using Aspose.Words;
using Document = Aspose.Words.Document;
using r2AsposeProxy;

using r2Common;
using r2Common.Fields;
using Velneto.RISr2.Lib.LogWriter;

using DrawingControlFinal;
using System.Linq;
using Velneto.RISr2.DataWindow.DataWindowBase.DWHelpers;
using Velneto.RISr2.Datastore.WebReference;
using Velneto.RISr2.DataWindow.DataWindowBase;

namespace r2ReportingController
{
    /// <summary>
    /// Document-backed printing system; one instance holds one open document, its field map and the
    /// file paths that Dispose removes.
    /// </summary>
    public class AsposeHelper : Velneto.RISr2.r2Common.Peripherals.Printing.IPrintingSystem
    {
        #region private
        /// <summary>
        /// Protect and Unprotect both pass this value, so they must match for Unprotect to lift the
        /// protection that Protect set.
        /// </summary>
        private string pass = "<document-protection-password>";
        private static log4net.ILog Logger = Velneto.RISr2.Lib.LogWriter.LogManager.GetCachedLogger("ReportingController.NoWord");
        private Document mDocument = null;
        private DocumentMap mDocumentMap = null;
        private string mFileName = string.Empty;
        private string mPDFFileName = string.Empty;
        /// <summary>
        /// Captured from the document range in OpenExistingDocument; the field methods look
        /// bookmarks up by name here and treat a null result as a missing field.
        /// </summary>
        private BookmarkCollection mBookmarksCollaction = null;
        /// <summary>
        /// Places images at bookmarks and inserts other documents at bookmarks on behalf of the
        /// field methods.
        /// </summary>
        private AsposeProxy asposeProxy = new AsposeProxy();
        /// <summary>
        /// used to store the <Field, Content> information of the fields started with Carbon copy
        /// </summary>
        private Dictionary<Field, string> mOldCCcontent = null;
        #endregion private

        public DocumentMap DocumentMap
        {
            get { return mDocumentMap; }
            set { mDocumentMap = value; }
        }

        public Document Document
        {
            get { return mDocument; }
        }

        public string FileName
        {
            get { return mFileName; }
        }

        public void OpenExistingDocument(string pathDoc)
        {
            if (Logger.IsDebugEnabled) Logger.Debug("Open function started.");
            // Loads the file and forces a white page colour, which both save methods also set
            // again before writing.
            mDocument = new Document(pathDoc);
            mDocument.PageColor = Color.White;
            mFileName = pathDoc;
            // A map assigned earlier through the DocumentMap property is kept; a fresh one is
            // created only when none exists.
            if (mDocumentMap == null)
                mDocumentMap = new DocumentMap();
            
            // Must follow the load, since the collection belongs to the document that was just
            // opened.
            mBookmarksCollaction = mDocument.Range.Bookmarks;
            if (Logger.IsDebugEnabled) Logger.Debug("Open function ended.");
        }

        public void SaveAsPDF(string path)
        {
            if (Logger.IsDebugEnabled) Logger.Debug("SaveAsPDF function started.");
            // Remembered so Dispose can delete the last PDF written.
            mPDFFileName = path;
            mDocument.PageColor = Color.White;
            mDocument.Save(path, SaveFormat.Pdf);
            if (Logger.IsDebugEnabled) Logger.Debug("SaveAsPDF function ended.");
        }

        public void SaveAsDoc(string path)
        {
            if (Logger.IsDebugEnabled) Logger.Debug("SaveAsDoc function started.");
            mDocument.PageColor = Color.White;
            mDocument.Save(path, SaveFormat.Doc);
            if (Logger.IsDebugEnabled) Logger.Debug("SaveAsDoc function ended.");
        }

        public void Protect()
        {
            // Read-only protection with the shared password; every field write calls this right
            // after its edit.
            mDocument.Protect(ProtectionType.ReadOnly, pass);

        }

        public void Unprotect()
        {
            mDocument.Unprotect(pass);
        }

        public void SetFieldValue(Field aField, string aValue, DocumentMap.FieldContentType aFieldContentType)
        {
            try
            {
                if (Logger.IsDebugEnabled) Logger.Debug(string.Format("SetFieldValue is started.", aValue));
                // Each line-break form is rewritten in turn and the result trimmed, e.g. "a\rb"
                // becomes "a\r\nb" after the first Replace and "a\r\r\nb" after the third. The
                // normalised value is used for the comparison and for ReportText, while the
                // bookmark receives the raw aValue.
                string tempVal = aValue.Replace("\r", "\r\n").Replace("\v", "\r\n").Replace("\n", "\r\n").Trim();
                // Writes when the normalised value is empty, when the report text still equals the
                // display text, or when the trimmed report text differs; e.g. " " trims to "" and
                // is always written.
                if ((tempVal == "" || aField.ReportText == aField.DisplayText) || aField.ReportText.Trim() != tempVal)
                {
                    aField.ReportText = tempVal;
                    // Field ids map to bookmarks by prefix, so field 12 is edited through bookmark
                    // "START12".
                    string bookMarkName = string.Concat("START", aField.Id);
                    if (mBookmarksCollaction[bookMarkName] != null)
                    {
                        // Protection is lifted only around the edit and restored right after, so
                        // the document is protected again once the call returns normally.
                        Unprotect();
                        // Only Text content is written here; other content types still update
                        // ReportText and cycle protection without touching the bookmark.
                        if (aFieldContentType == DocumentMap.FieldContentType.Text)
                        {
                            // The bookmark text is the field's begin marker, the raw value and its
                            // end marker joined, so the markers stay around the new content.
                            mBookmarksCollaction[bookMarkName].Text = string.Concat(aField.FieldBegin, aValue, aField.FieldEnd);
                        }
                        Protect();
                    }
                    else
                    {
                        Logger.Error(string.Format("SetFieldValue could not found the requested bookmark, filed.Id = {0}", aField.Id));
                    }
                }
                else
                {
                    Logger.Error(string.Format("SetFieldValue could not found the requested bookmark, filed.Id = {0}", aField.Id));
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so callers never see a failed write.
                Logger.Error(string.Format("Exception was in SetFieldValue- {0}.", ex.ToString()));
            }
            if (Logger.IsDebugEnabled) Logger.Debug(string.Format("SetFieldValue is ended.", aValue));
        }

        public void SetFieldValue(Field aField, byte[] Image, DocumentMap.FieldContentType aFieldContentType)
        {
            try
            {
                if (Logger.IsDebugEnabled) Logger.Debug(string.Format("SetFieldValue is started.", "wwww"));
                // Stored on the field before the bookmark check, so the field keeps the image even
                // when its bookmark is missing.
                aField.ReportImage = Image;
                string bookMarkName = string.Concat("START", aField.Id);
                if (mBookmarksCollaction[bookMarkName] != null)
                {
                    Unprotect();
                    // Only Image content is placed; any other type just cycles protection.
                    if (aFieldContentType == DocumentMap.FieldContentType.Image)
                    {
                        asposeProxy.SetBookmarkImage(Image, bookMarkName, mDocument);
                    }
                    Protect();
                }
                else
                {
                    Logger.Error(string.Format("SetFieldValue could not found the requested bookmark, filed.Id = {0}", aField.Id));
                }
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Exception was occurred in SetFieldValue- {0}.", ex.ToString()));
            }
            if (Logger.IsDebugEnabled) Logger.Debug(string.Format("SetFieldValue is ended.", "wwww"));
        }

        public void InsertDocumentAtBookmark(string fieldId, string src)
        {
            string bookMarkName = string.Concat("START", fieldId);
            // The source file is loaded as a complete document before being handed to the proxy.
            Document documentTobookmark = new Document(src);
            if (Logger.IsDebugEnabled) Logger.Debug(string.Format("InsertDocumentAtBookmark is started.", "wwww"));
            // No existence check on the bookmark is made here; the proxy receives the name as
            // built.
            asposeProxy.InsertDocumentAtBookmark(bookMarkName, documentTobookmark, mDocument);
            if (Logger.IsDebugEnabled) Logger.Debug(string.Format("InsertDocumentAtBookmark is ended.", "wwww"));
        }

        /// <summary>
        /// Pairs old and new fields by index, so newIds needs at least as many entries as oldIds.
        /// </summary>
        public void RenameBookmarks(List<Field> oldIds, List<Field> newIds)
        {
            if (Logger.IsDebugEnabled) Logger.Debug(string.Format("RenameBookmarks is started.", "wwww"));
            if (oldIds != null)
            {
                for (int i = 0; i < oldIds.Count; i++)
                {
                    string bookMarkName = string.Concat("START", oldIds[i].Id);
                    if (mBookmarksCollaction[bookMarkName] != null)
                    {
                        // The rename is skipped when the target name already exists, e.g. START5
                        // becomes START9 only if START9 is not yet present.
                        if (mBookmarksCollaction[string.Concat("START", newIds[i].Id)] == null)
                        {
                            mBookmarksCollaction[bookMarkName].Name = string.Concat("START", newIds[i].Id);
                        }
                        else
                        {
                            if (Logger.IsDebugEnabled) Logger.Debug(string.Format("RenameBookmarks: the new bookmark have been already existed.", "wwww"));
                        }
                    }
                    else
                    {
                        if (Logger.IsDebugEnabled) Logger.Debug(string.Format("RenameBookmarks: the old bookmark dose not exist. BookmarkName = {0}", bookMarkName));
                    }
                }
            }
            else
            {
                if (Logger.IsDebugEnabled) Logger.Debug(string.Format("RenameBookmark OldIds is null.", "wwww"));
            }
            if (Logger.IsDebugEnabled) Logger.Debug(string.Format("RenameBookmarks is ended.", "wwww"));
        }

        public void PopulateDocument(DWContainer aDWC, DataSetContainer dsc)
        {
            if (Logger.IsDebugEnabled) Logger.Debug(string.Format("Refresh is started.", "wwww"));
            // Shows a wait cursor for the whole fill; the finally block restores it.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // Status fields go first, then data fields, then carbon-copy fields, then
                // delimiter removal over the filled content.
                PopulateInternalFields(dsc);
                PopulateDataFields(mDocumentMap.GetFieldNamesInDocument(), aDWC, dsc);
                PopulateCCField(dsc);
                
                foreach (Field fi in mDocumentMap.Fields)
                {
                    // Looks each bookmark up on the document range directly, by the same "START"
                    // plus id name.
                    Bookmark theMergeBookmark = this.Document.Range.Bookmarks["START" + fi.Id];
                    if (theMergeBookmark != null)
                    {
                        // Internal fields such as status and carbon-copy keep their delimiters;
                        // only the other field kinds are stripped.
                        if (fi as InternalField == null)
                        {
                            RemoveDelimiters(theMergeBookmark, mDocument);
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                Logger.Error("Refresh: error has occurred- " + ex.ToString());
            }
            finally
            {
                // Runs even after an error, so the document ends protected and the cursor is
                // restored.
                Protect();
                Cursor.Current = Cursors.Default;
                if (Logger.IsDebugEnabled) Logger.Debug(string.Format("Refresh is ended.", "wwww"));
            }

        }

        public void Dispose()
        {
            // Deletes the opened source file from disk, so the file opened must be a working copy
            // that may be removed.
            if (System.IO.File.Exists(mFileName))
            {
                System.IO.File.Delete(mFileName);
            }
            // Deletes the last PDF written by SaveAsPDF, if any was written.
            if (System.IO.File.Exists(mPDFFileName))
            {
                System.IO.File.Delete(mPDFFileName);
            }
            mDocumentMap = null;
            mDocument = null;
        }

        public void Print(string printer, int NumCopies)
        {
            if (Logger.IsDebugEnabled) Logger.Debug(string.Format("PrintCopy is started.", "wwww"));
            // One Print call per copy; a count of zero or less prints nothing.
            for (int i = 0; i < NumCopies; i++)
            {
                mDocument.Print(printer);
            }
            if (Logger.IsDebugEnabled) Logger.Debug(string.Format("PrintCopy is started.", "wwww"));
        }

        public void SetCCFields(string aCCText)
        {
            if (Logger.IsDebugEnabled) Logger.Debug(string.Format("SetCCFields is started.", "wwww"));
            // Replaced on each call, so content saved by an earlier call is dropped.
            mOldCCcontent = new Dictionary<Field, string>();
            List<Field> ccFields = mDocumentMap.GetFieldByName("Carbon-Copy");
            if (ccFields.Count > 0)
            {
                // Each list entry is cast to InternalField by the foreach, which throws for any
                // entry of another type.
                foreach (InternalField aField in ccFields)
                {
                    string bookMarkName = string.Concat("START", aField.Id);
                    if (mBookmarksCollaction[bookMarkName] != null)
                    {
                        // Saves the current bookmark text for UndoCCFields; Dictionary.Add throws
                        // if the same field appears twice.
                        mOldCCcontent.Add(aField, mBookmarksCollaction[bookMarkName].Text);
                    }
                    // Called even when the bookmark is missing, in which case SetFieldValue logs
                    // the absence.
                    SetFieldValue(aField, aCCText, DocumentMap.FieldContentType.Text);
                }
            }
            if (Logger.IsDebugEnabled) Logger.Debug(string.Format("SetCCFields is ended.", "wwww"));
        }

        public void UndoCCFields()
        {
            if (Logger.IsDebugEnabled) Logger.Debug(string.Format("UndoCCFields is started.", "wwww"));
            // Requires a prior SetCCFields call, since the dictionary is null until then.
            foreach (Field f in mOldCCcontent.Keys)
            {
                SetFieldValue(f, mOldCCcontent[f], DocumentMap.FieldContentType.Text);
            }
            if (Logger.IsDebugEnabled) Logger.Debug(string.Format("UndoCCFields is ended.", "wwww"));
        }

        public void FinalizeReport(string reportFormat, string path)
        {
            try
            {
                if (Logger.IsDebugEnabled) Logger.Debug(string.Format("FinalizeReport is started.", "wwww"));
                // Only the "XML.1" format is finalized; any other format is just logged and left
                // as it is.
                if (reportFormat.Equals("XML.1"))
                {
                    if (Logger.IsDebugEnabled) Logger.Debug(string.Format("FinalizeReport: The report format is RIS report, finalize it.", "wwww"));
                    // Finalization, saving as Doc and writing the user inputs back run in that
                    // order, so the saved file holds the finalized content.
                    AsposeFinalizer af = new AsposeFinalizer(null, false, false);
                    af.Finalization(mDocument, mDocumentMap);
                    SaveAsDoc(path);
                    // Replaces the held map with the one the finalizer returns.
                    mDocumentMap = af.WriteUserInputsToDocumentMap(true, mDocumentMap, mDocument);

                    // The RTF copy of the document is stored in the map only when the GUI
                    // configuration enables it.
                    if (Velneto.RISr2.r2Common.Utils.GUIConfiguration.getInstance().ReportingSaveRTFInDocumentMap)
                    {
                        mDocumentMap.RTFComplete = af.GetDocumentAsRTF(mDocument);
                    };

                    af.Dispose(); af = null;
                }
                else
                {
                    if (Logger.IsDebugEnabled) Logger.Debug(string.Format("FinalizeReport: The report format is NOT a RIS report cannot finalize it.", "wwww"));
                }

                if (Logger.IsDebugEnabled) Logger.Debug(string.Format("FinalizeReport is ended.", "wwww"));
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Exception was occurred in FinalizeReport- {0}.", ex.ToString()));
                // Logged and then rethrown, unlike the field methods, so callers see finalization
                // failures.
                throw ex;
            }
        }

        /// <summary>
        /// populate the fields, which loaded from the RIS-Database
        /// </summary>
        private void PopulateInternalFields(DataSetContainer dsc)
        {
            if (Logger.IsDebugEnabled) Logger.Debug(string.Format("PopulateInternalFields is started.", "wwww"));
            try
            {
                // Status fields are looked up by the name "Report-Status".
                List<Field> statusFields = mDocumentMap.GetFieldByName("Report-Status");
                if (statusFields.Count > 0)
                {
                    foreach (InternalField statusfield in statusFields)
                    {
                        //it is replaced with a blank to open the other fields
                        if (!statusfield.Approved)
                        {
                            // A single space trims to empty, which takes the always-write branch
                            // of SetFieldValue and replaces the status text for every field not
                            // yet approved.
                            SetFieldValue(statusfield, " ", DocumentMap.FieldContentType.Text);
                        }
                    }
                }
                if (Logger.IsDebugEnabled) Logger.Debug(string.Format("PopulateInternalFields is ended.", "wwww"));
            }
            catch (Exception ex)
            {
                Logger.Error("PopulateInternalFields: error has occurred- " + ex.ToString());
                if (Logger.IsDebugEnabled) Logger.Debug(string.Format("PopulateInternalFields is ended.", "wwww"));
            }
        }

        private void PopulateDataFields(List<string> aFieldsList, DWContainer aDWC, DataSetContainer dsc)
        {
            if (Logger.IsDebugEnabled) Logger.Debug(string.Format("PopulateDataFields is started.", "wwwww"));
            try
            {
                // Compares the container name with the map's DWC file name, e.g. "Exam" gives
                // "Exam.dwc"; on a mismatch a temporary container is loaded and the fill recurses
                // with it.
                if (aDWC.Name + ".dwc" != mDocumentMap.DWCName)
                {
                    if (Logger.IsDebugEnabled) Logger.Debug(string.Format("PopulateDataFields: We are not using the correct DWC, get new DWC.", "wwww"));
                    DWContainer tempDWC = LoadTempDWCForPopulate(aDWC, aFieldsList, dsc);                    
                    PopulateDataFields(aFieldsList, tempDWC, dsc);
                    // Clears the do-not-save flag that LoadTempDWCForPopulate set on the temporary
                    // container.
                    tempDWC.OverrideControlsDoNotSave = false;
                    return;
                }

                // Values are keyed by data-window name and XPath joined with a dot, the same key
                // built below for each field.
                Hashtable htValues = aDWC.GetValues(aFieldsList);

                #region populate the data fields
                foreach (DataField aField in mDocumentMap.DataFields)
                {
                    // Approved fields are skipped, and so are manually editable fields whose text
                    // is not blank and holds no "{EMPTY}" marker; every other data field is
                    // refilled.
                    if (aField.Approved)
                    {
                    }
                    else if (aField.AllowUserManualUpdate && !aField.ReportText.Contains("{EMPTY}") && !Velneto.RISr2.r2Common.Utils.ExtensionMethods.IsNullEmptyOrSpaces(aField.ReportText))
                    {
                    }
                    else
                    {
                        // Each SetFieldValue call below protects again after its edit, and
                        // PopulateDocument's finally block protects once more at the end.
                        Unprotect();
                        if (htValues.Contains(aField.DataWindow + "." + aField.XPathExpression))
                        {
                            string strCtrlText = "";
                            byte[] wImage = null;
                            // Controls give their Text, while drawing controls give a serialized
                            // image only when they have items or are set to display when empty;
                            // any other value leaves the text empty.
                            if (htValues[aField.DataWindow + "." + aField.XPathExpression] is Control)
                            {
                                if (htValues[aField.DataWindow + "." + aField.XPathExpression] is DrawingToolControl)
                                {
                                    DrawingToolControl dtc = htValues[aField.DataWindow + "." + aField.XPathExpression] as DrawingToolControl;
                                    if (dtc.DisplayInReportWhenEmpty || dtc.ItemCount > 0)
                                        wImage = dtc.SerializeImage();
                                }
                                else
                                {
                                    strCtrlText = (htValues[aField.DataWindow + "." + aField.XPathExpression] as Control).Text;
                                }
                            };

                            // Drawing controls always go through the image overload, even with a
                            // null image.
                            if (htValues[aField.DataWindow + "." + aField.XPathExpression] is DrawingToolControl)
                            {
                                if (Logger.IsDebugEnabled) Logger.Debug("ctr is DrawingToolControl. wImage=" + (wImage == null ? "NULL" : wImage.Length.ToString()));
                                SetFieldValue(aField, wImage, DocumentMap.FieldContentType.Image);
                            }
                            else
                            {
                                SetFieldValue(aField, strCtrlText, DocumentMap.FieldContentType.Text);
                            }
                        }
                        else
                        {
                            try
                            {
                                // A missing value is written as a visible placeholder naming the
                                // field and the DWC file.
                                SetFieldValue(aField, string.Format("<'{0}' not found in {1}>", aField.Name, mDocumentMap.DWCName), DocumentMap.FieldContentType.Text);
                                if (Logger.IsDebugEnabled) Logger.Debug(string.Format("PopulateDataFields: <'{0}' not found in {1}>", aField.Name, mDocumentMap.DWCName));
                            }
                            catch (Exception ex)
                            {
                                // This fallback text keeps the literal "{0}" and "{1}" and adds
                                // the exception message.
                                SetFieldValue(aField, "~<'{0}' not found in {1}> - " + ex.Message, DocumentMap.FieldContentType.Text);
                                Logger.Error("PopulateDataFields: Error has occurred- " + ex.ToString());
                            }
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                Logger.Error("PopulateDataFields: error has occurred- " + ex.ToString());
            }
            finally
            {
                if (Logger.IsDebugEnabled) Logger.Debug(string.Format("PopulateDataFields is ended.", "wwwww"));
            }
        }

        private void PopulateCCField(DataSetContainer dsc)
        {
            if (Logger.IsDebugEnabled) Logger.Debug(string.Format("PopulateCCField is started.", "wwww"));
            try
            {
                // Carbon-copy fields are found by the name "Carbon-Copy", as in SetCCFields.
                List<Field> aFieldsList = mDocumentMap.GetFieldByName("Carbon-Copy");
                if (aFieldsList.Count > 0)
                {
                    CarbonCopy cc = new CarbonCopy(true);
                    cc.SetCCAddressKeys(dsc);
                    // Fields are filled only when exactly one address key pair is found; with zero
                    // or several they keep their content.
                    if (cc.GetCCAddressKeys().Count == 1)
                    {
                        KeyValuePair<decimal, decimal> addressKey = cc.GetCCAddressKeys()[0];
                        // The pair's key and value are both passed to GetAddress to look up one
                        // address string.
                        string cc_address = cc.GetAddress(addressKey.Key, addressKey.Value);
                        if (aFieldsList.Count > 0)
                        {
                            foreach (InternalField aField in aFieldsList)
                            {
                                SetFieldValue(aField, cc_address, DocumentMap.FieldContentType.Text);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("PopulateCCField: error has occurred- " + ex.ToString());
            }
            finally
            {
                if (Logger.IsDebugEnabled) Logger.Debug(string.Format("PopulateCCField is ended.", "wwww"));
            }
        }

        private DWContainer LoadTempDWCForPopulate(DWContainer aDWC, List<string> aFieldsList, DataSetContainer dsc)
        {
            if (Logger.IsDebugEnabled) Logger.Debug(string.Format("LoadTempDWCForPopulate is started.", "wwww"));
            DWContainer aDWCforPresentation = null;
            try
            {
                // The primary container must hold its data before values can be copied from it.
                Velneto.RISr2.r2Common.Word.ReportHelper.EnsurePrimaryDWCHasBeenLoaded(aDWC, dsc);
                // Builds the cached container name from the map's DWC file name, e.g.
                // "Referral.dwc" gives "DataWindow.dwc.Referral".
                string aDWCName = "DataWindow.dwc." + System.IO.Path.GetFileNameWithoutExtension(mDocumentMap.DWCName);
                CachableDWContainer aCachableDWContainer = CachableDWContainer.GetInstance("DataWindow.dll", aDWCName);
                // A top-most message box reports a missing data-window file before the lookup
                // continues.
                if (aCachableDWContainer == null) MessageBox.Show(new Form() { TopMost = true }, "DataWindow file missing: " + aDWCName);
                // The first control of the cached container is taken as the container to fill.
                aDWCforPresentation = (DWContainer)aCachableDWContainer.Controls[0];
                // Marked read-only and not to be saved while it is used for the fill;
                // PopulateDataFields clears the save flag afterwards.
                aDWCforPresentation.OverrideControlsDoNotSave = true;
                aDWCforPresentation.ReadOnly = true;
                // Copies only the listed field values from the given container into the temporary
                // one.
                aDWCforPresentation.LoadDataFromAnotherDWC(aDWC, aFieldsList);
                if (Logger.IsDebugEnabled) Logger.Debug(string.Format("LoadTempDWCForPopulate is ended.", "wwww"));
                return aDWCforPresentation;
            }
            catch (Exception ex)
            {
                // On error the method logs and returns whatever container was assigned so far,
                // which may be null.
                Logger.Error("PopulateCCField: error has occurred- " + ex.ToString());
                if (Logger.IsDebugEnabled) Logger.Debug(string.Format("LoadTempDWCForPopulate is ended.", "wwww"));
                return aDWCforPresentation;
            }
        }

        private void RemoveDelimiters(Bookmark bookmark, Document document)
        {
            if (Logger.IsDebugEnabled) Logger.Debug(string.Format("RemoveDelimiters is started.", "wwww"));
            // Walks the nodes in pre-order from the bookmark start up to its end.
            Node node = bookmark.BookmarkStart;
            while ((node != null) && (!node.Equals(bookmark.BookmarkEnd)))
            {
                // The next node is taken before any edit, so text replacement does not disturb the
                // walk.
                Node nextNode = node.NextPreOrder(document);

                if (node.IsComposite)
                {
                    CompositeNode cnode = ((CompositeNode)node);
                    // A composite node that contains neither bookmark node lies wholly inside the
                    // range, so it is cleaned in one pass and its children are skipped by jumping
                    // to its next sibling; composites holding either end are descended into
                    // instead.
                    if ((!cnode.GetChildNodes(NodeType.Any, true).Contains(bookmark.BookmarkEnd)) && (!cnode.GetChildNodes(NodeType.Any, true).Contains(bookmark.BookmarkStart)))
                    {
                        nextNode = node.NextSibling;
                        // "[...]" is removed first so placeholders vanish entirely, then single
                        // brackets go, e.g. "[Name]" becomes "Name" and "[...]" becomes nothing.
                        node.Range.Replace(new Regex(Regex.Escape("[...]")), "");
                        node.Range.Replace(new Regex(Regex.Escape("[")), "");
                        node.Range.Replace(new Regex(Regex.Escape("]")), "");
                    }
                }
                else
                {
                    // Leaf nodes get the same three replacements in the same order.
                    node.Range.Replace(new Regex(Regex.Escape("[...]")), "");
                    node.Range.Replace(new Regex(Regex.Escape("[")), "");
                    node.Range.Replace(new Regex(Regex.Escape("]")), "");
                }
                node = nextNode;
            }
            if (Logger.IsDebugEnabled) Logger.Debug(string.Format("RemoveDelimiters is ended.", "wwww"));
        }

    }
}
