// Stand-in for devstdlib's completion window (devstdlib is not available): the provider and item
// types that devstd implements and uses, and a window that lists a provider's items at the caret.
using System.Drawing;
using System.Windows.Forms;
using devstdlib.Gui;

namespace devstdlib.Gui.CompletionWindow
{
    public enum CompletionDataProviderKeyResult
    {
        /// <summary>The key is typed into the editor and the list goes on.</summary>
        NormalKey,
        /// <summary>The selected item is inserted.</summary>
        InsertionKey,
        /// <summary>The list closes.</summary>
        Bgeneral
    }

    public interface ICompletionData
    {
        string Text { get; }
        string Description { get; }
        int ImageIndex { get; }
        bool InsertAction(TextArea textArea, char ch);
    }

    public interface ICompletionDataProvider
    {
        ImageList ImageList { get; }
        CompletionDataProviderKeyResult ProcessKey(char key);
        bool InsertAction(ICompletionData data, TextArea textArea, int insertionOffset, char key);
        ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped, int type, string word, string lastword, string classname, string methodname);
    }

    public class DefaultCompletionData : ICompletionData
    {
        readonly string insertText;

        public DefaultCompletionData(string text, string description, int imageIndex, string insertText)
        {
            Text = text;
            Description = description;
            ImageIndex = imageIndex;
            this.insertText = insertText;
        }

        public string Text { get; private set; }
        public string Description { get; private set; }
        public int ImageIndex { get; private set; }

        /// <summary>Puts the insert text at the caret.</summary>
        public bool InsertAction(TextArea textArea, char ch)
        {
            textArea.SelectedText = insertText;
            return true;
        }
    }

    /// <summary>The list of a provider's items, shown over the editor at the caret.</summary>
    public class CodeCompletionWindow : Panel
    {
        readonly TextArea textArea;
        readonly ICompletionDataProvider provider;
        readonly int startOffset;
        readonly ListBox list = new ListBox();
        readonly Label description = new Label();

        /// <summary>Opens the window on the provider's items; null when there are none.</summary>
        public static CodeCompletionWindow ShowCompletionWindow(TextArea textArea, ICompletionDataProvider provider, string fileName, char key, int state, string word, string lastword, string classname, string methodname)
        {
            ICompletionData[] items = provider.GenerateCompletionData(fileName, textArea, key, state, word, lastword, classname, methodname);
            if (items.Length == 0)
            {
                return null;
            }
            return new CodeCompletionWindow(textArea, provider, items, textArea.SelectionStart - (word ?? "").Length);
        }

        CodeCompletionWindow(TextArea textArea, ICompletionDataProvider provider, ICompletionData[] items, int startOffset)
        {
            this.textArea = textArea;
            this.provider = provider;
            this.startOffset = startOffset;
            list.Items.AddRange(items);
            list.DrawMode = DrawMode.OwnerDrawFixed;
            list.DrawItem += DrawItem;
            list.SelectedIndexChanged += delegate { description.Text = ((ICompletionData)list.SelectedItem).Description; };
            list.SetBounds(0, 0, 220, 160);
            description.SetBounds(220, 0, 260, 160);
            description.BackColor = SystemColors.Info;
            Controls.Add(list);
            Controls.Add(description);
            Size = new Size(480, 160);
            Point caret = textArea.GetPositionFromCharIndex(textArea.SelectionStart);
            Location = new Point(textArea.Left + caret.X, textArea.Top + caret.Y + textArea.Font.Height);
            textArea.Parent.Controls.Add(this);
            BringToFront();
            list.SelectedIndex = 0;
            SelectPrefix();
            textArea.KeyDown += TextAreaKeyDown;
            textArea.TextChanged += TextAreaTextChanged;
        }

        void DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0)
            {
                return;
            }
            ICompletionData item = (ICompletionData)list.Items[e.Index];
            e.DrawBackground();
            if (provider.ImageList != null && item.ImageIndex < provider.ImageList.Images.Count)
            {
                e.Graphics.DrawImage(provider.ImageList.Images[item.ImageIndex], e.Bounds.Left, e.Bounds.Top);
            }
            TextRenderer.DrawText(e.Graphics, item.Text, e.Font, new Point(e.Bounds.Left + 18, e.Bounds.Top), e.ForeColor);
        }

        void TextAreaKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Handled || e.KeyCode == Keys.ShiftKey || e.KeyCode == Keys.ControlKey || e.KeyCode == Keys.Menu)
            {
                return;
            }
            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
            {
                int index = list.SelectedIndex + (e.KeyCode == Keys.Up ? -1 : 1);
                if (index >= 0 && index < list.Items.Count)
                {
                    list.SelectedIndex = index;
                }
                e.SuppressKeyPress = true;
                return;
            }
            char key = (char)e.KeyValue;
            switch (provider.ProcessKey(key))
            {
                case CompletionDataProviderKeyResult.NormalKey:
                    break;
                case CompletionDataProviderKeyResult.InsertionKey:
                    ICompletionData item = (ICompletionData)list.SelectedItem;
                    Close();
                    textArea.Select(startOffset, textArea.SelectionStart - startOffset);
                    textArea.SelectedText = "";
                    provider.InsertAction(item, textArea, startOffset, key);
                    e.SuppressKeyPress = key == '\r';
                    break;
                default:
                    Close();
                    break;
            }
        }

        void TextAreaTextChanged(object sender, System.EventArgs e)
        {
            if (textArea.SelectionStart < startOffset)
            {
                Close();
            }
            else
            {
                SelectPrefix();
            }
        }

        /// <summary>Selects the first item that starts with what is typed since the list opened.</summary>
        void SelectPrefix()
        {
            string prefix = textArea.Text.Substring(startOffset, textArea.SelectionStart - startOffset).ToLower();
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (((ICompletionData)list.Items[i]).Text.ToLower().StartsWith(prefix))
                {
                    list.SelectedIndex = i;
                    return;
                }
            }
        }

        public void Close()
        {
            textArea.KeyDown -= TextAreaKeyDown;
            textArea.TextChanged -= TextAreaTextChanged;
            if (Parent != null)
            {
                Parent.Controls.Remove(this);
            }
            Dispose();
        }
    }
}
