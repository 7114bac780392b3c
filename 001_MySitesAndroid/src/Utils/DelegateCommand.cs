using System;
using System.Threading;
using System.Windows.Input;
using Android.App;

namespace MySites.Android.Utils
{
    /// <summary>
    /// A command over delegates; with no predicate it can always run.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public DelegateCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        /// <summary>
        /// Handlers update views and menus, so they are raised on the UI thread: at once when
        /// called there, otherwise queued to it.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            var uiContext = Application.SynchronizationContext;
            if (SynchronizationContext.Current == uiContext)
            {
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                uiContext.Post(_ => CanExecuteChanged?.Invoke(this, EventArgs.Empty), null);
            }
        }
    }
}
