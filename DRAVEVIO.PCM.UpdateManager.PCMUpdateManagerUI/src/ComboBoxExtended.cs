/*
 * Extends the WPF combo box so that each selection change, after the base handling, runs a
 * bindable command, letting a view model react without code-behind event handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    public class ComboBoxExtended : ComboBox
    {
        public static readonly DependencyProperty SelectionChangedCommandProperty =
         DependencyProperty.Register("SelectionChangedCommand",
          typeof(ICommand), typeof(ComboBoxExtended), new PropertyMetadata(null));

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // Nothing runs while no command is bound (the registered default is null), or when
            // CanExecute refuses. The parameter is the control's DataContext, not the newly
            // selected item.
            if (SelectionChangedCommand != null)
            {
                if (SelectionChangedCommand.CanExecute(this.DataContext))
                {
                    SelectionChangedCommand.Execute(this.DataContext);
                }
            }
        }

        public ICommand SelectionChangedCommand
        {
            get { return (ICommand)GetValue(SelectionChangedCommandProperty); }
            set { SetValue(SelectionChangedCommandProperty, value); }
        }
    }
}
