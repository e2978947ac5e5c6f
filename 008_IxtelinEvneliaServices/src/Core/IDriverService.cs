/*
 * Contract for a driver scan, run directly or as a task; each form returns the operation result
 * paired with driver items.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Ixtelin.Evnelia.Services.Core
{
	public interface IDriverService : INativeSDKService
	{
		Tuple<Ixtelin.Evnelia.Model.Core.OperateResult, IEnumerable<Ixtelin.Evnelia.Model.Core.DriverItem>> ScanDrivers();

		Task<Tuple<Ixtelin.Evnelia.Model.Core.OperateResult, IEnumerable<Ixtelin.Evnelia.Model.Core.DriverItem>>> ScanDriversAsync();
	}
}
