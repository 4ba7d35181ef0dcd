// Stand-in for devstdlib's editor control (devstdlib is not available): a multi-line WinForms
// text box with a caret and a document that map offsets to line and column.
using System.Drawing;
using System.Windows.Forms;

namespace devstdlib
{
    /// <summary>The image indexes of the completion list.</summary>
    public enum IntellisenseData
    {
        Type, Method, Namespace, Variable, Property, Keyword, Event, Delegate, Interface
    }
}

namespace devstdlib.Gui
{
    public class TextArea : TextBox
    {
        public Caret Caret { get; private set; }
        public Document Document { get; private set; }

        public TextArea()
        {
            Multiline = true;
            WordWrap = false;
            ScrollBars = ScrollBars.Both;
            Font = new Font(FontFamily.GenericMonospace, 10);
            Caret = new Caret(this);
            Document = new Document(this);
        }
    }

    public class Caret
    {
        readonly TextArea textArea;

        public Caret(TextArea textArea)
        {
            this.textArea = textArea;
        }

        /// <summary>X is the column, Y the line.</summary>
        public Point Position
        {
            get { return textArea.Document.OffsetToPosition(textArea.SelectionStart); }
            set { textArea.Select(textArea.Document.PositionToOffset(value), 0); }
        }
    }

    public class Document
    {
        readonly TextArea textArea;

        public Document(TextArea textArea)
        {
            this.textArea = textArea;
        }

        public Point OffsetToPosition(int offset)
        {
            string text = textArea.Text;
            int line = 0, lineStart = 0;
            for (int i = 0; i < offset && i < text.Length; i++)
            {
                if (text[i] == '\n')
                {
                    line++;
                    lineStart = i + 1;
                }
            }
            return new Point(offset - lineStart, line);
        }

        public int PositionToOffset(Point position)
        {
            string text = textArea.Text;
            int offset = 0;
            for (int line = 0; line < position.Y && offset < text.Length; offset++)
            {
                if (text[offset] == '\n')
                {
                    line++;
                }
            }
            return offset + position.X;
        }
    }
}
