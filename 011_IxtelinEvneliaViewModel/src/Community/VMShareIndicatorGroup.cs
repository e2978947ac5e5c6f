using System.Collections.ObjectModel;
using System.Linq;
using Ixtelin.Evnelia.Model.Community;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Threading;

namespace Ixtelin.Evnelia.ViewModel.Community
{
    /// <summary>
    /// The shares running in the background (ShareIndicatorGroupView): an item joins when its indicator is hidden and
    /// leaves when its upload ends. Logging out of a network cancels its shares.
    /// </summary>
    public class VMShareIndicatorGroup : BaseViewModel
    {
        public ObservableCollection<VMShareIndicatorItemBase> SharingndicatorItems { get; private set; }

        public VMShareIndicatorGroup()
        {
            SharingndicatorItems = new ObservableCollection<VMShareIndicatorItemBase>();
        }

        public void Add(VMShareIndicatorItemBase item)
        {
            DispatcherHelper.Invoke(() =>
            {
                if (!SharingndicatorItems.Contains(item))
                    SharingndicatorItems.Add(item);
            });
        }

        public void Remove(VMShareIndicatorItemBase item)
        {
            DispatcherHelper.Invoke(() => SharingndicatorItems.Remove(item));
        }

        /// <summary>Cancels the background shares of one network, or all of them.</summary>
        public void CancelBackgroundSharingAction(CancelBackgrounShareType type)
        {
            foreach (var item in SharingndicatorItems.ToList())
            {
                if (type == CancelBackgrounShareType.Cancel_All || item.ShareKind == type)
                {
                    item.CancelShareCommand.Execute(null);
                }
            }
        }
    }
}
