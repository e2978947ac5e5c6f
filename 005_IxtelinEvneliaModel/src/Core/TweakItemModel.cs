/*
 * Pairs an OSVersion with an observable collection of TweakItem, which raises change notifications
 * when items are added or removed.
 */
using Ixtelin.Evnelia.Model.System;
using System.Collections.ObjectModel;

namespace Ixtelin.Evnelia.Model.Core
{
    public class TweakInfomation
    {
        public OSVersion System { get; set; }
        public TweakItems TweakItems { get; set; }

    }

    public class TweakItems : ObservableCollection<TweakItem>
    {

    }
}
