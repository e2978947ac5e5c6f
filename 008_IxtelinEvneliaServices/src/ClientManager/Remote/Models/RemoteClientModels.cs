/*
 * Remote result codes, where only Success is positive, plus UI config kinds.
 */
namespace Ixtelin.Evnelia.Services.ClientManager.Remote.Models
{
	enum RemoteCodes
	{
		Success = 1,
		Failed = -1,
		ParamError = -2,
		AccountIsFrozen = -3
	}

	enum RemoteClientUIConfigTypes
	{
		UIConfig = 1,
		Password = 2
	}

}
