/*
 * Moves keyboard focus between a game list box and a browser button. On load it focuses the first
 * list item after a delay and re-runs that step whenever the list's items change. Pressing Up on
 * the top row sends focus to the browser button, and an empty list also sends focus there.
 */
using Ixtelin.Evnelia.Services.WindowsSystem;
using Ixtelin.Evnelia.Toolkit.Behaviors;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixtelin.Evnelia.View.Games
{
    public partial class AddGameView : UserControl
    {
        public AddGameView()
            : base()
        {
            InitializeComponent();
            Loaded += this.AddGameView_Loaded;

            AddGameView_Game_ListBox.KeyDown += (ks, ke) =>
                {
                    ListBox lb = (ks as ListBox);

                    if (ke.Key == Key.Up)
                    {
                        // Both indices start at -1, so focus moves only if the helper reports row
                        // 0.
                        int rowInd, colInd;
                        rowInd = colInd = -1;

                        ListBoxItem iSelectedItem = Keyboard.FocusedElement as ListBoxItem;

                        Ixtelin.Evnelia.Services.WindowsSystem.VisualUtilities.GetPositionOfContainer(iSelectedItem, lb, ref rowInd, ref colInd);

                        if (rowInd == 0)
                        {
                            //Focus Browser Button
                            NavigationProxy.Navigate(AddGameView_Browser_Button, true);
                        }
                    }
                };
        }

        private void AddGameView_Loaded(object sender, RoutedEventArgs e)
        {
            // The first focus attempt is deferred through the delayer. The handler is detached
            // before being attached so that repeated Loaded events leave a single subscription.
            DelayOperation.CreateDelayer(Focus_1stListBoxItem, 500).Begin();

            ((INotifyCollectionChanged)AddGameView_Game_ListBox.Items).CollectionChanged -= AddGameView_Game_ListBox_Items_CollectionChanged;
            ((INotifyCollectionChanged)AddGameView_Game_ListBox.Items).CollectionChanged += AddGameView_Game_ListBox_Items_CollectionChanged;
        }

        /// <summary>
        /// Any change to the items, including a clear, resets focus through the same routine.
        /// </summary>
        private void AddGameView_Game_ListBox_Items_CollectionChanged(object cs, NotifyCollectionChangedEventArgs ce)
        {
            Focus_1stListBoxItem();
        }

        void Focus_1stListBoxItem()
        {
            ListBox launchItems_listbox = AddGameView_Game_ListBox;

            //If there are no launch items, focus the browser button.
            if (launchItems_listbox.Items.Count == 0)
            {
                NavigationProxy.Navigate(AddGameView_Browser_Button, true);
                return;
            }

            // ContainerFromIndex returns null until WPF has generated the item's container, so the
            // routine quietly gives up in that case.
            ListBoxItem listBoxItem_UI = launchItems_listbox.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
            if (listBoxItem_UI == null)
                return;

            NavigationProxy.Navigate(listBoxItem_UI, true);

            listBoxItem_UI.IsSelected = true;
        }
    }
}
