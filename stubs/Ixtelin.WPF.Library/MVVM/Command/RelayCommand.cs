// Stand-in for Ixtelin.WPF.Library's RelayCommand: MvvmLight's non-WPF RelayCommand (runs under Mono), keeping the delegates' targets alive
// so that commands built from lambdas keep working after a garbage collection. Like a WPF RelayCommand, a handler of CanExecuteChanged
// is also hooked to CommandManager.RequerySuggested, so a bound control re-queries CanExecute when WPF suggests it; where WPF can't load
// (Mono), only RaiseCanExecuteChanged raises it.
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Ixtelin.WPF.Library.MVVM.Command
{
    public class RelayCommand : GalaSoft.MvvmLight.Command.RelayCommand, ICommand
    {
        public RelayCommand(Action execute)
            : base(execute, true)
        {
        }

        public RelayCommand(Action execute, Func<bool> canExecute)
            : base(execute, canExecute, true)
        {
        }

        event EventHandler ICommand.CanExecuteChanged
        {
            add
            {
                CanExecuteChanged += value;
                RequerySuggested.Add(value);
            }
            remove
            {
                CanExecuteChanged -= value;
                RequerySuggested.Remove(value);
            }
        }
    }

    public class RelayCommand<T> : GalaSoft.MvvmLight.Command.RelayCommand<T>, ICommand
    {
        public RelayCommand(Action<T> execute)
            : base(execute, true)
        {
        }

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute)
            : base(execute, canExecute, true)
        {
        }

        event EventHandler ICommand.CanExecuteChanged
        {
            add
            {
                CanExecuteChanged += value;
                RequerySuggested.Add(value);
            }
            remove
            {
                CanExecuteChanged -= value;
                RequerySuggested.Remove(value);
            }
        }
    }

    /// <summary>
    /// CommandManager.RequerySuggested (PresentationCore), touched only in a method of its own so that a runtime without
    /// WPF fails there once, and is then left alone.
    /// </summary>
    internal static class RequerySuggested
    {
        private static bool _isUnavailable;

        public static void Add(EventHandler handler)
        {
            Change(handler, true);
        }

        public static void Remove(EventHandler handler)
        {
            Change(handler, false);
        }

        private static void Change(EventHandler handler, bool add)
        {
            if (_isUnavailable || handler == null)
            {
                return;
            }
            try
            {
                ChangeCommandManager(handler, add);
            }
            catch (Exception)
            {
                _isUnavailable = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ChangeCommandManager(EventHandler handler, bool add)
        {
            if (add)
            {
                CommandManager.RequerySuggested += handler;
            }
            else
            {
                CommandManager.RequerySuggested -= handler;
            }
        }
    }
}
