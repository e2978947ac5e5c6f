/*
 * Contract for a diagnosis run: callers start it synchronously or asynchronously, stop it, and
 * receive each diagnosed item and progress through events.
 */
using System;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Services.Core
{
	public interface IDiagnoseService : INativeSDKService
	{
		event EventHandler<ReportDiagnosedItemEventArgs> ReportDiagnosedItem;

		event EventHandler<DiagnoseProgressChangedEventArgs> DiagnoseProgressChanged;
		
		Ixtelin.Evnelia.Model.Core.OperateResult StartDiagnose();

		Task<Ixtelin.Evnelia.Model.Core.OperateResult> StartDiagnoseAsync();

		Ixtelin.Evnelia.Model.Core.OperateResult StopDiagnose();
	}
}
