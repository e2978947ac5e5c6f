// Stand-in for Ixtelin.WPF.Library's RelayCommand: MvvmLight's non-WPF RelayCommand (runs under Mono), keeping the delegates' targets alive
// so that commands built from lambdas keep working after a garbage collection.
using System;

namespace Ixtelin.WPF.Library.MVVM.Command
{
    public class RelayCommand : GalaSoft.MvvmLight.Command.RelayCommand
    {
        public RelayCommand(Action execute)
            : base(execute, true)
        {
        }

        public RelayCommand(Action execute, Func<bool> canExecute)
            : base(execute, canExecute, true)
        {
        }
    }

    public class RelayCommand<T> : GalaSoft.MvvmLight.Command.RelayCommand<T>
    {
        public RelayCommand(Action<T> execute)
            : base(execute, true)
        {
        }

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute)
            : base(execute, canExecute, true)
        {
        }
    }
}
