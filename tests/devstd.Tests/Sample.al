include System;
include System.Windows.Forms;
namespace Demo.App
{
    public delegate sub Notify(string message);
    public interface IShape { sub Draw(); }
    public class MainWindow : Form
    {
        private integer count;
        public static string Title;
        public Button okButton;
        public string Caption { get; set; }
        public event EventHandler Changed;
        public MainWindow() { self.count = 0; }
        public integer Add(integer first, integer second)
        {
            integer total;
            string label = "sum";
            total = first + second;
            if (total > 10) { self.Changed += new EventHandler(OnChanged); } else { total = total - 1; }
            while (total < 0) { total = total + 1; }
            return total;
        }
        private sub OnChanged(object sender, EventArgs e) { MessageBox.Show(self.Caption); } // comment
    }
}
