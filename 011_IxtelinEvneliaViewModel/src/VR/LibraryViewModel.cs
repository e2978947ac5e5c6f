/*
 * Pairs a library path with a VRLibraryAgent and exposes whether that library's space is still
 * being calculated. It listens to the agent through PropertyChangedEventManager. When the agent
 * raises a change for SpaceStatus, the view model re-raises IsCaculatingSpace, so bindings update
 * without polling.
 */
using Ixtelin.Emily.Common;
using Ixtelin.Evnelia.Model.VR;
using Ixtelin.WPF.Library;
using System.ComponentModel;

namespace Ixtelin.Evnelia.ViewModel.VR
{
    public class LibraryViewModel : ObservableObject
    {
        public const string PathPropertyName = "Path";
        private string _path;

        public const string AgentPropertyName = "Agent";
        private VRLibraryAgent _agent;

        public const string IsCaculatingSpacePropertyName = "IsCaculatingSpace";

        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                if (_path == value)
                {
                    return;
                }

                _path = value;
                RaisePropertyChanged(PathPropertyName);
            }
        }

        public VRLibraryAgent Agent
        {
            get
            {
                return _agent;
            }
            // Replacing the agent detaches the handler from the old one before attaching it to the
            // new one, so only the current agent's changes reach this view model. Setting null
            // skips the IsCaculatingSpace notification.
            set
            {
                if (_agent == value)
                {
                    return;
                }

                if (_agent != null)
                {
                    PropertyChangedEventManager.RemoveHandler(_agent, _agent_PropertyChanged, string.Empty);
                }

                _agent = value;
                RaisePropertyChanged(AgentPropertyName);

                if (_agent != null)
                {
                    PropertyChangedEventManager.AddHandler(_agent, _agent_PropertyChanged, string.Empty);
                    RaisePropertyChanged(IsCaculatingSpacePropertyName);
                }
            }
        }

        /// <summary>
        /// True for every SpaceStatus other than Normal; reading it while Agent is null throws a
        /// NullReferenceException.
        /// </summary>
        public bool IsCaculatingSpace
        {
            get
            {
                return !(_agent.SpaceStatus == VRLibrarySpaceStatuses.Normal);
            }
        }

        /// <summary>
        /// The path is copied once from the wrapper's model; later changes to the model's path are
        /// not picked up.
        /// </summary>
        public LibraryViewModel(VRLibraryWrapper lb)
        {
            _path = lb.Model.Path;
            _agent = new VRLibraryAgent(lb);
            PropertyChangedEventManager.AddHandler(_agent, _agent_PropertyChanged, string.Empty);
        }

        private void _agent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SpaceStatus")
            {
                RaisePropertyChanged(IsCaculatingSpacePropertyName);
            }
        }

    }
}
