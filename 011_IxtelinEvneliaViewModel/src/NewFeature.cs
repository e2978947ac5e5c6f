/*
 * Stores a feature's identifier, three string keys and three delegates in plain get/set properties
 * that do no validation. The screenshot factories return untyped objects, and NavigateToIntro runs
 * the stored navigation delegate only when one has been assigned.
 */
using System;
using System.ComponentModel;

namespace Ixtelin.Evnelia.ViewModel
{
    public class NewFeature : INotifyPropertyChanged
    {
        private int _id;

        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _titleKey;

        public string TitleKey
        {
            get { return _titleKey; }
            set { _titleKey = value; }
        }

        private string _introKey;

        public string IntroKey
        {
            get { return _introKey; }
            set { _introKey = value; }
        }

        private string _linkKey;

        public string LinkKey
        {
            get { return _linkKey; }
            set { _linkKey = value; }
        }

        /// <summary>
        /// Typed as Func&lt;Object&gt;, so the factory may return any kind of screenshot value;
        /// nothing in this class invokes it.
        /// </summary>
        private Func<Object> _createSimpleScreenshotAction;

        public Func<Object> CreateSimpleScreenshotAction
        {
            get { return _createSimpleScreenshotAction; }
            set { _createSimpleScreenshotAction = value; }
        }

        private Func<Object> _createDetailScreenshotAction;

        public Func<Object> CreateDetailScreenshotAction
        {
            get { return _createDetailScreenshotAction; }
            set { _createDetailScreenshotAction = value; }
        }

        /// <summary>
        /// May stay null, which NavigateToIntro treats as nothing to do.
        /// </summary>
        private Action _navigateToIntroAction;

        public Action NavigateToIntroAction
        {
            get { return _navigateToIntroAction; }
            set { _navigateToIntroAction = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed after the null check cannot cause
            // a null call.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public void NavigateToIntro()
        {
            // Without this check, calling NavigateToIntro before assigning an action would throw
            // NullReferenceException.
            if (this._navigateToIntroAction != null)
            {
                _navigateToIntroAction();
            }
        }
    }
}
