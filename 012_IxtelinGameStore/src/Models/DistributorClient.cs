/*
 * Observable description of one distributor client download: its client type, size, URL, version,
 * requirement text, description and optional update time. Every setter compares the new value with
 * the stored one. Only when they differ does it store the value and raise a change notification
 * using the matching public name constant, so bound views refresh only on real changes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Ixtelin.WPF.Library;

namespace Ixtelin.GameStore.Models {
  [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1313:ParameterNamesMustBeginWithLowerCaseLetter", Justification = "Reviewed.")]
  public class DistributorClient : ObservableObject {
    public const string ClientTypePropertyName = "ClientType";
    private GameDistributorClientTypes _clientType;
    public GameDistributorClientTypes ClientType {
      get {
        return _clientType;
      }
      set {
        if (_clientType != value) {
          _clientType = value;
          RaisePropertyChanged(ClientTypePropertyName);
        }
      }
    }

    public const string SizePropertyName = "Size";
    private Int64 _size;
    public Int64 Size {
      get {
        return _size;
      }
      set {
        if (_size != value) {
          _size = value;
          RaisePropertyChanged(SizePropertyName);
        }
      }
    }

    public const string DownloadUrlProperyName = "DownloadUrl";
    private string _downloadUrl;
    public string DownloadUrl {
      get {
        return _downloadUrl;
      }
      set {
        // String inequality compares by value, so assigning an equal string held in a different
        // instance raises nothing, while null versus empty counts as a change.
        if (value != _downloadUrl) {
          _downloadUrl = value;
          RaisePropertyChanged(DownloadUrlProperyName);
        }
      }
    }

    public const string VersionProperyName = "Version";
    private string _version;
    public string Version {
      get {
        return _version;
      }
      set {
        if (value != _version) {
          _version = value;
          RaisePropertyChanged(VersionProperyName);
        }
      }
    }

    public const string SystemRequirementPropertyName = "SystemRequirement";
    private string _systemRequirement;
    public string SystemRequirement {
      get {
        return _systemRequirement;
      }
      set {
        if (value != _systemRequirement) {
          _systemRequirement = value;
          RaisePropertyChanged(SystemRequirementPropertyName);
        }
      }
    }

    public const string DescriptionProperyName = "Description";
    private string _description;
    public string Description {
      get {
        return _description;
      }
      set {
        if (value != _description) {
          _description = value;
          RaisePropertyChanged(DescriptionProperyName);
        }
      }
    }

    public const string UpdateTimeProperyName = "UpdateTime";
    private DateTime? _updateTime;
    public DateTime? UpdateTime {
      get {
        return _updateTime;
      }
      set {
        // Both null means nothing changed, so no notification is raised.
        if (!_updateTime.HasValue && !value.HasValue) {
          return;
        }
        // When both sides hold a date, equal timestamps return early. If exactly one side is null,
        // these checks fall through and the change is raised, e.g. going from null to a date or
        // from a date to null.
        if (_updateTime.HasValue && value.HasValue) {
          // DateTime.Equals compares ticks only, so a difference in Kind alone is not treated as a
          // change.
          if (_updateTime.Value.Equals(value.Value)) {
            return;
          }
        }
        _updateTime = value;
        RaisePropertyChanged(UpdateTimeProperyName);
      }
    }
  }
}
