#pragma warning disable 1591

namespace Ixtelin.Evnelia.View.Community {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// VideoCaptureView
    /// </summary>
    public partial class VideoCaptureView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        internal Ixtelin.Evnelia.View.Community.VideoCaptureView UserControl;
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.Primitives.ToggleButton VideoCaptureView_EnableVideoCapture_ToggleButton;
        
        internal System.Windows.Controls.ComboBox AudioRecordDeviceComboBox;
        
        internal System.Windows.Controls.Grid NoScreenshotPanel;
        
        internal System.Windows.Controls.ListBox Videos_ListBox;
        
        internal System.Windows.Controls.ComboBox Filter_ComboBox;
        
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
            System.Uri resourceLocater = new System.Uri("/Ixtelin.GameBooster.View;component/community/videocaptureview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\community\VideoCaptureView.xaml"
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
            this.UserControl = ((Ixtelin.Evnelia.View.Community.VideoCaptureView)(target));
            return;
            case 2:
            this.LayoutRoot = ((System.Windows.Controls.Grid)(target));
            return;
            case 3:
            this.VideoCaptureView_EnableVideoCapture_ToggleButton = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            return;
            case 4:
            this.AudioRecordDeviceComboBox = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 5:
            this.NoScreenshotPanel = ((System.Windows.Controls.Grid)(target));
            return;
            case 6:
            this.Videos_ListBox = ((System.Windows.Controls.ListBox)(target));
            return;
            case 7:
            this.Filter_ComboBox = ((System.Windows.Controls.ComboBox)(target));
            
            #line 71 "..\..\..\community\VideoCaptureView.xaml"
            this.Filter_ComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.VideoFilterComboBox_SelectionChanged);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
