/*
 * Each public property passes its CommandId to EnsureCommand, which creates a RoutedUICommand on
 * first request, stores it in a static array indexed by that id and returns the stored instance
 * afterwards, so every caller shares one object per command. GetPropertyName supplies the string
 * used as both the command's name and its text, with AppCommands as the owner type. The Last enum
 * value sizes the array and bounds the range check. Adding a command therefore needs an enum value
 * placed before Last, a matching case in GetPropertyName and a property that calls EnsureCommand.
 */
namespace Ixtelin.Evnelia.Model.System
{
    using global::System;
    using global::System.Runtime;
    using global::System.Windows.Input;

    public static class AppCommands
    {
        public static RoutedUICommand CloseWithTip
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return AppCommands.EnsureCommand(AppCommands.CommandId.CloseWithTip);
            }
        }

        public static RoutedUICommand Hide
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return AppCommands.EnsureCommand(AppCommands.CommandId.Hide);
            }
        }
        public static RoutedUICommand Maximize
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return AppCommands.EnsureCommand(AppCommands.CommandId.Maximize);
            }
        }
        public static RoutedUICommand Minimize
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return AppCommands.EnsureCommand(AppCommands.CommandId.Minimize);
            }
        }
        public static RoutedUICommand Normal
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return AppCommands.EnsureCommand(AppCommands.CommandId.Normal);
            }
        }
        public static RoutedUICommand Show
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return AppCommands.EnsureCommand(AppCommands.CommandId.Show);
            }
        }

        /// <summary>
        /// Length is 8 because Last is 8, giving one slot per command id 0 through 7; each slot
        /// stays null until its command is first requested.
        /// </summary>
        private static RoutedUICommand[] _internalCommands = new RoutedUICommand[(int) CommandId.Last];
        
        private static RoutedUICommand EnsureCommand(CommandId idCommand)
        {
            // Ids outside 0 to 7 skip creation and return null instead of throwing; for example
            // Last (8) would index past the array's end.
            if ((idCommand >= 0) && (idCommand < CommandId.Last))
            {
                // The null check and the store happen inside one lock, so two threads asking for
                // the same command at once cannot each build and keep a separate instance.
                lock (_internalCommands.SyncRoot)
                {
                    if (_internalCommands[(int)idCommand] == null)
                    {
                        string name = GetPropertyName(idCommand);
                        // The text shown for a command is always the same string as its name; no
                        // lookup replaces it.
                        string localized = name;
                        RoutedUICommand command = new RoutedUICommand(name, localized, typeof(AppCommands));
                        _internalCommands[(int)idCommand] = command;
                    }
                }
                // Reading after the lock is released works because a filled slot is never
                // overwritten; only a null slot is assigned.
                return _internalCommands[(int)idCommand];
            }
            return null;
        }

        private static string GetPropertyName(CommandId commandId)
        {
            // An id with no case below returns an empty string, but every id from 0 to 7 has a
            // case.
            string result = string.Empty;
            switch (commandId)
            {
                case CommandId.Normal:
                    result = "Normal";
                    break;
                case CommandId.Minimize:
                    result = "Minimize";
                    break;
                case CommandId.Maximize:
                    result = "Maximize";
                    break;
                case CommandId.Show:
                    result = "Show";
                    break;
                case CommandId.Hide:
                    result = "Hide";
                    break;
                case CommandId.Close:
                    result = "Close";
                    break;
                case CommandId.CloseWithTip:
                    result = "CloseWithTip";
                    break;
                case CommandId.NotACommand:
                    result = "NotACommand";
                    break;
            }
            return result;
        }

        public static RoutedUICommand Close
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return EnsureCommand(CommandId.Close); }
        }

        /// <summary>
        /// Despite its name, this is an ordinary RoutedUICommand created and cached the same way as
        /// the others.
        /// </summary>
        public static RoutedUICommand NotACommand
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return EnsureCommand(CommandId.NotACommand); }
        }

        private enum CommandId
        {
            Normal = 0,
            Minimize = 1,
            Maximize = 2,
            Show = 3,
            Hide = 4,
            Close = 5,
            CloseWithTip = 6,
            NotACommand = 7,
            /// <summary>
            /// Last is a count used for sizing and bounds checking, not a command; it has no
            /// property and no name.
            /// </summary>
            Last = 8
        }
    }
}
