/*
 * Exercises AsposeHelper against real files. MakeReport writes a small report in which each field
 * id gets its own paragraph, and the field's text sits inside a START bookmark. Open loads that
 * file into a helper and attaches a document map of fields. Text reads a field's current content
 * back through its bookmark. The tests cover filling fields from a data window and a
 * DataSetContainer, read-only protection, saving as .doc and PDF, and printing into the recorded
 * printer jobs. They also cover image content, carbon-copy fields and their undo, finalizing by
 * report format, cleanup on Dispose, and bookmark renaming with document insertion. Every test
 * calls TestHost.Reset first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using r2Common.Fields;
using r2ReportingController;
using Velneto.RISr2.DataWindow.DataWindowBase;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

/// <summary>AsposeHelper, the printing system without Word, as its host drives it.</summary>
public class PrintingTests
{
    /// <summary>A report docx in the temp folder: one paragraph "[&lt;id&gt;] " + bookmark START&lt;id&gt; around the text, per field.</summary>
    static string MakeReport(params string[] aIdTextPairs)
    {
        // A new GUID in the name keeps reports apart when one test calls MakeReport twice. The
        // package written is Open XML, whatever the extension says.
        string path = Path.Combine(TestHost.Folder, "Report" + Guid.NewGuid().ToString("N") + ".doc");
        using (WordprocessingDocument doc = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
        {
            W.Body body = new W.Body();
            // Arguments come in id/text pairs, so the loop steps by two. An odd count would index
            // past the end at i + 1. For example ("1", "one", "2", "two") gives the paragraphs
            // "[1] one" and "[2] two".
            for (int i = 0; i < aIdTextPairs.Length; i += 2)
            {
                string id = aIdTextPairs[i];
                // Preserve keeps the blank after "[id]", so the prefix reads "[1] " and not "[1]".
                // The bookmark surrounds only the second run, so a field's text never includes its
                // "[id] " prefix. The bookmark's Id reuses the field id.
                body.AppendChild(new W.Paragraph(new W.Run(new W.Text("[" + id + "] ") { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve }),
                    new W.BookmarkStart { Name = "START" + id, Id = id }, new W.Run(new W.Text(aIdTextPairs[i + 1])), new W.BookmarkEnd { Id = id }));
            }
            // The main part is set once the body is complete. Disposing the package at the end of
            // the using block writes the file.
            doc.AddMainDocumentPart().Document = new W.Document(body);
        }
        return path;
    }

    /// <summary>
    /// The document is opened first, and only then does the map get its fields. DWCName is the name
    /// that shows up in the "not found in" text for a field whose XPath has no match.
    /// </summary>
    static AsposeHelper Open(string aPath, params Field[] aFields)
    {
        AsposeHelper helper = new AsposeHelper();
        helper.OpenExistingDocument(aPath);
        helper.DocumentMap.DWCName = "STND_REPORT_ITEMS.dwc";
        helper.DocumentMap.Fields.AddRange(aFields);
        return helper;
    }

    /// <summary>
    /// The Bookmarks indexer returns null for an unknown name, as the rename test checks. Calling
    /// this for a missing id therefore throws instead of returning text.
    /// </summary>
    static string Text(AsposeHelper aHelper, string aId)
    {
        return aHelper.Document.Range.Bookmarks["START" + aId].Text;
    }

    [Fact]
    public void PopulateDocumentFillsTheFieldsAndThePdfHoldsTheText()
    {
        TestHost.Reset();
        DataSetContainer dsc = TestHost.SampleExam().DSC;
        // The host's own data window differs from the map's, so the map's one is loaded and takes its values.
        File.WriteAllText(TestHost.Config.DataFolder + "Ward.dwc",
            "<DataWindowContainer><DataWindow Name='Report'><Control XPathExpression='Summary'/></DataWindow></DataWindowContainer>");
        // Setting the Text of the control behind "Report.Summary" supplies "Lungs clear", which
        // every Summary field without its own text then shows.
        DWContainer ward = (DWContainer)CachableDWContainer.GetInstance("DataWindow.dll", "DataWindow.dwc.Ward").Controls[0];
        ((System.Windows.Forms.Control)ward.GetValues(new[] { "Report.Summary" })["Report.Summary"]).Text = "Lungs clear";

        // The Word stand-in puts a data field into the page header and one into the footer.
        string report = MakeReport("1", "PRELIMINARY", "2", "[...]", "3", "[...]", "4", "[...]", "5", "", "6", "[no effusion]", "11", "FINAL", "12", "[Edited]");
        // Each story is written at offset 0 and then bookmarked from 5 to 10. "[13] " is five
        // characters long, so offsets 5 to 10 cover exactly "[...]", as in the body paragraphs.
        WordHost.Document word = WordHost.Document.Open(report);
        word.Replace(WordHost.Story.Header, 0, 0, "[13] [...]");
        word.AddBookmark("START13", WordHost.Story.Header, 5, 10);
        word.Replace(WordHost.Story.Footer, 0, 0, "[14] [...]");
        word.AddBookmark("START14", WordHost.Story.Footer, 5, 10);
        word.SaveAs(report);
        // Fields 1 and 11 share the Report-Status name, but only 11 is Approved. Field 4's XPath
        // has no match. Field 12 allows manual update and already holds ReportText "Edited".
        // Fields 13 and 14 belong to the header and footer areas.
        AsposeHelper helper = Open(report,
            new InternalField { Id = "1", Name = "Report-Status" },
            new DataField { Id = "2", Name = "Summary", DataWindow = "Report", XPathExpression = "Summary", DisplayText = "..." },
            new DataField { Id = "3", Name = "ExamNumber", DataWindow = "Exam", XPathExpression = "ExamNumber", DisplayText = "..." },
            new DataField { Id = "4", Name = "Missing", DataWindow = "Exam", XPathExpression = "Missing", DisplayText = "..." },
            new InternalField { Id = "5", Name = "Carbon-Copy" },
            new UserInputField { Id = "6", Name = "Findings", DisplayText = "..." },
            new InternalField { Id = "11", Name = "Report-Status", Approved = true },
            new DataField { Id = "12", Name = "Summary", DataWindow = "Report", XPathExpression = "Summary", AllowUserManualUpdate = true, ReportText = "Edited" },
            new DataField { Id = "13", Name = "ExamNumber", DataWindow = "Exam", XPathExpression = "ExamNumber", DisplayText = "...", DocumentArea = DocumentArea.Header },
            new DataField { Id = "14", Name = "Summary", DataWindow = "Report", XPathExpression = "Summary", DisplayText = "...", DocumentArea = DocumentArea.Footer });
        // The data window container and the exam's dataset are the two sources of field values.
        helper.PopulateDocument(ward, dsc);

        // The unapproved status ends up empty. Trim tolerates whitespace left around it.
        Assert.Equal("", Text(helper, "1").Trim());
        Assert.Equal("Lungs clear", Text(helper, "2"));
        Assert.Equal("9001", Text(helper, "3"));
        // The missing value is reported inside the document, not raised as an error.
        Assert.Equal("<'Missing' not found in STND_REPORT_ITEMS.dwc>", Text(helper, "4"));
        // The carbon-copy address arrives with \v between its lines: a line break that stays
        // inside the one paragraph.
        Assert.Equal("Dr. Anna Berg\vHealth Centre North, 12 Mill Road, Springfield", Text(helper, "5"));
        // The user input's placeholder brackets are dropped and only its text is kept.
        Assert.Equal("no effusion", Text(helper, "6"));
        Assert.Equal("FINAL", Text(helper, "11"));
        Assert.Equal("Edited", Text(helper, "12"));
        // After populating, the document is protected as read-only.
        Assert.Equal(Aspose.Words.ProtectionType.ReadOnly, helper.Document.ProtectionType);
        string doc = Path.Combine(TestHost.Folder, "report.doc");
        helper.SaveAsDoc(doc);
        WordHost.Document saved = WordHost.Document.Open(doc);
        // Header and footer are checked in the saved file by reading whole stories, not bookmarks.
        Assert.Equal("[13] 9001", saved.GetText(WordHost.Story.Header));
        Assert.Equal("[14] Lungs clear", saved.GetText(WordHost.Story.Footer));
        helper.Print("Ward 3", 1);
        // The printed text runs header, then body paragraphs starting at [1], then footer, with \r
        // ending each paragraph.
        Assert.Matches(@"^\[13\] 9001\r\[1\] .*\[14\] Lungs clear\r$", Devices.Printer.Jobs.Last().Text);

        string pdf = Path.Combine(TestHost.Folder, "report.pdf");
        helper.SaveAsPDF(pdf);
        // Code page 1252 maps every byte to one character, so the binary PDF becomes a string that
        // can be searched for plain text.
        string content = Encoding.GetEncoding(1252).GetString(File.ReadAllBytes(pdf));
        Assert.StartsWith("%PDF", content);
        foreach (string s in new[] { "[13] 9001", "[2] Lungs clear", "[3] 9001", "[14] Lungs clear", "not found in STND_REPORT_ITEMS.dwc", "Dr. Anna Berg", "[6] no effusion" })
            Assert.Contains(s, content);
        // The unapproved status text "PRELIMINARY" must not reach the PDF.
        Assert.DoesNotContain("PRELIMINARY", content);
        // The header must precede the first body field in the PDF, and the last body field must
        // precede the footer.
        Assert.True(content.IndexOf("[13] 9001") < content.IndexOf("[2] Lungs clear") && content.IndexOf("[12] Edited") < content.IndexOf("[14] Lungs clear"));
    }

    [Fact]
    public void SetFieldValueLogsAMissingBookmarkAndPutsAnImageIntoAnImageField()
    {
        TestHost.Reset();
        // This field has no data window and no bookmark text of its own beyond "[...]".
        DataField sketch = new DataField { Id = "7", Name = "Sketch" };
        AsposeHelper helper = Open(MakeReport("7", "[...]"), sketch);
        // This snapshot proves that the failed call below leaves the document untouched.
        string before = helper.Document.GetText();

        var log = new log4net.Appender.MemoryAppender();
        // The appender is attached to the repository of AsposeHelper's assembly, so it catches
        // that helper's log calls. The previous Configured flag is kept for restoring.
        var repository = (log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository(typeof(AsposeHelper).Assembly);
        bool configured = repository.Configured;
        log4net.Config.BasicConfigurator.Configure(repository, log);
        try
        {
            // Id 99 has no START99 bookmark, so the call can only log an error.
            helper.SetFieldValue(new DataField { Id = "99", Name = "Gone" }, "text", DocumentMap.FieldContentType.Text);
        }
        finally
        {
            // Removing the appender and restoring Configured in finally keeps logging as it was,
            // even if SetFieldValue throws.
            repository.Root.RemoveAppender(log);
            repository.Configured = configured;
        }
        // The match text is spelled exactly as the helper logs it.
        Assert.Contains(log.GetEvents(), e => e.Level == log4net.Core.Level.Error && e.RenderedMessage.Contains("filed.Id = 99"));
        Assert.Equal(before, helper.Document.GetText());

        byte[] png;
        // A 4×3 bitmap saved as PNG supplies real image bytes.
        using (var bitmap = new System.Drawing.Bitmap(4, 3))
        using (var stream = new MemoryStream())
        {
            bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            png = stream.ToArray();
        }
        // As text content the image is kept on the field only; as image content it replaces the field's text.
        helper.SetFieldValue(sketch, png, DocumentMap.FieldContentType.Text);
        Assert.Equal("[...]", Text(helper, "7"));
        helper.SetFieldValue(sketch, png, DocumentMap.FieldContentType.Image);
        Assert.Same(png, sketch.ReportImage);
        // Image content empties the bookmark's text. The picture goes into the field's paragraph,
        // which the saved file shows below.
        Assert.Equal("", Text(helper, "7"));
        string doc = Path.Combine(TestHost.Folder, "image.doc");
        helper.SaveAsDoc(doc);
        using (WordprocessingDocument saved = WordprocessingDocument.Open(doc, false))
        {
            // Single fails if the image had added a paragraph. The one drawing and one image part
            // show that it was embedded once.
            W.Paragraph paragraph = saved.MainDocumentPart.Document.Body.Elements<W.Paragraph>().Single();
            Assert.Single(paragraph.Descendants<W.Drawing>());
            Assert.Single(saved.MainDocumentPart.ImageParts);
        }
    }

    [Fact]
    public void SetCCFieldsWritesEveryCarbonCopyFieldAndUndoCCFieldsRestoresIt()
    {
        TestHost.Reset();
        AsposeHelper helper = Open(MakeReport("5", "Old address", "8", "Second copy", "9", "Body"),
            new InternalField { Id = "5", Name = "Carbon-Copy" }, new InternalField { Id = "8", Name = "Carbon-Copy" },
            new UserInputField { Id = "9", Name = "Findings" });

        // CR LF in the address becomes \v in each Carbon-Copy field. Field 9 is a user input and
        // keeps its text.
        helper.SetCCFields("Dr. New\r\nClinic");
        Assert.Equal("Dr. New\vClinic", Text(helper, "5"));
        Assert.Equal("Dr. New\vClinic", Text(helper, "8"));
        Assert.Equal("Body", Text(helper, "9"));
        Assert.Equal(Aspose.Words.ProtectionType.ReadOnly, helper.Document.ProtectionType);

        // Undo restores each carbon-copy field's earlier text separately, so the two fields get
        // back different values.
        helper.UndoCCFields();
        Assert.Equal("Old address", Text(helper, "5"));
        Assert.Equal("Second copy", Text(helper, "8"));
    }

    [Fact]
    public void FinalizeReportSavesOnlyXml1ReportsAndReadsTheUserInputsBack()
    {
        TestHost.Reset();
        UserInputField findings = new UserInputField { Id = "6", Name = "Findings", DisplayText = "..." };
        UserInputField empty = new UserInputField { Id = "10", Name = "Impression", DisplayText = "..." };
        AsposeHelper helper = Open(MakeReport("6", "No effusion", "10", "[...]"), findings, empty);
        string doc = Path.Combine(TestHost.Folder, "final.doc");

        // An "RTF" format writes no file and leaves the empty field's placeholder in place.
        helper.FinalizeReport("RTF", doc);
        Assert.False(File.Exists(doc));
        Assert.Equal("[...]", Text(helper, "10"));

        string settings = Path.Combine(TestHost.Folder, Velneto.RISr2.Configuration.SystemConfiguration.SettingFileName);
        // The setting is switched by plain string replacement and then reloaded. If the exact text
        // is absent, nothing changes and the RTF assertion below would fail.
        File.WriteAllText(settings, File.ReadAllText(settings).Replace("\"ReportingSaveRTFInDocumentMap\" value=\"false", "\"ReportingSaveRTFInDocumentMap\" value=\"true"));
        Velneto.RISr2.Configuration.SystemConfiguration.Load(settings);
        // For XML.1 the report is saved. Each user input's ReportText is read from the document,
        // and the untouched placeholder counts as empty, so it is cleared to "".
        helper.FinalizeReport("XML.1", doc);
        Assert.Equal("No effusion", findings.ReportText);
        Assert.Equal("", empty.ReportText);
        Assert.Equal("", Text(helper, "10"));
        Assert.Equal("[6] No effusion\r[10] \r", new Aspose.Words.Document(doc).GetText());
        // With the setting on, the map keeps the whole report as RTF, with \par ending each
        // paragraph.
        Assert.Contains(@"[6] No effusion\par [10] \par }", helper.DocumentMap.RTFComplete);
    }

    [Fact]
    public void PrintSendsOneJobPerCopyAndDisposeDeletesTheOpenedFileAndThePdf()
    {
        TestHost.Reset();
        string report = MakeReport("6", "Findings");
        AsposeHelper helper = Open(report);
        string pdf = Path.Combine(TestHost.Folder, "print.pdf"), doc = Path.Combine(TestHost.Folder, "print.doc");
        // Only jobs added after this count are examined, since earlier jobs may already be in the
        // list.
        int jobs = Devices.Printer.Jobs.Count;

        // Zero copies sends nothing and two copies send two jobs, so three calls in all would be
        // wrong and two is expected.
        helper.Print("Ward 3", 0);
        helper.Print("Ward 3", 2);
        List<Devices.PrintJob> sent = Devices.Printer.Jobs.Skip(jobs).ToList();
        Assert.Equal(2, sent.Count);
        Assert.All(sent, j => Assert.Equal("Ward 3", j.PrinterName));
        Assert.All(sent, j => Assert.Equal("[6] Findings\r", j.Text));

        helper.SaveAsPDF(pdf);
        helper.SaveAsDoc(doc);
        // Dispose deletes the opened report and the PDF it saved, keeps the .doc, and clears
        // Document and DocumentMap.
        helper.Dispose();
        Assert.False(File.Exists(report));
        Assert.False(File.Exists(pdf));
        Assert.True(File.Exists(doc));
        Assert.Null(helper.Document);
        Assert.Null(helper.DocumentMap);
    }

    [Fact]
    public void RenameBookmarksTakesOnlyFreeNamesAndInsertDocumentAtBookmarkAddsTheSourceAfterIt()
    {
        TestHost.Reset();
        AsposeHelper helper = Open(MakeReport("1", "one", "2", "two"));
        // Only the Id matters for renaming, so bare user input fields are enough.
        Func<string, Field> f = id => new UserInputField { Id = id };
        // Old ids 1 and 2 map to new ids 2 and 3 in turn. Renaming 1 to 2 is skipped because
        // START2 already exists. Then 2 moves to the free name START3, which leaves START2 gone.
        helper.RenameBookmarks(new List<Field> { f("1"), f("2") }, new List<Field> { f("2"), f("3") });
        Assert.Equal("one", Text(helper, "1"));
        Assert.Null(helper.Document.Range.Bookmarks["START2"]);
        Assert.Equal("two", Text(helper, "3"));

        // The source's paragraphs go in after the paragraph holding bookmark 1 and keep their own
        // bookmark.
        helper.InsertDocumentAtBookmark("1", MakeReport("9", "inserted"));
        Assert.Equal("[1] one\r[9] inserted\r[2] two\r", helper.Document.GetText());
        Assert.Equal("inserted", Text(helper, "9"));
    }
}
