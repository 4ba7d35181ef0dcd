/*
 * Hosts one editor window on a source file and feeds a completion provider. The constructor
 * registers the core library and every further command-line path as assemblies, then loads the
 * first argument into the editor and has the provider read it. Saving with Ctrl+S writes the file
 * and has the provider read it again. Ctrl+Space or a typed dot calls ShowCompletion, which cuts
 * out the caret's line and sorts the spot into a numbered state with the word being typed and a
 * related earlier word. It then finds the class and method above the caret from the provider's
 * report for this file and opens the list. Only one list is open at a time, held in
 * completionWindow.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using devstdlib.Gui;
using devstdlib.Gui.CompletionWindow;

namespace devstd
{
    /// <summary>The main window: the editor on one Evsavel source file, with code completion.</summary>
    public class frmMain : Form
    {
        internal ImageList imageList1 = new ImageList();
        internal TextArea textArea = new TextArea();
        internal CodeCompletionProvider provider;
        internal CodeCompletionWindow completionWindow;
        /// <summary>
        /// Full path of the open file, or null when no argument was given; in that case Ctrl+S does
        /// nothing, and ShowCompletion skips the class and method search and passes an empty file
        /// name.
        /// </summary>
        string file;

        /// <summary>args: the source file, then the assemblies to reference.</summary>
        public frmMain(string[] args)
        {
            // Nine blank 16x16 images fill indexes 0 through 8, one for each value of
            // IntellisenseData.
            for (int i = 0; i <= 8; i++)
            {
                imageList1.Images.Add(new Bitmap(16, 16));
            }
            Size = new Size(900, 650);
            Text = "devstd";
            textArea.Dock = DockStyle.Fill;
            textArea.KeyDown += textArea_KeyDown;
            textArea.KeyPress += textArea_KeyPress;
            Controls.Add(textArea);

            provider = new CodeCompletionProvider(this);
            // The assembly that defines object is always registered first; arguments from index 1
            // on are further assemblies, since index 0 is the source file.
            provider.UpdateAID(typeof(object).Assembly.Location);
            for (int i = 1; i < args.Length; i++)
            {
                provider.UpdateAID(Path.GetFullPath(args[i]));
            }
            if (args.Length > 0)
            {
                // The full path is also the key ShowCompletion uses in provider.Reps, so a
                // relative argument still finds its report.
                file = Path.GetFullPath(args[0]);
                Text = "devstd - " + file;
                textArea.Text = File.ReadAllText(file);
                provider.UpdateOrAdd(file);
            }
            // Once the form is shown, puts the caret at the start with nothing selected.
            Shown += delegate { textArea.Select(0, 0); };
        }

        void textArea_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.Space)
            {
                // Keeps the space out of the text; a space is passed as the key that opened the
                // list.
                e.SuppressKeyPress = true;
                ShowCompletion(' ');
            }
            else if (e.Control && e.KeyCode == Keys.S && file != null)
            {
                e.SuppressKeyPress = true;
                // The report in provider.Reps is refreshed only here and at load, so between saves
                // ShowCompletion matches the stored class and method names against the current,
                // edited text.
                File.WriteAllText(file, textArea.Text);
                provider.UpdateOrAdd(file);
            }
        }

        void textArea_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '.')
            {
                // KeyPress runs before the dot reaches the text, and BeginInvoke defers
                // ShowCompletion until this event is done, so the dot is already in place and the
                // caret sits after it when the line is read.
                BeginInvoke(new Action<char>(ShowCompletion), '.');
            }
        }

        /// <summary>Reads the caret's line and opens the completion list for it.</summary>
        internal void ShowCompletion(char key)
        {
            // Closes any open list first, so a second request replaces the first.
            if (completionWindow != null)
            {
                completionWindow.Close();
            }
            completionWindow = null;

            string text = textArea.Text;
            int caret = textArea.SelectionStart;
            // Finds the bounds of the caret's line: it runs from the character after the last
            // newline before the caret up to the next newline or the end. For text "ab\ncd" with
            // the caret at 4, lineStart is 3, lineEnd is -1 so the end is 5, line is "cd" and col
            // is 1. Caret 0 is handled apart because there is no character before it to search
            // from. TrimEnd drops the carriage return of a CRLF line.
            int lineStart = caret == 0 ? 0 : text.LastIndexOf('\n', caret - 1) + 1;
            int lineEnd = text.IndexOf('\n', caret);
            string line = text.Substring(lineStart, (lineEnd == -1 ? text.Length : lineEnd) - lineStart).TrimEnd('\r');
            int col = caret - lineStart;
            // No list is offered inside a string literal on this line.
            if (IntellisenseManager.IsInString(line, col))
            {
                return;
            }

            // col - 1 is the last character before the caret; start is the column where word
            // begins when word ends at the caret.
            string word = IntellisenseManager.GetWordBeforePosition(line, col - 1, true);
            int start = col - word.Length;
            // State -1 means no special context; the first test that matches wins, so an include
            // line is never treated as an assignment.
            int state = -1;
            string lastword = "";
            if (IntellisenseManager.IsInclude(line))
            {
                state = 0;
            }
            else if (IntellisenseManager.IsInTypeDeclaration(line))
            {
                state = 1;
            }
            else if (IntellisenseManager.IsInAttach(line, start))
            {
                state = 3;
                lastword = IntellisenseManager.GetEventHandler(line);
            }
            else if (IntellisenseManager.IsInAssignement(line, start))
            {
                state = 2;
                // Finds the target to the left of the operator. SkipBack from just before word
                // lands on the operator's last character; one step back and SkipBack again lands
                // on the target's last character. For "x = ne" with word "ne", start is 4,
                // SkipBack(3) gives 2 at '=', then SkipBack(1) gives 0 at 'x', and lastword is
                // read ending there.
                lastword = IntellisenseManager.GetWordBeforePosition(line, SkipBack(line, SkipBack(line, start - 1) - 1), false);
            }
            else if (IntellisenseManager.IsInAutoComplete(line, start))
            {
                state = 4;
                // start - 2 skips the one character just before word: for "obj.Na", start is 4 and
                // the word before is read ending at column 2, past the dot.
                lastword = IntellisenseManager.GetWordBeforePosition(line, start - 2, false);
            }

            string classname = "", methodname = "";
            if (file != null && provider.Reps.ContainsKey(file))
            {
                // Only text before the caret counts, so declarations below it are ignored.
                string above = text.Substring(0, caret);
                int nearest = -1;
                // The class whose "class Name" stands last above the caret is taken as the current
                // one; with "class A" at 0, "class B" at 40 and the caret after both, B wins.
                foreach (CDA c in provider.Reps[file].Classes)
                {
                    int at = LastDeclaration(above, "class", c.name);
                    if (at > nearest)
                    {
                        nearest = at;
                        classname = c.name;
                    }
                }
                nearest = -1;
                // Every class entry with the chosen name is searched, and the method whose "type
                // name" occurs last above the caret across all of them becomes the current method.
                foreach (CDA c in provider.Reps[file].Classes)
                {
                    if (c.name != classname)
                    {
                        continue;
                    }
                    foreach (MDA m in c.Methods)
                    {
                        int at = LastDeclaration(above, m.type, m.name);
                        if (at > nearest)
                        {
                            nearest = at;
                            methodname = m.name;
                        }
                    }
                }
            }
            completionWindow = CodeCompletionWindow.ShowCompletionWindow(textArea, provider, file ?? "", key, state, word, lastword, classname, methodname);
        }

        /// <summary>The index of the last non-blank character at or before pos.</summary>
        static int SkipBack(string line, int pos)
        {
            // Stops at index 0 even if that character is blank, and a pos of 0 or less comes back
            // unchanged, for example -1 when word starts at column 0.
            while (pos > 0 && char.IsWhiteSpace(line[pos]))
            {
                pos--;
            }
            return pos;
        }

        /// <summary>Where "before name" last stands in text, -1 when nowhere.</summary>
        static int LastDeclaration(string text, string before, string name)
        {
            // Word boundaries on both ends keep "class Foo" from matching inside "class FooBar" or
            // "subclass Foo", and Regex.Escape keeps characters in the names literal. The result
            // is the index where before starts in the last match.
            MatchCollection found = Regex.Matches(text, "\\b" + Regex.Escape(before) + "\\s+" + Regex.Escape(name) + "\\b");
            return found.Count > 0 ? found[found.Count - 1].Index : -1;
        }
    }
}
