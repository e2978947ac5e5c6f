/*
 * Wraps a Comment object in a view model that raises change notification when the Comment property
 * is replaced.
 */
using System;
using Ixtelin.VR;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.VR.Commons;
using Ixtelin.WPF.Library.MVVM.Messaging;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.WPF.Library.MVVM.Threading;

namespace Ixtelin.Evnelia.ViewModel.VR
{
    public class CommentViewModel : BaseViewModel
    {
        public const string CommentPropertyName = "Comment";
        private Comment _comment;
        public Comment Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                // Assigning the same value again is ignored, so bindings see no redundant
                // notification.
                if (_comment == value)
                {
                    return;
                }
                _comment = value;
                RaisePropertyChanged(CommentPropertyName);
            }
        }

        public CommentViewModel()
        {
        }

        /// <summary>
        /// Unlike the parameterless constructor, which leaves Comment null, this one rejects null;
        /// it writes the field directly, so no notification is raised.
        /// </summary>
        public CommentViewModel(Comment comment)
        {
            if (comment == null)
            {
                throw new ArgumentNullException("comment");
            }
            _comment = comment;
        }
    }
}
