/*
 * Gathers text on system, modules, threads, processes, devices and registers; each takes a
 * StringBuilder by ref, so it can be replaced.
 */
using System.Text;

namespace Ixtelin.Evnelia.Services.Exceptions
{
	public interface IExceptionService
	{
		void GetSystemInfo(ref StringBuilder sysInfo);

		void GetModulesInfo(ref StringBuilder modulesInfo);

		void GetThreadsInfo(ref StringBuilder threadsInfo);

		void GetProcessesInfo(ref StringBuilder processesInfo);

		void GetDeviceInfo(ref StringBuilder deviceInfo);

		void GetRegisterInfo(ref StringBuilder registersInfo);
	}
}
