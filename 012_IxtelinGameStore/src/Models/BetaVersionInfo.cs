/*
 * Observable model holding an invite URL and a list of version strings; each setter skips
 * unchanged values and otherwise raises a change notification named by a public constant.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Ixtelin.WPF.Library;

namespace Ixtelin.GameStore.Models {
  [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1313:ParameterNamesMustBeginWithLowerCaseLetter", Justification = "Reviewed.")]
  public class BetaVersionInfo : ObservableObject {
    public const string InviteUrlPropertyName = "InviteUrl";
    private string _inviteUrl;
    public string InviteUrl {
      get {
        return _inviteUrl;
      }
      set {
        if (_inviteUrl == value) {
          return;
        }

        _inviteUrl = value;
        RaisePropertyChanged(InviteUrlPropertyName);
      }
    }

    public const string BetaVersionsPropertyName = "BetaVersions";
    private List<string> _betaVersions;
    public List<string> BetaVersions {
      get {
        return _betaVersions;
      }
      set {
        // Reference comparison: adding or removing items in the current list raises no
        // notification; only assigning a different list instance does.
        if (_betaVersions == value) {
          return;
        }

        _betaVersions = value;
        RaisePropertyChanged(BetaVersionsPropertyName);
      }
    }
  }
}
