/*
 * Drop-down selector whose popup shows the Devices list in a DataGrid, sorted and grouped by
 * device type, with a check box that selects or clears every row. Changes in the grid update the
 * check box and the Description text at once. SelectedDevices is rewritten, and SelectionChanged
 * raised, only when the popup closes. Writes to Devices or SelectedDevices flow back into the
 * grid. The flags _innerChangeView and _innerChangeSelectedDevices stop these paths from
 * re-entering one another. Nothing runs until OnApplyTemplate has found all four template parts.
 */
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.VR;
using Ixtelin.Evnelia.Toolkit.Controls;
using Ixtelin.Evnelia.ViewModel.VR;
using Ixtelin.VR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Ixtelin.Evnelia.View.VR.Controls
{
    public class DeviceSelector : Control
    {
        /// <summary>
        /// Template part names, looked up by GetTemplateChild in OnApplyTemplate.
        /// </summary>
        public const string Part_Popup = "Part_Popup";

        /// <summary>
        /// 表示设备DataGrid
        /// </summary>
        private DataGrid _part_devices;

        /// <summary>
        /// 表示全选
        /// </summary>
        private CheckBox _part_all;

        /// <summary>
        /// 表示一个弹出对话框
        /// </summary>
        private Popup _part_popup;

        /// <summary>
        /// 表示"推荐设备"
        /// </summary>
        private Button _part_suggestVRDevice;

        public const string Part_All = "Part_All";

        public const string Part_Devices = "Part_Devices";

        public const string Part_SuggestVRDevice = "Part_SuggestVRDevice";

        public static readonly DependencyProperty DevicesProperty;

        /// <summary>
        /// Description is read-only to callers. Only RefreshDescription writes it, through this
        /// key.
        /// </summary>
        public static readonly DependencyPropertyKey DescriptionPropertyKey;

        public static readonly DependencyProperty DescriptionProperty;

        public static readonly DependencyProperty SelectedDevicesProperty;

        public static readonly DependencyProperty IsPopupOpenProperty;

        public static readonly DependencyProperty SuggestVRDeviceCommandProperty;

        /// <summary>
        /// 内部是否正在修改视图
        /// </summary>
        private bool _innerChangeView;

        /// <summary>
        /// 内部是否正在修改选择的设备
        /// </summary>
        private bool _innerChangeSelectedDevices;

        static DeviceSelector()
        {
            DevicesProperty = DependencyProperty.Register("Devices", typeof(IEnumerable<Device>), typeof(DeviceSelector), new PropertyMetadata(null, new PropertyChangedCallback(DevicesChanged)));

            DescriptionPropertyKey = DependencyProperty.RegisterReadOnly("Description", typeof(string), typeof(DeviceSelector), new PropertyMetadata(null));
            DescriptionProperty = DescriptionPropertyKey.DependencyProperty;

            SelectedDevicesProperty = DependencyProperty.Register("SelectedDevices", typeof(IList<Device>), typeof(DeviceSelector), new PropertyMetadata(null, SelectedDevicesChanged));
            IsPopupOpenProperty = DependencyProperty.Register("IsPopupOpen", typeof(bool), typeof(DeviceSelector), new PropertyMetadata(false, new PropertyChangedCallback(IsPopupOpenChanged)));
            SuggestVRDeviceCommandProperty = DependencyProperty.Register("SuggestVRDeviceCommand", typeof(ICommand), typeof(DeviceSelector), new PropertyMetadata(null));

            // Makes the theme style keyed to this type supply the template that OnApplyTemplate
            // reads the parts from.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DeviceSelector), new FrameworkPropertyMetadata(typeof(DeviceSelector)));
        }

        public DeviceSelector()
        {
            this.KeyDown += new KeyEventHandler(DeviceSelector_KeyDown);
            this.MouseDown += new MouseButtonEventHandler(DeviceSelector_MouseDown);
            this.MouseLeave += new MouseEventHandler(DeviceSelector_MouseLeave);
            this.PreviewLostKeyboardFocus += DeviceSelector_PreviewLostKeyboardFocus;
            this.LostKeyboardFocus += DeviceSelector_LostKeyboardFocus;
            // Recomputes Description when TextManager raises its refresh, because the all-selected
            // text comes from a string resource.
            TextManager.Default.AddRefreshHandler(OnLanguageChanged);
        }

        /// <summary>
        /// 设备列表
        /// </summary>
        public IEnumerable<Device> Devices
        {
            get { return (IEnumerable<Device>)GetValue(DevicesProperty); }
            set { SetValue(DevicesProperty, value); }
        }

        /// <summary>
        /// 一旦设备改变，则对应刷新
        /// </summary>
        private static void DevicesChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            var @this = (DeviceSelector)dObj;

            @this.OnDevicesChanged(e.OldValue as IEnumerable<Device>, e.NewValue as IEnumerable<Device>);
        }

        /// <summary>
        /// 一旦设备改变，刷新
        /// </summary>
        private void OnDevicesChanged(IEnumerable<Device> oldValue, IEnumerable<Device> newValue)
        {
            // Both the old and new values are ignored; the grid is always rebuilt from the current
            // Devices.
            FillDevices();
        }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            private set { this.SetValue(DescriptionPropertyKey, value); }
        }

        /// <summary>
        /// 选择的设备
        /// </summary>
        public IList<Device> SelectedDevices
        {
            get { return (IList<Device>)GetValue(SelectedDevicesProperty); }
            set { SetValue(SelectedDevicesProperty, value); }
        }

        /// <summary>
        /// 一旦选择的设备改变，则对应刷新
        /// </summary>
        private static void SelectedDevicesChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            var @this = (DeviceSelector)dObj;

            @this.OnSelectedDevicesChanged(e.OldValue as IList<Device>, e.NewValue as IList<Device>);
        }

        /// <summary>
        /// 一旦选择的设备改变，刷新
        /// </summary>
        private void OnSelectedDevicesChanged(IList<Device> oldValue, IList<Device> newValue)
        {
            // Pushes the new list into the grid rows and the description. This returns early when
            // the write came from RefreshSelectedDevices.
            SetSelectedDevicesView();
        }

        /// <summary>
        /// 一旦选择的设备改变，则触发
        /// </summary>
        public event EventHandler SelectionChanged;
        private void NotifyOfSelectionChanged()
        {
            if (SelectionChanged != null) SelectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// PopupControl弹出
        /// </summary>
        public bool IsPopupOpen
        {
            get { return (bool)GetValue(IsPopupOpenProperty); }
            set { SetValue(IsPopupOpenProperty, value); }
        }

        /// <summary>
        /// 弹出状态改变
        /// </summary>
        private static void IsPopupOpenChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            var @this = (DeviceSelector)dObj;

            @this.OnIsPopupOpenChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// 弹出状态改变，刷新
        /// </summary>
        private void OnIsPopupOpenChanged(bool oldValue, bool newValue)
        {
            // Open or close changes made before the template is applied do nothing.
            if (!IsPartsLoaded()) return;

            if (newValue)
            {
                // Subtree capture sends clicks outside the control to DeviceSelector_MouseDown,
                // which closes the popup. Focus is needed so the key and focus-loss handlers
                // receive input.
                Mouse.Capture(this, CaptureMode.SubTree);
                Focus();
            }
            else
            {
                ReleaseMouseCapture();

                // Closing is the only point where the grid selection is committed to
                // SelectedDevices and SelectionChanged may be raised.
                RefreshSelectedDevices(true);
            }
        }

        /// <summary>
        /// 推荐设备的命令
        /// </summary>
        public ICommand SuggestVRDeviceCommand
        {
            get { return (ICommand)GetValue(SuggestVRDeviceCommandProperty); }
            set { SetValue(SuggestVRDeviceCommandProperty, value); }
        }

        /// <summary>
        /// The template must provide all four named parts with these types before the handlers
        /// below are attached.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // 先取得组件
            _part_all = this.GetTemplateChild(Part_All) as CheckBox;
            _part_devices = this.GetTemplateChild(Part_Devices) as DataGrid;
            _part_popup = this.GetTemplateChild(Part_Popup) as Popup;
            _part_suggestVRDevice = this.GetTemplateChild(Part_SuggestVRDevice) as Button;

            // 再挂载事件
            _part_all.Checked += new RoutedEventHandler(_part_all_Checked);
            _part_all.Unchecked += new RoutedEventHandler(_part_all_Unchecked);
            _part_devices.SelectionChanged += new SelectionChangedEventHandler(_part_devices_SelectionChanged);
            // Rows exist only after the grid loads, so the selection from SelectedDevices is
            // applied again at that point.
            _part_devices.Loaded += new RoutedEventHandler(_part_devices_Loaded);
            _part_popup.MouseDown += new MouseButtonEventHandler(_part_popup_MouseDown);
            _part_suggestVRDevice.Click += new RoutedEventHandler(_part_suggestVRDevice_Click);

            FillDevices();
        }


        private void _part_devices_Loaded(object sender, RoutedEventArgs e)
        {
            SetSelectedDevicesView();
        }

        private void _part_devices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // While SelectAll or FillDevices holds _innerChangeView, SetAllStatus returns early,
            // but the description is still refreshed from the grid.
            SetAllStatus();

            RefreshDescription(true);
        }

        private void _part_all_Unchecked(object sender, RoutedEventArgs e)
        {
            SelectAll(true);
        }

        private void _part_all_Checked(object sender, RoutedEventArgs e)
        {
            // The inverse flag is false here, so checking selects every row and unchecking clears
            // them.
            SelectAll(false);
        }

        private void DeviceSelector_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (IsPopupOpen)
            {
                // While the popup is open, marking this handled keeps keyboard focus from leaving
                // the control.
                e.Handled = true;
            }
        }

        private void DeviceSelector_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (IsPopupOpen)
            {
                ReleaseMouseCapture();
                // If focus leaves anyway, the popup is closed, which also commits the selection.
                IsPopupOpen = false;
            }
        }

        private void DeviceSelector_KeyDown(object sender, KeyEventArgs e)
        {
            // Return and Space toggle the popup, and Escape closes it.
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                IsPopupOpen = !IsPopupOpen;
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                IsPopupOpen = false;
                e.Handled = true;
            }

            // While the popup is open, every key is marked handled so it stops at this control.
            if (IsPopupOpen)
            {
                e.Handled = true;
            }
        }

        private void DeviceSelector_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The pointer position is taken relative to the popup part and tested against a
            // rectangle the size of this control. Inside, a left press toggles the popup; anywhere
            // else closes it.
            Point point = Mouse.GetPosition(_part_popup);
            Rect rectangle = new Rect(this.RenderSize);
            if (rectangle.Contains(point))
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    IsPopupOpen = !IsPopupOpen;
                }
            }
            else
            {
                IsPopupOpen = false;
            }
            e.Handled = true;
        }

        private void DeviceSelector_MouseLeave(object sender, MouseEventArgs e)
        {
            if (IsPopupOpen)
            {
                // Subtree capture is taken again while open, so a later click outside still
                // reaches this control.
                Mouse.Capture(this, CaptureMode.SubTree);
            }
        }

        private void _part_popup_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marks clicks inside the popup handled so they do not reach the control's own
            // MouseDown handler, which would toggle or close the popup.
            e.Handled = true;
        }

        private void _part_suggestVRDevice_Click(object sender, RoutedEventArgs e)
        {
            // Closing through IsPopupOpen commits the current selection, as any other close does.
            IsPopupOpen = false;
        }

        private void OnLanguageChanged(object sender, EventArgs e)
        {
            RefreshDescription(true);
        }

        /// <summary>
        /// 填充设备
        /// </summary>
        private void FillDevices()
        {
            // The guard flag is saved and restored rather than cleared, so a nested call leaves an
            // outer caller's flag in place.
            if (!IsPartsLoaded()) return;
            if (_innerChangeView) return;

            var oldValue = _innerChangeView;
            _innerChangeView = true;

            var devices = Devices;
            if (devices == null)
                _part_devices.ItemsSource = null;
            else
            {
                var vrService = VRService.Default;
                var source = new CollectionViewSource();
                // OrderBy is stable, so the second call becomes the main key and name breaks ties.
                // For example, Zeta(type index 0), Alpha(type index 1) and Beta(type index 0) come
                // out as Beta, Zeta, Alpha.
                source.Source = devices.OrderBy(p => p.Name).OrderBy(p => vrService.GetDeviceTypeIndexByID(p.TypeID));

                // Rows are grouped by TypeID over the already sorted sequence, so groups keep the
                // order of the type index.
                source.GroupDescriptions.Add(new PropertyGroupDescription("TypeID"));

                _part_devices.ItemsSource = source.View;

                // The new view starts with no rows selected. Because the flag is set, the
                // resulting grid SelectionChanged skips SetAllStatus.
                _part_devices.UnselectAll();
            }

            _innerChangeView = oldValue;

            SetSelectedDevicesView();
        }

        /// <summary>
        /// 全选/全反选。inverse为true代表反选
        /// </summary>
        private void SelectAll(bool inverse)
        {
            if (!IsPartsLoaded()) return;
            if (_innerChangeView) return;

            // The flag keeps SetAllStatus from rewriting the check box in the middle of the check
            // box's own Checked or Unchecked event.
            var oldValue = _innerChangeView;
            _innerChangeView = true;

            if (inverse)
            {
                _part_devices.UnselectAll();
            }
            else
            {
                _part_devices.SelectAll();
            }

            _innerChangeView = oldValue;
        }

        /// <summary>
        /// 设置选择的状态
        /// </summary>
        private void SetAllStatus()
        {
            if (!IsPartsLoaded()) return;
            if (_innerChangeView) return;

            var oldValue = _innerChangeView;
            _innerChangeView = true;

            // An empty grid counts as both empty and all-selected. Testing empty first leaves the
            // box unchecked when there are no rows.
            if (IsDataGridSelectedEmpty(_part_devices))
            {
                _part_all.IsChecked = false;
            }
            else if (IsDataGridSelectedAll(_part_devices))
            {
                _part_all.IsChecked = true;
            }
            else
            {
                _part_all.IsChecked = false;
            }

            _innerChangeView = oldValue;
        }

        /// <summary>
        /// 刷新选择的设备
        /// </summary>
        private void RefreshSelectedDevices(bool notifyChange)
        {
            if (!IsPartsLoaded()) return;
            // The flag is held while SelectedDevices is written so that its change callback,
            // SetSelectedDevicesView, returns without touching the grid.
            if (_innerChangeSelectedDevices) return;

            var oldValue = _innerChangeSelectedDevices;
            _innerChangeSelectedDevices = true;

            var oldDevices = SelectedDevices;
            var newDevices = InnerGetSelectedDevices();
            SelectedDevices = newDevices;
            if (notifyChange)
            {
                // A previous value of null followed by an empty selection raises nothing; null
                // followed by any devices raises the event.
                if (oldDevices == null)
                {
                    if (newDevices.Count > 0)
                        NotifyOfSelectionChanged();
                }
                // 只有在Items数量发生了改变的时候才Notify
                else if (oldDevices.Count != newDevices.Count)
                {
                    NotifyOfSelectionChanged();
                }
                // 判断设备有没有被修改，如果有一个不相同则说明有改变
                else
                {
                    // Lists of equal length are compared by reference, position by position. For
                    // example, old [A, B] and new [A, C] differ at index 1, so the event fires
                    // once.
                    for (int i = 0; i < oldDevices.Count; i++)
                    {
                        if (oldDevices[i] != newDevices[i])
                        {
                            NotifyOfSelectionChanged();
                            break;
                        }
                    }
                }
            }

            _innerChangeSelectedDevices = oldValue;
        }


        /// <summary>
        /// 设置选择的设备
        /// </summary>
        private void SetSelectedDevicesView()
        {
            if (!IsPartsLoaded()) return;
            if (_innerChangeSelectedDevices) return;
            if (_innerChangeView) return;

            // The description is refreshed even before the grid has loaded. Row selection waits
            // for _part_devices_Loaded.
            RefreshDescription(false);

            if (!_part_devices.IsLoaded) return;

            var oldValue = _innerChangeView;
            _innerChangeView = true;

            try
            {
                var selectedDevices = SelectedDevices;
                var devices = Devices;
                // Returns inside the try still restore the flag in the finally block.
                if (devices == null || !devices.Any()) return;

                // 无内容被选择
                if (selectedDevices == null || selectedDevices.Count == 0)
                {
                    _part_devices.UnselectAll();
                    _part_all.IsChecked = false;
                    return;
                }

                // 全部被选中
                if (selectedDevices.Count == devices.Count())
                {
                    _part_devices.SelectAll();
                    _part_all.IsChecked = true;
                    return;
                }

                _part_all.IsChecked = false;
                _part_devices.UnselectAll();
                // ContainerFromItem returns null for items that have no generated row. Those items
                // are skipped.
                var ig = _part_devices.ItemContainerGenerator;
                foreach (var device in devices)
                {
                    // 是否需要选中
                    if (selectedDevices.Any(p => p.ID == device.ID))
                    {
                        var row = ig.ContainerFromItem(device) as DataGridRow;
                        if (row != null)
                            row.IsSelected = true;
                    }
                }
            }
            finally { _innerChangeView = oldValue; }
        }

        /// <summary>
        /// 刷新描述
        /// </summary>
        /// <param name="isBasedOnView">
        /// 如果为True，代表是用户操作DataGrid而导致的刷新
        /// 如果为False，代表SelectedDevices的属性发生了修改
        /// </param>
        private void RefreshDescription(bool isBasedOnView)
        {
            if (!IsPartsLoaded()) return;

            var devices = new List<Device>();

            bool isAll = false;

            if (isBasedOnView)
            {
                // From the grid, both none and all selected show the all-selected text.
                if (IsDataGridSelectedAll(_part_devices) || IsDataGridSelectedEmpty(_part_devices))
                {
                    isAll = true;
                }
                else
                {
                    devices = InnerGetSelectedDevices();
                }
            }
            else
            {
                // A null SelectedDevices becomes an empty list, which also counts as all.
                devices = new List<Device>(SelectedDevices ?? new Device[] { });

                // 如果Devices的数量和selectedDevices的数量相同，则说明是全选
                var allDevices = Devices;
                if (devices.Count == 0 || (allDevices != null && allDevices.Count() == devices.Count))
                    isAll = true;
            }


            if (isAll)
            {
                Description = UtilityHelper.GetStringResources("SelectAll_normal");
            }
            else
            {
                var vrService = VRService.Default;
                var sb = new StringBuilder();
                // The two orderby clauses sort by type index and then by name within a type, as in
                // FillDevices. The groups then keep that order.
                var query3 = from p in devices
                             orderby p.Name
                             orderby vrService.GetDeviceTypeIndexByID(p.TypeID)
                             group p by p.TypeID;

                foreach (var group in query3)
                {
                    foreach (var device in group)
                    {
                        sb.Append(device.Name);
                        sb.Append(", ");
                    }
                    // Names within a type are joined with ", " and types with " + ". For example,
                    // A and B of one type and C of another give "A, B + C" once the trailing
                    // separators are removed.
                    if (group.Any())
                        sb.Remove(sb.Length - 2, 2);

                    sb.Append(" + ");
                }

                // Drops the last " + ". The length check keeps an empty builder from being
                // trimmed.
                if (sb.Length > 3)
                    sb.Remove(sb.Length - 3, 3);

                Description = sb.ToString();
            }
        }

        /// <summary>
        /// 内部获取选中的设备
        /// </summary>
        private List<Device> InnerGetSelectedDevices()
        {
            var selectedDevices = new List<Device>();
            if (_part_devices.SelectedItems != null)
            {
                // Each selected item is cast to Device, in the grid's SelectedItems order. That
                // order is what RefreshSelectedDevices compares by position.
                foreach (var selectedDevice in _part_devices.SelectedItems)
                {
                    selectedDevices.Add((Device)selectedDevice);
                }
            }
            return selectedDevices;
        }


        /// <summary>
        /// 判断组件是否加载
        /// </summary>
        /// <returns></returns>
        private bool IsPartsLoaded()
        {
            // Every view method depends on all four parts being present.
            return _part_all != null && _part_devices != null && _part_popup != null && _part_suggestVRDevice != null;
        }

        /// <summary>
        /// 判断一个DataGrid的SelectedItems是否全选
        /// </summary>
        /// <param name="dg"></param>
        /// <returns></returns>
        private bool IsDataGridSelectedAll(DataGrid dg)
        {
            // A grid with no items counts as fully selected.
            if (dg.Items == null || dg.Items.Count == 0) return true;

            if (dg.SelectedItems == null) return false;

            return dg.SelectedItems.Count == dg.Items.Count;
        }

        /// <summary>
        /// 判断一个DataGrid的SelectedItems是否为空
        /// </summary>
        /// <param name="dg"></param>
        /// <returns></returns>
        private bool IsDataGridSelectedEmpty(DataGrid dg)
        {
            // A grid with no items also counts as empty.
            if (dg.Items == null || dg.Items.Count == 0) return true;

            if (dg.SelectedItems == null) return true;

            return dg.SelectedItems.Count == 0;
        }
    }
}
