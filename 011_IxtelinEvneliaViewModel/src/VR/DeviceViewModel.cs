/*
 * Wraps a Device together with a flag saying whether it is owned, and raises change notification
 * for both. It also offers a command that opens the device's information link.
 */
using System.Diagnostics;
using System.Windows.Input;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.Services.VR;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.VR;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;
using Ixtelin.WPF.Library.MVVM.Threading;

namespace Ixtelin.Evnelia.ViewModel.VR
{
    public class DeviceViewModel : BaseViewModel
    {
        public const string DevicePropertyName = "Device";
        private Device _device;

        public const string OwnedPropertyName = "Owned";
        private bool _owned;

        RelayCommand _findOutMoreCommand;

        public Device Device
        {
            get
            {
                return _device;
            }
            set
            {
                if (_device == value)
                {
                    return;
                }
                _device = value;
                RaisePropertyChanged(DevicePropertyName);
            }
        }

        public bool Owned
        {
            get
            {
                return _owned;
            }
            set
            {
                if (_owned == value)
                {
                    return;
                }
                _owned = value;
                RaisePropertyChanged(OwnedPropertyName);
            }
        }

        public ICommand FindOutMoreCommand
        {
            get
            {
                return _findOutMoreCommand ?? (_findOutMoreCommand = new RelayCommand(FindOutMore));
            }
        }

        /// <summary>
        /// Starts the device's InfoUrl with the shell's default handler; any failure, including a
        /// null Device or URL, is silently ignored.
        /// </summary>
        private void FindOutMore()
        {
            try
            {
                Process.Start(Device.InfoUrl);

            }catch{}
        }

        /// <summary>
        /// The fields are set directly, so construction raises no property-change notifications.
        /// </summary>
        public DeviceViewModel(Device device, bool owned)
        {
            _device = device;
            _owned = owned;
        }
    }
}
