using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Ixtelin.Evnelia.Services.Properties;
using Ixtelin.Storage;
using Ixtelin.Stubs.Servers;

namespace Ixtelin.Evnelia.Tests.Services.Shell
{
    /// <summary>
    /// One stand-in server for the shell service tests, with the sign-in library and the services' server
    /// settings pointed at it; the remembered log-in is kept in a temp folder.
    /// </summary>
    public class ShellFixture : IDisposable
    {
        public StubServer Server { get; private set; }

        public string TempDirectory { get; private set; }

        public ShellFixture()
        {
            Server = new StubServer().Start();
            TempDirectory = Path.Combine(Path.GetTempPath(), "ixtelin-shell-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(TempDirectory);
            GiveTheDomainAnEntryAssembly();
            MainStorage.ServerAddress = Server.BaseAddress;
            MainStorage.LocalDirectory = Path.Combine(TempDirectory, "storage");
            Settings settings = Settings.Default;
            settings["GameStoreServerBaseAddress"] = Server.BaseAddress;
            settings["LicenseVerifyServer"] = Server.BaseAddress;
            settings["BigDataServer"] = Server.BaseAddress + "dcs/";
            settings["DataTrackingServiceURL"] = Server.BaseAddress;
        }

        /// <summary>
        /// The services read the program's version from the entry assembly, which the test runner's domain lacks:
        /// run an empty program in this domain, as the program's own exe would be (Mono keeps the first one run).
        /// </summary>
        private void GiveTheDomainAnEntryAssembly()
        {
            if (Assembly.GetEntryAssembly() != null)
            {
                return;
            }
            var name = new AssemblyName("ShellTestProgram") { Version = new Version(5, 2, 0, 100) };
            AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, TempDirectory);
            TypeBuilder type = assembly.DefineDynamicModule("ShellTestProgram", "ShellTestProgram.exe").DefineType("Program", TypeAttributes.Public);
            MethodBuilder main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
            main.GetILGenerator().Emit(OpCodes.Ret);
            type.CreateType();
            assembly.SetEntryPoint(main);
            assembly.Save("ShellTestProgram.exe");
            AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(TempDirectory, "ShellTestProgram.exe"));
        }

        public static string NewAccount()
        {
            return "user" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@mail.test";
        }

        public void Dispose()
        {
            MainStorage.Instance.Logout();
            Server.Dispose();
            try { Directory.Delete(TempDirectory, true); } catch (IOException) { }
        }
    }
}
