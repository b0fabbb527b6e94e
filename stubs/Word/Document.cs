// Stand-in for Microsoft Word (a host program, not available here): a plain in-memory document
// with a main text, a header and a footer story, named ranges (bookmarks) that move with edits, a
// selection, read-only protection and a saved flag. It loads and saves the docx form with
// DocumentFormat.OpenXml (paragraphs end with '\r', tabs are '\t', line breaks '\v'). It renders
// nothing and keeps no formatting.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace WordHost
{
  public enum Story
  {
    Header,
    Main,
    Footer
  }

  /// <summary>A named range of one story.</summary>
  public class Bookmark
  {
    public string Name { get; set; }
    public Story Story { get; set; }
    public int Start { get; set; }
    public int End { get; set; }
  }

  public class Document
  {
    private readonly Dictionary<Story, StringBuilder> mText = new Dictionary<Story, StringBuilder>
    {
      { Story.Header, new StringBuilder() }, { Story.Main, new StringBuilder() }, { Story.Footer, new StringBuilder() }
    };

    /// <summary>The selection is a range like a bookmark, so it moves with edits too.</summary>
    public Bookmark Selection { get; } = new Bookmark { Story = Story.Main };

    public List<Bookmark> Bookmarks { get; } = new List<Bookmark>();

    public bool ReadOnly { get; set; }

    public bool Saved { get; set; } = true;

    public Bookmark this[string aName]
    {
      get { return Bookmarks.Find(b => b.Name == aName); }
    }

    public string GetText(Story aStory)
    {
      return mText[aStory].ToString();
    }

    public string GetText(Bookmark aRange)
    {
      return mText[aRange.Story].ToString(aRange.Start, aRange.End - aRange.Start);
    }

    public void Select(Story aStory, int aStart, int aEnd)
    {
      Selection.Story = aStory;
      Selection.Start = aStart;
      Selection.End = aEnd;
    }

    public Bookmark AddBookmark(string aName, Story aStory, int aStart, int aEnd)
    {
      Bookmarks.RemoveAll(b => b.Name == aName);
      Bookmark bm = new Bookmark { Name = aName, Story = aStory, Start = aStart, End = aEnd };
      Bookmarks.Add(bm);
      return bm;
    }

    /// <summary>
    /// Replaces [aStart, aEnd) of a story. A named range wholly inside a replaced non-empty range
    /// goes with the text. Positions after aEnd shift, positions inside collapse to aStart. A range
    /// ending at aEnd takes the new text of a replacement, but text inserted at a point goes
    /// outside a range that starts or ends there (an empty range there moves after it).
    /// </summary>
    public void Replace(Story aStory, int aStart, int aEnd, string aText)
    {
      if (ReadOnly)
        throw new InvalidOperationException("The document is protected.");
      mText[aStory].Remove(aStart, aEnd - aStart).Insert(aStart, aText);
      int delta = aText.Length - (aEnd - aStart);
      Bookmarks.RemoveAll(b => b.Story == aStory && aStart <= b.Start && b.End <= aEnd && b.Start < aEnd && aStart < b.End);
      foreach (Bookmark b in Bookmarks.Concat(new[] { Selection }).Where(b => b.Story == aStory))
      {
        b.End = b.End > aEnd || b.End == aEnd && (aStart < aEnd || b.Start == b.End) ? b.End + delta : Math.Min(b.End, aStart);
        b.Start = b.Start >= aEnd ? b.Start + delta : Math.Min(b.Start, aStart);
      }
      Saved = false;
    }

    public static Document Open(string aPath)
    {
      Document doc = new Document();
      using (WordprocessingDocument pkg = WordprocessingDocument.Open(aPath, false))
      {
        MainDocumentPart main = pkg.MainDocumentPart;
        doc.Read(Story.Main, main.Document.Body);
        if (main.HeaderParts.Any()) doc.Read(Story.Header, main.HeaderParts.First().Header);
        if (main.FooterParts.Any()) doc.Read(Story.Footer, main.FooterParts.First().Footer);
        W.DocumentProtection prot = main.DocumentSettingsPart?.Settings?.GetFirstChild<W.DocumentProtection>();
        doc.ReadOnly = prot != null && prot.Edit?.Value == W.DocumentProtectionValues.ReadOnly;
      }
      return doc;
    }

    private void Read(Story aStory, OpenXmlElement aRoot)
    {
      StringBuilder sb = mText[aStory];
      Dictionary<string, Bookmark> open = new Dictionary<string, Bookmark>();
      bool first = true;
      foreach (OpenXmlElement e in aRoot.Descendants())
      {
        if (e is W.Paragraph)
        {
          if (!first) sb.Append('\r');
          first = false;
        }
        else if (e is W.Text) sb.Append(((W.Text)e).Text);
        else if (e is W.TabChar) sb.Append('\t');
        else if (e is W.Break) sb.Append('\v');
        else if (e is W.BookmarkStart bs) open[bs.Id] = AddBookmark(bs.Name, aStory, sb.Length, sb.Length);
        else if (e is W.BookmarkEnd be && open.ContainsKey(be.Id)) open[be.Id].End = sb.Length;
      }
    }

    public void SaveAs(string aPath)
    {
      using (WordprocessingDocument pkg = WordprocessingDocument.Create(aPath, WordprocessingDocumentType.Document))
      {
        MainDocumentPart main = pkg.AddMainDocumentPart();
        main.Document = new W.Document(Write(Story.Main, new W.Body()));
        W.SectionProperties sect = new W.SectionProperties();
        if (mText[Story.Header].Length > 0)
        {
          HeaderPart hp = main.AddNewPart<HeaderPart>();
          hp.Header = Write(Story.Header, new W.Header());
          sect.Append(new W.HeaderReference { Type = W.HeaderFooterValues.Default, Id = main.GetIdOfPart(hp) });
        }
        if (mText[Story.Footer].Length > 0)
        {
          FooterPart fp = main.AddNewPart<FooterPart>();
          fp.Footer = Write(Story.Footer, new W.Footer());
          sect.Append(new W.FooterReference { Type = W.HeaderFooterValues.Default, Id = main.GetIdOfPart(fp) });
        }
        main.Document.Body.Append(sect);
        if (ReadOnly)
        {
          main.AddNewPart<DocumentSettingsPart>().Settings = new W.Settings(
            new W.DocumentProtection { Edit = W.DocumentProtectionValues.ReadOnly, Enforcement = true });
        }
      }
      Saved = true;
    }

    /// <summary>Writes a story as paragraphs of plain runs, with the bookmarks placed between them.</summary>
    private T Write<T>(Story aStory, T aRoot) where T : OpenXmlCompositeElement
    {
      string text = mText[aStory].ToString();
      // Marks by position: a range's end before the starts at the same place, a collapsed range's
      // end after its own start.
      var marks = Bookmarks.Where(b => b.Story == aStory).SelectMany(b => new[]
      {
        new { Pos = b.Start, Order = 1, Element = (OpenXmlElement)new W.BookmarkStart { Name = b.Name, Id = Bookmarks.IndexOf(b).ToString() } },
        new { Pos = b.End, Order = b.End > b.Start ? 0 : 2, Element = (OpenXmlElement)new W.BookmarkEnd { Id = Bookmarks.IndexOf(b).ToString() } }
      }).OrderBy(m => m.Pos).ThenBy(m => m.Order).ToList();
      W.Paragraph para = new W.Paragraph();
      int runStart = 0;
      for (int pos = 0; pos <= text.Length; pos++)
      {
        List<OpenXmlElement> here = marks.Where(m => m.Pos == pos).Select(m => m.Element).ToList();
        if (pos == text.Length || text[pos] == '\r' || here.Count > 0)
        {
          AppendRun(para, text.Substring(runStart, pos - runStart));
          runStart = pos;
        }
        foreach (OpenXmlElement m in here) para.Append(m);
        if (pos == text.Length || text[pos] == '\r')
        {
          aRoot.Append(para);
          para = new W.Paragraph();
          runStart = pos + 1;
        }
      }
      return aRoot;
    }

    private static void AppendRun(W.Paragraph aPara, string aText)
    {
      if (aText.Length == 0) return;
      W.Run run = new W.Run();
      foreach (string part in System.Text.RegularExpressions.Regex.Split(aText, "([\t\v])"))
      {
        if (part == "\t") run.Append(new W.TabChar());
        else if (part == "\v") run.Append(new W.Break());
        else if (part.Length > 0) run.Append(new W.Text(part) { Space = SpaceProcessingModeValues.Preserve });
      }
      aPara.Append(run);
    }
  }
}
