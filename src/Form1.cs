/*
 * Defines the main window, which only sets its title text.
 */
using System.Windows.Forms;

namespace MyFlashPlayer
{
    public class Form1 : Form
    {
        public Form1()
        {
            this.Text = "MyFlashPlayer";
        }
    }
}
