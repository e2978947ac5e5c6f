/*
 * Wraps a native driver controller. The constructor copies the shipped DriverData.db into the
 * config directory, then initialises the controller with that path and a crash callback, and
 * throws ArgumentException if initialisation does not succeed. ScanDrivers maps the native driver
 * records into DriverItem models and pairs them with a converted result code. ScanDriversAsync
 * runs the same scan on a task, and FreeModule releases the native module.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixtelin.Evnelia.ImportLibrary;
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.Evnelia.Services.System;

namespace Ixtelin.Evnelia.Services.Core
{
    public class DriverService : NativeSDKService, IDriverService
    {
        DriverController _driverController;

        #region "Constructor"

        public DriverService()
        {
            ConstantResource.CopyShippedConfigFile("DriverData.db");
            string dbPath = ConstantResource.ConfigDirectory + @"\DriverData.db";
            _driverController = new DriverController();
            // A non-success state aborts construction with an exception, so no instance is ever
            // returned with an uninitialised controller.
            var state = _driverController.InitModule(dbPath, _nativeDllCrashedCallback);
            if(GetOperateState(state) != Model.Core.OperateResult.Success)
            {
                throw new ArgumentException("Init deriver module failed.");
            }
        }

        #endregion

        #region IDriverService interface

        public Tuple<Model.Core.OperateResult, IEnumerable<DriverItem>> ScanDrivers()
        {
            var result = _driverController.ScanDrivers();
            
            List<DriverItem> drivers = new List<DriverItem>();

            // On any non-success native result the list stays empty, so callers get an empty
            // sequence with the converted failure code rather than null.
            if(result.Item1 == ImportLibrary.NativeOperateResult.Success)
            {
                result.Item2.ForEach(d => {
                    drivers.Add(new DriverItem()
                    {
                        Name = d.Name,
                        Describe = d.Describe,
                        DownloadURL = d.DownloadURL,
                        NewDate = d.NewDate,
                        NewVersion = d.NewVersion,
                        OldVersion = d.OldVersion
                    });
                });
            }

            return new Tuple<Model.Core.OperateResult, IEnumerable<DriverItem>>(GetOperateState(result.Item1), drivers);
        }

        public async Task<Tuple<Model.Core.OperateResult, IEnumerable<DriverItem>>> ScanDriversAsync()
        {
            // The scan itself blocks on native code, so it is pushed onto a thread-pool task
            // through Task.Factory.StartNew.
            return await Task<Tuple<Model.Core.OperateResult, IEnumerable<DriverItem>>>.Factory
                                    .StartNew(() => ScanDrivers());
        }

        public override void FreeModule()
        {
            _driverController.FreeModule();
        }

        #endregion

    }
}
