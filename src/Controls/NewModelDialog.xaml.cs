/*
 * Builds the new-model wizard dialog around a NewModelViewModel, which serves as its data context
 * and supplies its commands. The button row holds the cancel button and previous, next and finish
 * buttons. Each of the last three is bound to a command looked up by key in the view model's
 * Commands and gets the view model as its parameter.
 */
using System.Windows;
using System.Windows.Controls;
using HivModellingTool.ViewModels;
using HivModellingTool.Models;
using FirstFloor.ModernUI.Windows.Controls;


namespace HivModellingTool.Controls
{
    /// <summary>
    /// Interaction logic for NewModelDialog.xaml
    /// </summary>
    public partial class NewModelDialog	: ModernDialog
	{
		public NewModelDialog()
		{
            InitializeComponent();
            //Creating the model agregate

            NewModelViewModel modelAggregate = new NewModelViewModel();
            this.DataContext = modelAggregate;
            // The view model closes this window by invoking this delegate, which captures the
            // dialog.
            modelAggregate.CloseNewModelDialogAction = () => this.Close();
            // Replaces the dialog's button set with these four buttons, in this order.
            this.Buttons = new Button[]
            {
                this.CancelButton,
                new Button { Content = "previous" , CommandParameter = modelAggregate, 
                    Command = modelAggregate.Commands["Previous"],
                    IsDefault = false, IsCancel = false,  MinHeight = 21, MinWidth = 65, Margin = new Thickness(4,0,0,0) },
                new Button { Content = "next" , CommandParameter = modelAggregate, 
                    Command = modelAggregate.Commands["Next"],
                    IsDefault = false, IsCancel = false,  MinHeight = 21, MinWidth = 65, Margin = new Thickness(4,0,0,0), },
                new Button { Content = "finish" , CommandParameter = modelAggregate, 
                    Command = modelAggregate.Commands["Last"],
                    IsDefault = false, IsCancel = false,  MinHeight = 21, MinWidth = 65, Margin = new Thickness(4,0,0,0), },                
            };
            
		}

        private void ca()
        {
            this.Close();
        }
	}
}
