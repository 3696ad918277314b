/*
 * Lets the user pick a folder: a read-only text box shows the path and a button opens a folder
 * browser. Path changes go through DirPath, whose setter updates the text and marks a folder that
 * does not exist in red with a tooltip naming it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MelveLin.GUI;

namespace MelveLin.VisualControls
{
    public partial class SelectDirectory : UserControl
    {
        /// <summary>
        /// Starts empty and stays so until DirPath is set or a folder is picked.
        /// </summary>
        private string dirPath = "";
        public SelectDirectory()
        {
            InitializeComponent();
            if ( DesignMode == false )
            {
                // Failures while loading the button icon are swallowed, so the control still
                // builds without it.
                try
                {
                    initGUI();
                }
                catch { }
            }
        }

        /// <summary>
        /// инициализация графического интерфейса
        /// </summary>
        private void initGUI()
        {
            this.selectDirBtn.Image = GenericArmGUI.iconsCache.getIcon( "folder_open.png", 16 );
        }

        /// <summary>
        /// Свойство, содержащее путь к каталогу, в процессе выбора
        /// </summary>
        public string DirPath
        {
            get
            {
                return dirPath;
            }
            set
            {
                dirPath = value;
                this.pathDirTextBox.Text = dirPath;
                // Checked only on assignment, so a folder removed later is flagged only when
                // DirPath is set again; an empty path counts as missing.
                if ( !System.IO.Directory.Exists( dirPath ) )
                {
                    pathDirTextBox.ForeColor = Color.Red;
                    toolTip1.SetToolTip( pathDirTextBox, "Каталог [" + dirPath + "] не существует" );
                }
                else
                {
                    pathDirTextBox.ForeColor = CustomColorPalette.MainForeColor;
                    toolTip1.SetToolTip( pathDirTextBox, "" );
                }
            }
        }
        /// <summary>
        /// предоставление каталога для выбора
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectDirBtn_Click( object sender, EventArgs e )
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.RootFolder = Environment.SpecialFolder.MyComputer;
            if ( fbd.ShowDialog() != DialogResult.OK )
                return;
            // Cancelling leaves DirPath unchanged; on OK the setter runs and validates the new
            // path.
            this.pathDirTextBox.Text = DirPath = fbd.SelectedPath;
        }


    }
}
