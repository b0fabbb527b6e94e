// Stand-in for Aspose.Words (paid, not used here): the document's nodes, ranges and bookmarks, over the
// DocumentFormat.OpenXml elements of the headers, the body and the footers. A run is a leaf node; paragraphs,
// tables and the like are composite.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    public enum NodeType
    {
        Any
    }

    public class Node
    {
        internal OpenXmlElement Element;

        internal Node(OpenXmlElement element)
        {
            Element = element;
        }

        internal static Node Wrap(OpenXmlElement e)
        {
            if (e == null)
                return null;
            // Every OpenXml element becomes a node here, including run properties and the text
            // pieces inside runs, which Aspose does not expose as nodes of its tree.
            return e is OpenXmlCompositeElement && !(e is W.Run) ? new CompositeNode(e) : new Node(e);
        }

        public bool IsComposite
        {
            get { return this is CompositeNode; }
        }

        public Range Range
        {
            get { return new Range(Stories); }
        }

        /// <summary>The elements whose content the node's range covers.</summary>
        internal virtual IEnumerable<OpenXmlElement> Stories
        {
            get { return new[] { Element }; }
        }

        public Node NextSibling
        {
            get { return Wrap(Element.NextSibling()); }
        }

        /// <summary>The next node in document order within root, or null at its end.</summary>
        public Node NextPreOrder(Node root)
        {
            if (IsComposite && Element.FirstChild != null)
                return Wrap(Element.FirstChild);
            for (OpenXmlElement e = Element; e != null && e != root.Element; e = e.Parent)
            {
                if (e.NextSibling() != null)
                    return Wrap(e.NextSibling());
            }
            return null;
        }

        public override bool Equals(object obj)
        {
            return obj is Node && ((Node)obj).Element == Element;
        }

        public override int GetHashCode()
        {
            return Element == null ? 0 : Element.GetHashCode();
        }
    }

    public class CompositeNode : Node
    {
        internal CompositeNode(OpenXmlElement element) : base(element)
        {
        }

        public List<Node> GetChildNodes(NodeType type, bool isDeep)
        {
            // The type argument is ignored, so every child or descendant comes back, down to the
            // elements inside runs. Aspose instead filters by NodeType and returns a
            // NodeCollection.
            return (isDeep ? Element.Descendants() : Element.ChildElements).Select(Wrap).ToList();
        }
    }

    public class Range
    {
        private readonly IEnumerable<OpenXmlElement> mRoots;

        internal Range(IEnumerable<OpenXmlElement> roots)
        {
            mRoots = roots;
        }

        public BookmarkCollection Bookmarks
        {
            get { return new BookmarkCollection(mRoots); }
        }

        /// <summary>Replaces the matches in each piece of text of the range; returns how many were replaced.</summary>
        public int Replace(Regex pattern, string replacement)
        {
            int count = 0;
            // Each text element is matched on its own, so a match that spans two runs is not
            // found, whereas Aspose matches across run boundaries.
            foreach (W.Text text in mRoots.SelectMany(r => r.Descendants<W.Text>()))
            {
                count += pattern.Matches(text.Text).Count;
                text.Text = pattern.Replace(text.Text, replacement);
            }
            return count;
        }
    }

    public class BookmarkCollection
    {
        private readonly IEnumerable<OpenXmlElement> mRoots;

        internal BookmarkCollection(IEnumerable<OpenXmlElement> roots)
        {
            mRoots = roots;
        }

        /// <summary>The bookmark of that name, or null.</summary>
        public Bookmark this[string name]
        {
            get
            {
                W.BookmarkStart start = mRoots.SelectMany(r => r.Descendants<W.BookmarkStart>()).FirstOrDefault(b => b.Name?.Value == name);
                return start == null ? null : new Bookmark(start, mRoots.First(r => start.Ancestors().Contains(r)));
            }
        }
    }

    public class Bookmark
    {
        private readonly W.BookmarkStart mStart;
        private readonly OpenXmlElement mRoot;

        internal Bookmark(W.BookmarkStart start, OpenXmlElement root)
        {
            mStart = start;
            mRoot = root;
        }

        public string Name
        {
            get { return mStart.Name?.Value; }
            set { mStart.Name = value; }
        }

        public Node BookmarkStart
        {
            get { return Node.Wrap(mStart); }
        }

        public Node BookmarkEnd
        {
            get { return Node.Wrap(End); }
        }

        internal W.BookmarkStart StartElement
        {
            get { return mStart; }
        }

        private W.BookmarkEnd End
        {
            get { return mRoot.Descendants<W.BookmarkEnd>().FirstOrDefault(e => e.Id?.Value == mStart.Id?.Value); }
        }

        /// <summary>The text between start and end: '\r' ends a paragraph, '\v' is a line break. Setting it
        /// replaces that content with one run (line breaks for "\r\n", "\r", "\n" and "\v") in the first run's format.</summary>
        public string Text
        {
            get
            {
                StringBuilder text = new StringBuilder();
                bool inParagraph = mStart.Parent is W.Paragraph;
                foreach (OpenXmlElement e in Inside())
                {
                    if (e is W.Paragraph)
                    {
                        if (inParagraph)
                            text.Append('\r');
                        inParagraph = true;
                    }
                    text.Append(Document.TextOf(e));
                }
                return text.ToString();
            }
            set
            {
                W.BookmarkEnd end = End;
                List<OpenXmlElement> inside = Inside();
                HashSet<OpenXmlElement> insideSet = new HashSet<OpenXmlElement>(inside);
                HashSet<OpenXmlElement> endAncestors = new HashSet<OpenXmlElement>(end == null ? Enumerable.Empty<OpenXmlElement>() : end.Ancestors());
                W.RunProperties format = inside.OfType<W.Run>().Select(r => r.RunProperties).FirstOrDefault(p => p != null);
                // Removes the outermost content nodes, keeping the end's paragraph, paragraph properties and other bookmarks.
                foreach (OpenXmlElement e in inside.Where(e => !insideSet.Contains(e.Parent) || endAncestors.Contains(e.Parent)).ToList())
                {
                    if (!endAncestors.Contains(e) && !(e is W.ParagraphProperties || e is W.BookmarkStart || e is W.BookmarkEnd))
                        e.Remove();
                }
                W.Paragraph startParagraph = mStart.Ancestors<W.Paragraph>().FirstOrDefault();
                W.Paragraph endParagraph = end?.Ancestors<W.Paragraph>().FirstOrDefault();
                if (startParagraph != null && endParagraph != null && startParagraph != endParagraph)
                {
                    foreach (OpenXmlElement e in endParagraph.ChildElements.Where(c => !(c is W.ParagraphProperties)).ToList())
                    {
                        e.Remove();
                        startParagraph.AppendChild(e);
                    }
                    endParagraph.Remove();
                }
                if (string.IsNullOrEmpty(value))
                    return;
                W.Run run = MakeRun(value, format);
                if (startParagraph != null)
                    mStart.InsertAfterSelf(run);
                else if (endParagraph != null)
                    end.InsertBeforeSelf(run);
                else
                    mStart.InsertAfterSelf(new W.Paragraph(run));
            }
        }

        internal static W.Run MakeRun(string value, W.RunProperties format)
        {
            W.Run run = new W.Run();
            if (format != null)
                run.AppendChild(format.CloneNode(true));
            string[] lines = Regex.Split(value, "\r\n|\r|\n|\v");
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                    run.AppendChild(new W.Break());
                run.AppendChild(new W.Text(lines[i]) { Space = SpaceProcessingModeValues.Preserve });
            }
            return run;
        }

        /// <summary>The elements between start and end in document order.</summary>
        private List<OpenXmlElement> Inside()
        {
            List<OpenXmlElement> all = mRoot.Descendants().ToList();
            int start = all.IndexOf(mStart);
            W.BookmarkEnd end = End;
            int stop = end == null ? all.Count : all.IndexOf(end);
            return all.GetRange(start + 1, stop - start - 1);
        }
    }
}
