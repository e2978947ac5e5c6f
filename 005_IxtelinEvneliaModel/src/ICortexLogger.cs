/*
 * Declares logging with an optional console color and a release flag.
 */
using System;
namespace Ixtelin.Evnelia.Model
{
	public interface ICortexLogger
	{
		void PrintLog(string content, ConsoleColor? color = default(ConsoleColor?), bool printReleaseLog = false);
	}
}
