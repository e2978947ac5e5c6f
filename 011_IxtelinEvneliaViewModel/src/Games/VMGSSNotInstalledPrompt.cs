/*
 * Builds a folder path from the 32-bit Program Files folder (ProgramFiles(x86) on a 64-bit OS,
 * ProgramFiles otherwise) plus the Ixtelin\Ixtelin Services\GSS suffix, and publishes it as a
 * bindable property. A command passes that path to the shell to open it. The constructor sets the
 * path once, and the command reads the property each time it runs, so assigning a new value later
 * changes what is opened.
 */
using System;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.Evnelia.Services;
using System.Diagnostics;

namespace Ixtelin.Evnelia.ViewModel.Games
{
    public class VMGSSNotInstalledPrompt : BaseViewModel
    {
        public const string GSSUninstallFilePathPropertyName = "GSSUninstallFilePath";
        string gssUninstallFilePath;
        RelayCommand openGSSDirectoryCommand;

        public VMGSSNotInstalledPrompt()
        {
		    try
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    // With ProgramFiles(x86) set to C:\Program Files (x86), this gives C:\Program
                    // Files (x86)\Ixtelin\Ixtelin Services\GSS. If the variable is missing,
                    // String.Format treats the null as empty and only the suffix remains.
                    GSSUninstallFilePath = String.Format("{0}{1}", Environment.GetEnvironmentVariable("ProgramFiles(x86)"), @"\Ixtelin\Ixtelin Services\GSS");
                }
                else
                {
                    GSSUninstallFilePath = String.Format("{0}{1}", Environment.GetEnvironmentVariable("ProgramFiles"), @"\Ixtelin\Ixtelin Services\GSS");
                }
            }
            catch (Exception)
            {
            }
        }

        public string GSSUninstallFilePath
        {
            get { return gssUninstallFilePath; }
            set
            {
                // Assigning the same string returns early and raises no notifications.
                if (gssUninstallFilePath == value)
                {
                    return;
                }
                // Changing is raised while the field still holds the old value, and Changed is
                // raised only after the new value is stored.
                RaisePropertyChanging(GSSUninstallFilePathPropertyName);
                gssUninstallFilePath = value;
                RaisePropertyChanged(GSSUninstallFilePathPropertyName);
            }
        }

        public RelayCommand OpenGSSDirectoryCommand
        {
            get
            {
                // The command is created on the first get and cached, so every binding shares one
                // instance.
                return openGSSDirectoryCommand ?? (openGSSDirectoryCommand = new RelayCommand(ExecuteOpenGSSDirectoryCommand, CanExecuteOpenGSSDirectoryCommand));
            }
        }

        void ExecuteOpenGSSDirectoryCommand()
        {
            try
            {
                // The shell opens a folder path in its default handler. Any exception, such as for
                // a folder that does not exist, is caught and dropped, so the command does not
                // throw to the UI.
                Process.Start(GSSUninstallFilePath);
            }
            catch (Exception)
            {
            }
        }

        bool CanExecuteOpenGSSDirectoryCommand()
        {
            // The command is always enabled; the try block around the open call handles a bad
            // path.
            return true;
        }
    }
}
