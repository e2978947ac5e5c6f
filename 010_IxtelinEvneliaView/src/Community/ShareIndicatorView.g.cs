#pragma warning disable 1591

namespace Ixtelin.Evnelia.View.Community {
    
    
    /// <summary>
    /// ShareIndicatorView
    /// </summary>
    public partial class ShareIndicatorView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        internal System.Windows.VisualStateGroup ShareTypeStates;
        
        internal System.Windows.VisualState Facebook;
        
        internal System.Windows.VisualState YouTube;
        
        internal System.Windows.Controls.Border BackgroundContainer;
        
        internal System.Windows.Shapes.Path ShareTypeIcon;
        
        internal System.Windows.Controls.Button btnHide;
        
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
            System.Uri resourceLocater = new System.Uri("/Ixtelin.GameBooster.View;component/community/shareindicatorview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\community\ShareIndicatorView.xaml"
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
            this.ShareTypeStates = ((System.Windows.VisualStateGroup)(target));
            return;
            case 2:
            this.Facebook = ((System.Windows.VisualState)(target));
            return;
            case 3:
            this.YouTube = ((System.Windows.VisualState)(target));
            return;
            case 4:
            this.BackgroundContainer = ((System.Windows.Controls.Border)(target));
            return;
            case 5:
            this.ShareTypeIcon = ((System.Windows.Shapes.Path)(target));
            return;
            case 6:
            this.btnHide = ((System.Windows.Controls.Button)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
