namespace StartWin8
{
    using System.Windows.Controls;

    /// <summary>
    /// The search filters; the page binds to the settings window's Configure.
    /// </summary>
    public partial class SetsPageSearch : UserControl
    {
        public SetsPageSearch()
        {
            InitializeComponent();
        }
    }
}
