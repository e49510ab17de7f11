/*
 * Holds a gene list text and two command slots, AddCommand and DeleteCommand, which callers
 * assign. None of these raises change notifications, so a bound view only sees values set before
 * it reads them.
 */
using System.Windows.Input;

namespace ExcelAddIn1.ViewModel
{
    public class PlotPickViewModel
    {
        ICommand addCommand;
        ICommand deleteCommand;

        public string GeneList
        {
            get;
            set;
        }

        public ICommand AddCommand {
            get { return addCommand; }
            set {
                addCommand = value;
            }
        }

        public ICommand DeleteCommand
        {
            get { return deleteCommand; }
            set
            {
                deleteCommand = value;
            }
        }

        public PlotPickViewModel()
        {

        }


    }
}
