/*
 * A ComboBox whose drop-down is a marking menu for one Game. Opening the drop-down copies the
 * game's interest and ownership into IsNotLike and IsOwned, and the template's check boxes toggle
 * only those properties. On close, the control compares them with the game and, only if one
 * differs, sends SetMarkCommand a SetGameMarkCommandParameter; the game itself is never written
 * here. A button part runs GoOwnedPageCommand. OnApplyTemplate must run first to find the parts
 * and hook their events; a missing part just loses its behaviour.
 */
using System;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.ViewModel.GameStore;

namespace Ixtelin.Evnelia.View.GameStore.Controls
{
    //
    // 摘要:
    //     游戏拥有标记菜单
    //
    // Required template parts:
    //     - PART_GoOwnedPageButton
    //
    //     - PART_IsNotLikeCheckBox
    //
    //     - PART_IsOwnedCheckBox
    [TemplatePart(Name = PART_GoOwnedPageButtonName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = PART_IsNotLikeCheckBoxName, Type = typeof(CheckBox))]
    [TemplatePart(Name = PART_IsOwnedCheckBoxName, Type = typeof(CheckBox))]
    public class GameOwnedMenu : System.Windows.Controls.ComboBox
    {
        /// <summary>
        /// OnApplyTemplate looks parts up by these names and casts by type, so a part with the
        /// wrong name or type is ignored.
        /// </summary>
        public const string PART_GoOwnedPageButtonName = "PART_GoOwnedPageButton";
        public const string PART_IsNotLikeCheckBoxName = "PART_IsNotLikeCheckBox";
        public const string PART_IsOwnedCheckBoxName = "PART_IsOwnedCheckBox";

        /// <summary>
        /// Found under the name PART_Popup, which has no constant or TemplatePart entry here.
        /// </summary>
        private Popup _part_popup = null;
        private ButtonBase _part_goOwnedPageButton = null;
        private CheckBox _part_isNotLikeCheckBox = null;
        private CheckBox _part_isOwnedCheckBox = null;

        static GameOwnedMenu()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GameOwnedMenu), new FrameworkPropertyMetadata(typeof(GameOwnedMenu)));
        }

        //
        // 摘要:
        //     被标记游戏数据模型
        public static readonly DependencyProperty GameProperty = DependencyProperty.Register("Game", typeof(Game), typeof(GameOwnedMenu), new PropertyMetadata(null, GameChanged));

        //
        // 摘要:
        //     被标记游戏数据模型
        public Game Game
        {
            get { return (Game)GetValue(GameProperty); }
            set { SetValue(GameProperty, value); }
        }

        /// <summary>
        /// Nothing happens on a Game change: the mark is read from Game only when the drop-down
        /// opens. On close, the working values are compared with whatever Game is current then.
        /// </summary>
        private static void GameChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GameOwnedMenu)obj).OnGameChanged((Game)e.NewValue, (Game)e.OldValue);
        }

        //
        // 摘要:
        //     触发 System.Windows.DependencyProperty.Changed
        //     事件
        protected virtual void OnGameChanged(Game newValue, Game oldValue)
        {
        }

        //
        // 摘要:
        //     标识「是否自己不喜欢游戏」属性
        public static readonly DependencyProperty IsNotLikeProperty = DependencyProperty.Register("IsNotLike", typeof(bool), typeof(GameOwnedMenu), new PropertyMetadata(false, IsNotLikeChanged));

        //
        // 摘要:
        //     是否自己不喜欢游戏
        public bool IsNotLike
        {
            // While the drop-down is open this holds the opposite of Game.IsUserInterested; it is
            // the working value the not-like check box toggles, not the game's own state.
            get { return (bool)GetValue(IsNotLikeProperty); }
            set { SetValue(IsNotLikeProperty, value); }
        }

        private static void IsNotLikeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GameOwnedMenu)obj).OnIsNotLikeChanged((bool)e.NewValue, (bool)e.OldValue);
        }

        //
        // 摘要:
        //     触发 System.Windows.DependencyProperty.Changed
        //     事件
        protected virtual void OnIsNotLikeChanged(bool newValue, bool oldValue)
        {
        }

        //
        // 摘要:
        //     标识「是否自己拥有游戏」属性
        public static readonly DependencyProperty IsOwnedProperty = DependencyProperty.Register("IsOwned", typeof(bool), typeof(GameOwnedMenu), new PropertyMetadata(false, IsOwnedChanged));

        //
        // 摘要:
        //     是否自己拥有游戏
        public bool IsOwned
        {
            // Working copy of Game.IsUserOwned, loaded when the drop-down opens and toggled by the
            // owned check box.
            get { return (bool)GetValue(IsOwnedProperty); }
            set { SetValue(IsOwnedProperty, value); }
        }

        private static void IsOwnedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GameOwnedMenu)obj).OnIsOwnedChanged((bool)e.NewValue, (bool)e.OldValue);
        }

        //
        // 摘要:
        //     触发 System.Windows.DependencyProperty.Changed
        //     事件
        protected virtual void OnIsOwnedChanged(bool newValue, bool oldValue)
        {
        }

        //
        // 摘要:
        //     标识游戏拥有标记菜单的设定游戏标记属性
        public static readonly DependencyProperty SetMarkCommandProperty = DependencyProperty.Register("SetMarkCommand", typeof(ICommand), typeof(GameOwnedMenu), new PropertyMetadata(null, SetMarkCommandChanged));

        //
        // 摘要:
        //     游戏拥有标记菜单的设定游戏标记属性
        public ICommand SetMarkCommand
        {
            // Runs when the drop-down closes with a changed mark; its parameter is always a new
            // SetGameMarkCommandParameter built from IsNotLike and IsOwned.
            get { return (ICommand)GetValue(SetMarkCommandProperty); }
            set { SetValue(SetMarkCommandProperty, value); }
        }

        private static void SetMarkCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GameOwnedMenu)obj).OnSetMarkCommandChanged((ICommand)e.NewValue, (ICommand)e.OldValue);
        }

        //
        // 摘要:
        //     触发 System.Windows.DependencyProperty.Changed
        //     事件
        protected virtual void OnSetMarkCommandChanged(ICommand newValue, ICommand oldValue)
        {
        }

        //
        // 摘要:
        //     标识「游戏拥有标记菜单的设定游戏标记属性」参数属性
        public static readonly DependencyProperty SetMarkCommandParameterProperty = DependencyProperty.Register("SetMarkCommandParameter", typeof(object), typeof(GameOwnedMenu), new PropertyMetadata(null, SetMarkCommandParameterChanged));

        //
        // 摘要:
        //     游戏拥有标记菜单的设定游戏标记属性
        public object SetMarkCommandParameter
        {
            get { return (object)GetValue(SetMarkCommandParameterProperty); }
            set { SetValue(SetMarkCommandParameterProperty, value); }
        }

        private static void SetMarkCommandParameterChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GameOwnedMenu)obj).OnSetMarkCommandParameterChanged(e.NewValue, e.OldValue);
        }

        //
        // 摘要:
        //     触发 System.Windows.DependencyProperty.Changed
        //     事件
        protected virtual void OnSetMarkCommandParameterChanged(object newValue, object oldValue)
        {
        }

        //
        // 摘要:
        //     标识游戏拥有标记菜单的进入已拥有游戏页属性
        public static readonly DependencyProperty GoOwnedPageCommandProperty = DependencyProperty.Register("GoOwnedPageCommand", typeof(ICommand), typeof(GameOwnedMenu), new PropertyMetadata(null, GoOwnedPageCommandChanged));

        //
        // 摘要:
        //     游戏拥有标记菜单的进入已拥有游戏页属性
        public ICommand GoOwnedPageCommand
        {
            // Run by the go-owned-page button together with GoOwnedPageCommandParameter; a
            // RoutedCommand is routed from this control.
            get { return (ICommand)GetValue(GoOwnedPageCommandProperty); }
            set { SetValue(GoOwnedPageCommandProperty, value); }
        }

        private static void GoOwnedPageCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GameOwnedMenu)obj).OnGoOwnedPageCommandChanged((ICommand)e.NewValue, (ICommand)e.OldValue);
        }

        //
        // 摘要:
        //     触发 System.Windows.DependencyProperty.Changed
        //     事件
        protected virtual void OnGoOwnedPageCommandChanged(ICommand newValue, ICommand oldValue)
        {
        }

        //
        // 摘要:
        //     标识「游戏拥有标记菜单的进入已拥有游戏页」参数属性
        public static readonly DependencyProperty GoOwnedPageCommandParameterProperty = DependencyProperty.Register("GoOwnedPageCommandParameter", typeof(object), typeof(GameOwnedMenu), new PropertyMetadata(null, GoOwnedPageCommandParameterChanged));

        //
        // 摘要:
        //     游戏拥有标记菜单的进入已拥有游戏页属性
        public object GoOwnedPageCommandParameter
        {
            get { return (object)GetValue(GoOwnedPageCommandParameterProperty); }
            set { SetValue(GoOwnedPageCommandParameterProperty, value); }
        }

        private static void GoOwnedPageCommandParameterChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GameOwnedMenu)obj).OnGoOwnedPageCommandParameterChanged(e.NewValue, e.OldValue);
        }

        //
        // 摘要:
        //     触发 System.Windows.DependencyProperty.Changed
        //     事件
        protected virtual void OnGoOwnedPageCommandParameterChanged(object newValue, object oldValue)
        {
        }

        //
        // 摘要:
        //     当在派生类中重写时，在已生成应用程序模板并将其作为可视化树中的元素进行引用时，调用 System.Windows.FrameworkElement.OnApplyTemplate()。
        public override void OnApplyTemplate()
        {
            // The base ComboBox template handling runs before this control adds its own handlers.
            base.OnApplyTemplate();

            // 取得按键部位
            _part_goOwnedPageButton = this.GetTemplateChild(PART_GoOwnedPageButtonName) as ButtonBase;
            // 赋予按键部位行为
            if (_part_goOwnedPageButton != null)
            {
                // Each lookup uses as, so a missing part or one of another type leaves the field
                // null and that feature does nothing.
                _part_goOwnedPageButton.Click += _part_goOwnedPageButton_Click;
            }

            // 取得游戏不喜欢按键部位
            _part_isNotLikeCheckBox = this.GetTemplateChild(PART_IsNotLikeCheckBoxName) as CheckBox;
            // 赋予游戏不喜欢按键部位行为
            if (_part_isNotLikeCheckBox != null)
            {
                // The tunneling Preview event reaches this handler before the CheckBox's own click
                // handling, so the handler can take over the press.
                _part_isNotLikeCheckBox.PreviewMouseLeftButtonDown += _part_isNotLikeCheckBox_PreviewMouseLeftButtonDown;
            }

            // 取得游戏拥有按键部位
            _part_isOwnedCheckBox = this.GetTemplateChild(PART_IsOwnedCheckBoxName) as CheckBox;
            // 赋予游戏拥有按键部位行为
            if (_part_isOwnedCheckBox != null)
            {
                _part_isOwnedCheckBox.PreviewMouseLeftButtonDown += _part_isOwnedCheckBox_PreviewMouseLeftButtonDown;
            }

            // 覆盖下拉菜单的点击响应
            _part_popup = this.GetTemplateChild("PART_Popup") as Popup;

            // Presses and releases inside the drop-down are marked handled by the handlers below,
            // so they stop there instead of routing on to this ComboBox's own mouse handling.
            if (_part_popup != null)
            {
                _part_popup.MouseDown += _part_popup_MouseDown;
                _part_popup.MouseUp += _part_popup_MouseUp;
            }
        }

        private void _part_isOwnedCheckBox_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Toggles the property and marks the press handled, so the CheckBox never toggles
            // itself; its checked state follows only if the template ties it to IsOwned. Example:
            // false becomes true, and a second press makes it false again.
            IsOwned = !IsOwned;
            e.Handled = true;
        }

        private void _part_isNotLikeCheckBox_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Same toggle-and-handle as the owned box, applied to IsNotLike.
            IsNotLike = !IsNotLike;
            e.Handled = true;
        }

        private void _part_popup_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Ends releases inside the drop-down here, matching the press handler below.
            e.Handled = true;
        }

        private void _part_popup_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void _part_goOwnedPageButton_Click(object sender, RoutedEventArgs e)
        {
            ICommand cmd = GoOwnedPageCommand;
            System.Object parameter = GoOwnedPageCommandParameter;

            // With no command set, the button does nothing.
            if (cmd != null)
            {
                // A RoutedCommand is asked with this control as target, so CanExecute and Execute
                // route from here through the element tree; a plain ICommand is called directly.
                if (cmd is RoutedCommand)
                {
                    RoutedCommand command = (cmd as RoutedCommand);
                    if (command.CanExecute(parameter, this))
                    {
                        command.Execute(parameter, this);
                    }
                }
                else
                {
                    if (cmd.CanExecute(parameter))
                    {
                        cmd.Execute(parameter);
                    }
                }
            }
        }

        protected override void OnDropDownOpened(EventArgs e)
        {
            base.OnDropDownOpened(e);

            // Reloading on every opening discards toggles from an earlier opening that were not
            // sent. Example: IsUserInterested true and IsUserOwned false give IsNotLike false and
            // IsOwned false.
            Game game = Game;
            if (game != null)
            {
                IsNotLike = !game.IsUserInterested;
                IsOwned = game.IsUserOwned;
            }
            else
            {
                // With no game both boxes start cleared; closing then sends nothing, because
                // OnDropDownClosed returns early without a game.
                IsNotLike = false;
                IsOwned = false;
            }
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);

            Game game = Game;
            // Without a game there is nothing to compare against, so no command is sent.
            if (game == null) { return; }

            // IsNotLike was loaded as the opposite of IsUserInterested, so it has changed exactly
            // when it now equals IsUserInterested. Example: an interested game (true) opens with
            // IsNotLike false; ticking not-like makes IsNotLike true, equal to true, so the change
            // is detected.
            bool isNotLikeStatusChanged = (this.IsNotLike == game.IsUserInterested);
            // Ownership is stored unnegated, so a plain inequality detects its change.
            bool isOwnedStatusChanged = (this.IsOwned != game.IsUserOwned);

            // If nothing was toggled, or a box was toggled twice, both flags are false and no
            // command runs.
            if (isNotLikeStatusChanged || isOwnedStatusChanged)
            {
                // 游戏的拥有状态发生变化，则提交状态变化申请
                ICommand cmd = SetMarkCommand;
                // The parameter carries both current values even when only one changed, so the
                // receiver gets the whole mark.
                SetGameMarkCommandParameter parameter = new SetGameMarkCommandParameter(IsNotLike, IsOwned);

                if (cmd != null)
                {
                    // Same routed or plain split as the go-owned-page button, with this control as
                    // the routing target.
                    if (cmd is RoutedCommand)
                    {
                        RoutedCommand command = (cmd as RoutedCommand);
                        if (command.CanExecute((object)parameter, this))
                        {
                            command.Execute((object)parameter, this);
                        }
                    }
                    else
                    {
                        if (cmd.CanExecute((object)parameter))
                        {
                            cmd.Execute((object)parameter);
                        }
                    }
                }
            }
        }
    }
}
