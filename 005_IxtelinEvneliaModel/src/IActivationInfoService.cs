/*
 * Declares pro-status queries, change and occupy events, occupy and release calls, a temporary
 * status override, and Dispose.
 */
using System;
using System.Threading.Tasks;
namespace Ixtelin.Evnelia.Model
{
	public interface IActivationInfoService
	{
		event EventHandler OnProStatusChanged;

		event EventHandler OnProFunctionOcuppy;

		ActivationData GetActivationInfo();

		Task OcuppyProFuncion();

		Task ReleaseProFunction();

		void SetTempProStatus(bool isPro);

		void Dispose();
	}
}
