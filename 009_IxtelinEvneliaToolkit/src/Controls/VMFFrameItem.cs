/*
 * Holds two untyped values as dependency properties, both null by default and without change
 * callbacks. The class has no behaviour of its own, so whatever reads Header and Content decides
 * how they are shown.
 */
using System.Windows;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>
    /// 导航条项: Header显示在导航条上, Content为导航目标
    /// </summary>
    public class VMFFrameItem : DependencyObject
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            nameof(Header),
            typeof(object),
            typeof(VMFFrameItem),
            new PropertyMetadata(null));

        /// <summary>
        /// Any object is accepted; nothing here checks its type.
        /// </summary>
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            nameof(Content),
            typeof(object),
            typeof(VMFFrameItem),
            new PropertyMetadata(null));

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
    }
}
