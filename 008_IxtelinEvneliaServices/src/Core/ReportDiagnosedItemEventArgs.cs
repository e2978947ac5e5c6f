/*
 * Wraps one DiagnoseItem for an event handler; the private setter leaves it fixed after
 * construction.
 */
using System;
using Ixtelin.Evnelia.Model.Core;

namespace Ixtelin.Evnelia.Services.Core
{
    public class ReportDiagnosedItemEventArgs : EventArgs
    {
        /// <summary>
        /// 诊断出的项
        /// </summary>
        public DiagnoseItem Item { get; private set; }

        public ReportDiagnosedItemEventArgs(DiagnoseItem item)
        {
            Item = item;
        }
    }
}
