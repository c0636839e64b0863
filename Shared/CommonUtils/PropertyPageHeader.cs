using System.Drawing;
using System.Windows.Forms;

namespace CommonUtils.PropertyPage
{
    /// <summary>
    /// The header of a property page: an image and a title.
    /// </summary>
    public class PropertyPageHeader : UserControl
    {
        private readonly PictureBox picture = new PictureBox { Location = new Point(4, 4), Size = new Size(32, 32), SizeMode = PictureBoxSizeMode.Zoom };
        private readonly Label title = new Label { Location = new Point(44, 12), AutoSize = true };

        public PropertyPageHeader()
        {
            title.Font = new Font(Font, FontStyle.Bold);
            Controls.Add(picture);
            Controls.Add(title);
        }

        public Image Image
        {
            get { return picture.Image; }
            set { picture.Image = value; }
        }

        public string Title
        {
            get { return title.Text; }
            set { title.Text = value; }
        }
    }
}
