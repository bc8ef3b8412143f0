/*
 * Adapts an execute delegate and an optional enable predicate to the WPF ICommand interface, so a
 * bound button or menu item can run the action and ask whether it may run.
 */
using System;
using System.Windows.Input;
namespace MapInfo.MiPro.Samples
{
    public class DelegateCommand : ICommand
    {
        private readonly Predicate<object> _canExecute;

        private readonly Action<object> _execute;

        public DelegateCommand()
        {
        }

        public DelegateCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate supplied, the command always reports itself as enabled.
            if (_canExecute == null)
            {
                return true;
            }

            return _canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        /// <summary>
        /// Bound controls re-read CanExecute only when this event fires, so call this after any
        /// state the predicate reads has changed; with no subscribers nothing happens.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }
    }
}
