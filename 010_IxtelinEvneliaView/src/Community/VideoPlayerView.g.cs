#pragma warning disable 1591

namespace Ixtelin.Evnelia.View.Community {
    using Ixtelin.Evnelia.Toolkit.Controls;
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// VideoPlayerView
    /// </summary>
    public partial class VideoPlayerView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        internal System.Windows.Controls.Grid gridVideoPlayerHost;
        
        internal Ixtelin.Evnelia.Toolkit.Controls.GalleryControl Gallery;
        
        internal System.Windows.Controls.Grid DeleteAnimationTarget;
        
        internal System.Windows.Controls.Image DeleteAnimationImage;
        
        internal System.Windows.Controls.Slider sliderVideoProgress;
        
        internal System.Windows.Controls.Grid ToolBar;
        
        internal System.Windows.Controls.MenuItem DeleteMenu;
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Ixtelin.GameBooster.View;component/community/videoplayerview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\community\VideoPlayerView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.gridVideoPlayerHost = ((System.Windows.Controls.Grid)(target));
            return;
            case 2:
            this.Gallery = ((Ixtelin.Evnelia.Toolkit.Controls.GalleryControl)(target));
            
            #line 39 "..\..\..\community\VideoPlayerView.xaml"
            this.Gallery.SelectedValueHostContentTransitionCompleted += new System.EventHandler<Ixtelin.Evnelia.Toolkit.Controls.TransitionContentChangedArgs>(this.OnGallerySelectedValueHostContentTransitionCompleted);
            
            #line default
            #line hidden
            return;
            case 3:
            this.DeleteAnimationTarget = ((System.Windows.Controls.Grid)(target));
            return;
            case 4:
            this.DeleteAnimationImage = ((System.Windows.Controls.Image)(target));
            return;
            case 5:
            this.sliderVideoProgress = ((System.Windows.Controls.Slider)(target));
            
            #line 65 "..\..\..\community\VideoPlayerView.xaml"
            this.sliderVideoProgress.AddHandler(System.Windows.Controls.Primitives.Thumb.DragCompletedEvent, new System.Windows.Controls.Primitives.DragCompletedEventHandler(this.sliderVideoProgress_DragCompleted));
            
            #line default
            #line hidden
            
            #line 66 "..\..\..\community\VideoPlayerView.xaml"
            this.sliderVideoProgress.AddHandler(System.Windows.Controls.Primitives.Thumb.DragStartedEvent, new System.Windows.Controls.Primitives.DragStartedEventHandler(this.sliderVideoProgress_DragStarted));
            
            #line default
            #line hidden
            return;
            case 6:
            this.ToolBar = ((System.Windows.Controls.Grid)(target));
            return;
            case 7:
            this.DeleteMenu = ((System.Windows.Controls.MenuItem)(target));
            
            #line 74 "..\..\..\community\VideoPlayerView.xaml"
            this.DeleteMenu.SubmenuOpened += new System.Windows.RoutedEventHandler(this.OnDeleteMenuSubMenuOpened);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 8:
            
            #line 125 "..\..\..\community\VideoPlayerView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnDeleteCancelButtonClick);
            
            #line default
            #line hidden
            break;
            case 9:
            
            #line 131 "..\..\..\community\VideoPlayerView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnDeleteConfirmButtonClick);
            
            #line default
            #line hidden
            break;
            }
        }
    }
}

#pragma warning restore 1591
