/*
 * Takes a hardware snapshot when a diagnose runs, stores it as a timestamped Diagnose record and
 * rewrites the accumulated records to Diagnose.avro. Each run adds one record.
 */
namespace Ixtelin.Evnelia.Services.BigData.Modules
{
    using Microsoft.Win32;
    using Model.BigData;
    using Model.BigData.Interfaces;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.IO;
    using global::System.Threading.Tasks;
    using Ixtelin.DCS;

    internal class DiagnoseDetectModule : BaseDetectModule, IDiagnoseDetectModule
    {
        private const string DiagnoseAvroFileName = "Diagnose.avro";

        private IList<Model.BigData.Diagnose> _diagnose = new List<Model.BigData.Diagnose>();

        public override Task SerializeAvroDataToFileAync()
        {
            if (_diagnose.Count > 0)
            {
                var fullPath = Path.Combine(Directory, DiagnoseAvroFileName);
                return dcsService.SerializeAvroDataToFileAync(_diagnose, DCSService.Metas, fullPath);
            }

            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// The hardware query is awaited first. If it throws, the error is logged with the flag set
        /// to true and the method returns without recording anything or writing a file.
        /// </summary>
        public async void PerformDiagnose()
        {
            HardwareInformation hardwareInformation;
            try
            {
                hardwareInformation = await HardwareInformation.GetHardwareInformationAsync();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog($"InitAsync failed: {ex}", null, true);
                return;
            }

            // Null string fields become empty strings, while numeric fields are copied as they
            // are. The virtual display size is stored in the multi-monitor desktop fields.
            var diagnose = new Model.BigData.Diagnose()
            {
                DiagnoseTimestamp = DCSFormater.GetUtcNow(),
                OperationSystemName = hardwareInformation.OSName ?? string.Empty,
                OperationSystemVersion = hardwareInformation.OSVersion ?? string.Empty,
                SystemRAM = hardwareInformation.TotalRAM,
                CPUName = hardwareInformation.CPUName ?? string.Empty,
                PhysicalCPUCount = hardwareInformation.PhysicalCPUCount,
                GraphicCardName = hardwareInformation.GraphicCardName ?? string.Empty,
                GraphicCardCount = hardwareInformation.GraphicCardCount,
                PrimaryDisplayResolutionWidth = hardwareInformation.PrimaryDisplayResolutionWidth,
                PrimaryDisplayResolutionHeight = hardwareInformation.PrimaryDisplayResolutionHeight,
                MultiMonitorDesktopResolutionWidth = hardwareInformation.VirtualDisplayResolutionWidth,
                MultiMonitorDesktopResolutionHeight = hardwareInformation.VirtualDisplayResolutionHeight,
                FreeHardDriveSpace = hardwareInformation.FreeHardDriveSpace,
                TotalHardDriveSpace = hardwareInformation.TotalHardDriveSpace
            };

            _diagnose.Add(diagnose);
            await TrySerializeAvroDataToFileAync();
        }
    }
}
