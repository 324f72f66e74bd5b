/*
 * Asks which medic items document type to use: the window centres on the main window and binds to
 * a model whose two commands each record MedicDocumentType and then close the window. The caller
 * reads the choice from the model once the window has closed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Chartplanner.WpfUtils;
using Chartplanner.GetHoldingsServiceReference;
using System.Runtime.CompilerServices;

namespace Chartplanner.Windows
{
    /// <summary>
    /// Interaction logic for ChooseMedicItemsFileTypeWindow.xaml
    /// </summary>
    public partial class ChooseMedicItemsFileTypeWindow : WindowBase
    {
        public ChooseMedicItemsFileTypeWindow()
        {
            this.Owner = Application.Current?.MainWindow;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            InitializeComponent();
            DataContext = new ChooseMedicItemsFileTypeModel(this);
        }
    }

    public class ChooseMedicItemsFileTypeModel : ObservableBase
    {
        /// <summary>
        /// Window that both commands close after recording the choice.
        /// </summary>
        private readonly Window _owner;

        public ChooseMedicItemsFileTypeModel(Window owner)
        {
            _owner = owner;
            CanCancel = true;
        }

        public MedicDocumentType MedicDocumentType { get; set; }

        public ICommand SelectPdfCommand
        {
            // Each read of the property builds a new RelayCommand; it holds no state, so a fresh
            // instance per binding acts the same.
            get { return new RelayCommand(_ => {
                MedicDocumentType = MedicDocumentType.Items;
                _owner.Close();
            }); }

        }

        public ICommand SelectExcelCommand
        {
            get { return new RelayCommand(_ => {
                MedicDocumentType = MedicDocumentType.ItemsExcel;
                _owner.Close();
            }); }
        }

        public bool CanCancel { get; set; }
    }
}
